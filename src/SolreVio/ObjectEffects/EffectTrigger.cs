/*
 * Forwards effect events, by name or by EffectEventType, to the EffectController on this object or
 * a parent. The controller is found on the first call and then reused.
 */
using UnityEngine;

namespace SolreVio.ObjectEffects
{
    public class EffectTrigger : MonoBehaviour
    {
        public EffectController effectController { get; private set; }

        public void TriggerEffects(string eventTypeName, System.Action onDone = null)
        {
            // If no controller is found, the property stays null and the lookup repeats on the
            // next call.
            if (effectController == null)
            {
                effectController = gameObject.GetComponentInParent<EffectController>();
            }

            effectController.TriggerEffects(eventTypeName, onDone);
        }

        public void TriggerEffects(EffectEventType eventType, System.Action onDone = null)
        {
            if (effectController == null)
            {
                effectController = gameObject.GetComponentInParent<EffectController>();
            }

            effectController.TriggerEffects(eventType, onDone);
        }
    }
}
