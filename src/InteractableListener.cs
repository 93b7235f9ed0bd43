/*
 * Base for components that react to a parent InteractableObject. Awake subscribes the three
 * virtual handlers to its interact and hover events, and OnDestroy removes them. Subclasses
 * override only the handlers they need.
 */
using SolreVio;
using SolreVio.SoundControl;
using UnityEngine;

public class InteractableListener : MonoBehaviour {

    protected InteractableObject interactable;
    protected virtual void Awake() {
        // Needs an InteractableObject on this object or a parent.
        interactable = gameObject.GetComponentInParent<InteractableObject>();
        interactable.onInteract += Interact;
        interactable.onHoverOn += HoverStart;
        interactable.onHoverOff += HoverEnd;
    }

    protected virtual void OnDestroy() {
        interactable.onInteract -= Interact;
        interactable.onHoverOn -= HoverStart;
        interactable.onHoverOff -= HoverEnd;
    }

    protected virtual void Interact(PlayerInteractController player) {

    }

    protected virtual void HoverStart(PlayerInteractController player) {

    }

    protected virtual void HoverEnd(PlayerInteractController player) {

    }
}
