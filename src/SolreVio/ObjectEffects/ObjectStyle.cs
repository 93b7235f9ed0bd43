/*
 * An asset that groups other effects into one. Trigger, update and reset are passed on in list
 * order to each listed effect, with the same controller, event type and completion callback.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SolreVio.ObjectEffects
{
    [CreateAssetMenu(menuName = "SolreVio/ObjectEffects/Style", fileName = "Style-New", order = 0)]
    public class ObjectStyle : ObjectEffectBase
    {
        [Header("Object Effect Style")]
        public List<ObjectEffectBase> effects;

        protected override int OnTrigger()
        {
            // The total is the sum of the reaction counts the nested effects report. A nested
            // style adds its own children's counts, so the total covers the whole tree.
            int triggers = 0;

            for (int i = 0; i < effects.Count; i++)
            {
                triggers += effects[i].Trigger(currentController, currentEventType, currentOnDone);
            }

            return triggers;
        }

        protected override void OnReset()
        {
            for (int i = 0; i < effects.Count; i++)
            {
                effects[i].Reset(currentController);
            }
        }

        protected override void OnUpdate()
        {
            for (int i = 0; i < effects.Count; i++)
            {
                effects[i].UpdateEffect(currentController);
            }
        }
    }
}
