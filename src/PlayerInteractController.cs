using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the interactables whose colliders are inside the player's trigger, hovers the nearest
/// unlocked one and interacts with it on request.
/// </summary>
public class PlayerInteractController : MonoBehaviour {
    public event Action<InteractableObject> onInteract = (InteractableObject a) => { };

    public PlayerController player { get; private set; }

    public bool canInteract = true;

    // Each collider inside the trigger with the interactable it belongs to; one interactable may
    // have several colliders.
    private Dictionary<Collider, InteractableObject> touching = new Dictionary<Collider, InteractableObject>();
    private InteractableObject hovered;

    private void Awake() {
        player = gameObject.GetComponentInParent<PlayerController>();
    }

    private void OnTriggerEnter(Collider other) {
        InteractableObject interactable = other.GetComponentInParent<InteractableObject>();
        if (interactable != null) {
            touching[other] = interactable;
            UpdateHover();
        }
    }

    private void OnTriggerExit(Collider other) {
        if (touching.Remove(other)) {
            UpdateHover();
        }
    }

    private void Update() {
        UpdateHover();
    }

    public void AttemptInteract() {
        if (!canInteract || hovered == null) {
            return;
        }

        InteractableObject target = hovered;
        target.Interact(this);
        onInteract(target);
    }

    /// <summary>
    /// Called by an interactable that is locked or destroyed: it stops being hovered and is no
    /// longer a candidate until one of its colliders enters the trigger again.
    /// </summary>
    public void StopHover(InteractableObject interactable) {
        List<Collider> remove = new List<Collider>();
        foreach (KeyValuePair<Collider, InteractableObject> pair in touching) {
            if (ReferenceEquals(pair.Value, interactable)) {
                remove.Add(pair.Key);
            }
        }
        for (int i = 0; i < remove.Count; i++) {
            touching.Remove(remove[i]);
        }

        if (ReferenceEquals(hovered, interactable)) {
            hovered = null;
        }
    }

    private void UpdateHover() {
        InteractableObject nearest = FindNearest();
        if (ReferenceEquals(nearest, hovered)) {
            return;
        }

        InteractableObject previous = hovered;
        hovered = nearest;

        if (previous != null) {
            previous.HoverOff(this);
        }
        if (nearest != null) {
            nearest.HoverOn(this);
        }
    }

    /// <summary>
    /// Colliders that are gone, switched off (such as a carried object's) or on an inactive object
    /// are skipped, as are locked interactables. Destroyed ones are dropped from the set.
    /// </summary>
    private InteractableObject FindNearest() {
        InteractableObject nearest = null;
        float nearestSqrDistance = float.MaxValue;
        List<Collider> gone = null;

        foreach (KeyValuePair<Collider, InteractableObject> pair in touching) {
            if (pair.Key == null || pair.Value == null) {
                if (gone == null) {
                    gone = new List<Collider>();
                }
                gone.Add(pair.Key);
                continue;
            }

            if (!pair.Key.enabled || !pair.Key.gameObject.activeInHierarchy || pair.Value.locked) {
                continue;
            }

            float sqrDistance = (pair.Value.transform.position - transform.position).sqrMagnitude;
            if (sqrDistance < nearestSqrDistance) {
                nearest = pair.Value;
                nearestSqrDistance = sqrDistance;
            }
        }

        if (gone != null) {
            for (int i = 0; i < gone.Count; i++) {
                touching.Remove(gone[i]);
            }
        }

        return nearest;
    }
}
