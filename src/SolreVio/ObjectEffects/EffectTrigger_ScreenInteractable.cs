/*
 * Connects a ScreenInteractable on this object or a parent to the effect system. Each of its seven
 * interaction events fires the matching event type field inherited from EffectTrigger_Input
 * through TriggerEffects.
 */
using SolreVio.ScreenControl;

namespace SolreVio.ObjectEffects
{
    public class EffectTrigger_ScreenInteractable : EffectTrigger_Input
    {
        public ScreenInteractable interactable { get; private set; }

        void Awake()
        {
            interactable = gameObject.GetComponentInParentInactive<ScreenInteractable>();
            // Each lambda reads its event type field when the event fires, not when it subscribes.
            // So later changes to those fields still take effect.
            interactable.onInteractStart += () => TriggerEffects(eventTypeInputStart);
            interactable.onInteractRelease += () => TriggerEffects(eventTypeInputRelease);
            interactable.onInteractEnd += () => TriggerEffects(eventTypeInputEnd);
            interactable.onHoverOn += () => TriggerEffects(eventTypeHoverOn);
            interactable.onHoverOff += () => TriggerEffects(eventTypeHoverOff);
            interactable.onSelected += () => TriggerEffects(eventTypeSelected);
            interactable.onDeselected += () => TriggerEffects(eventTypeDeselected);
        }
    }
}
