/*
 * Listens to the assigned GameEvent for the component's lifetime and fires the configured effect
 * type, but only while the object is active in the hierarchy.
 */
using UnityEngine;


namespace SolreVio.ObjectEffects
{
public class EffectTrigger_GameEvent : EffectTrigger
{
    public GameEvent gameEvent;
    public EffectEventType triggerEventType;

    private void Awake ()
    {
        gameEvent.onEventTrigger += TriggerEventEffect;
    }

    private void OnDestroy ()
    {
        gameEvent.onEventTrigger -= TriggerEventEffect;
    }

    private void TriggerEventEffect ()
    {
        if (gameObject.activeInHierarchy)
        {
            TriggerEffects(triggerEventType);
        }
    }

}
}
