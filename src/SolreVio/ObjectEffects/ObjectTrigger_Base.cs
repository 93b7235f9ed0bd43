/*
 * ObjectEffectBase stores the controller, event type and callback given to each public call, then
 * runs a virtual hook that reads them. ObjectEffect runs each reaction whose eventType equals the
 * current one. ObjectEffect_Operator hands those reactions, and also updates and resets, to an
 * operator that it gets from the controller with itself as the key.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SolreVio.ObjectEffects
{
    public abstract class ObjectEffect<R> : ObjectEffectBase
        where R : EffectReaction
    {
        [Header("Event Type Reactions")]
        public List<R> reactions;

        protected override int OnTrigger()
        {
            int triggers = 0;

            // Every match fires, not just the first. For example, reactions A(hover), B(click) and
            // C(hover) triggered with hover run A and C and return 2; no match returns 0.
            for (int i = 0; i < reactions.Count; i++)
            {
                if (reactions[i].eventType == currentEventType)
                {
                    TriggerReaction(reactions[i]);
                    triggers++;
                }
            }

            return triggers;
        }

        protected virtual void TriggerReaction(R reaction) { }
    }

    public class ObjectEffect_Operator<C, R> : ObjectEffect<R> 
        where C : IEffectOperator, new() 
        where R : EffectReaction 
    {
        protected C effectOperator => GetOperator();

        protected C GetOperator()
        {
            // Without a controller, an error is logged and a new operator is returned. The call
            // then still runs on an operator that nothing keeps.
            if (currentController == null)
            {
                Debug.LogError("Trying to get cache with no controller set. Make sure any functionality in ObjectEffects are triggered by controllers!");
                return new C();
            }

            return currentController.GetOperator<C>(this);
        }

        protected override void TriggerReaction(R reaction)
        {
            effectOperator.Trigger(reaction, currentOnDone);
        }

        protected override void OnUpdate() => effectOperator.UpdateOperator();
        protected override void OnReset() => effectOperator.Reset();
    }

    public abstract class ObjectEffectBase : ScriptableObject
    {
        public EffectController currentController { get; private set; }
        public EffectEventType currentEventType { get; private set; }
        public System.Action currentOnDone { get; private set; }

        /// <summary>
        /// The context is set before the hook runs. UpdateEffect and Reset replace only the
        /// controller, so the event type and callback keep the values from the last Trigger.
        /// </summary>
        public int Trigger(EffectController controller, EffectEventType eventType, System.Action onDone = null)
        {
            currentController = controller;
            currentEventType = eventType;
            currentOnDone = onDone;

            return OnTrigger();
        }

        protected virtual int OnTrigger() => 0;

        public void UpdateEffect(EffectController controller)
        {
            currentController = controller;
            OnUpdate();
        }

        protected virtual void OnUpdate() { }

        public void Reset(EffectController controller)
        {
            currentController = controller;
            OnReset();
        }

        protected virtual void OnReset() { }
    }
}
