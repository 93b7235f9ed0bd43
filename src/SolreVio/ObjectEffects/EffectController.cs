using UnityEngine;
using System;
using System.Collections.Generic;

namespace SolreVio.ObjectEffects
{
    /// <summary>
    /// Triggers, updates and resets its effects for one object, and keeps the per-object operators
    /// the shared effect assets work through.
    /// </summary>
    public class EffectController : MonoBehaviour
    {
        [Tooltip("Styles or single effects played by this controller")]
        public List<ObjectEffectBase> effects;
        [Tooltip("Object the effects act on. This object when not set")]
        public GameObject target;

        private Dictionary<ObjectEffectBase, IEffectOperator> operators = new Dictionary<ObjectEffectBase, IEffectOperator>();
        private bool enabledBefore;

        public void TriggerEffects(string eventTypeName, Action onDone = null)
        {
            TriggerEffects(EffectEventType.Find(eventTypeName), onDone);
        }

        /// <summary>
        /// onDone is handed to every effect. When no reaction matched at all it runs at once, so a
        /// caller waiting on it is never left hanging.
        /// </summary>
        public void TriggerEffects(EffectEventType eventType, Action onDone = null)
        {
            int triggers = 0;

            for (int i = 0; i < effects.Count; i++)
            {
                triggers += effects[i].Trigger(this, eventType, onDone);
            }

            if (triggers == 0)
            {
                onDone?.Invoke();
            }
        }

        /// <summary>
        /// One operator per effect for this controller, made and set up on the first request.
        /// </summary>
        public C GetOperator<C>(ObjectEffectBase effect) where C : IEffectOperator, new()
        {
            IEffectOperator effectOperator;
            if (operators.TryGetValue(effect, out effectOperator))
            {
                return (C)effectOperator;
            }

            C newOperator = new C();
            operators[effect] = newOperator;
            newOperator.Setup(this, effect);

            return newOperator;
        }

        public T GetTargetComponent<T>()
        {
            GameObject targetObject = target != null ? target : gameObject;

            return targetObject.GetComponent<T>();
        }

        private void Update()
        {
            for (int i = 0; i < effects.Count; i++)
            {
                effects[i].UpdateEffect(this);
            }
        }

        /// <summary>
        /// The first enable is the object's start; any later one is a reuse (a pooled object coming
        /// back), so the effects are reset then.
        /// </summary>
        private void OnEnable()
        {
            if (enabledBefore)
            {
                for (int i = 0; i < effects.Count; i++)
                {
                    effects[i].Reset(this);
                }
            }

            enabledBefore = true;
        }
    }
}
