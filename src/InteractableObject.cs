/*
 * Lets players interact with and hover over an object, relaying each action to C# event
 * subscribers and to an EffectController found on this object or a parent, keyed by the event-type
 * strings below. Hover is tracked per player in a list, so repeated HoverOn or HoverOff calls for
 * the same player fire once. Locking blocks Interact only; setting locked to true also ends every
 * current hover.
 */
using UnityEngine;
using SolreVio.ObjectEffects;
using System.Collections.Generic;

public class InteractableObject : MonoBehaviour {
    protected const string eventTypePlayerInteract = "ET-PlayerInteract";
    protected const string eventTypePlayerHoverOn = "ET-PlayerHoverOn";
    protected const string eventTypePlayerHoverOff = "ET-PlayerHoverOff";

    /// <summary>
    /// Each event starts with an empty handler, so invoking it with no subscribers does not throw.
    /// </summary>
    public event System.Action<PlayerInteractController> onInteract = (PlayerInteractController a) => { };
    public event System.Action<PlayerInteractController> onHoverOn = (PlayerInteractController a) => { };
    public event System.Action<PlayerInteractController> onHoverOff = (PlayerInteractController a) => { };

    public event System.Action onLockChange = () => { };

    public bool locked {
        get { return _locked; }
        // Every assignment raises onLockChange, even when the value is unchanged.
        set {
            _locked = value;
            LockChanged();
        }
    }
    private bool _locked = false;

    private EffectController effectController;
    private List<PlayerInteractController> hoveringPlayers;

    private void Awake() {
        effectController = gameObject.GetComponentInParent<EffectController>();
    }

    private void OnDestroy() {
        RemoveAllHovers();
    }

    public void Interact(PlayerInteractController player) {
        if (locked) {
            return;
        }

        onInteract(player);

        if (effectController != null) {
            effectController.TriggerEffects(eventTypePlayerInteract);
        }
    }

    public void HoverOn(PlayerInteractController player) {
        // The list is created on first hover, so HoverOff and RemoveAllHovers must handle it being
        // null.
        if (hoveringPlayers == null) {
            hoveringPlayers = new List<PlayerInteractController>();
        }

        if (!hoveringPlayers.Contains(player)) {
            hoveringPlayers.Add(player);
            onHoverOn(player);

            if (effectController != null) {
                effectController.TriggerEffects(eventTypePlayerHoverOn);
            }
        }
    }

    public void HoverOff(PlayerInteractController player) {
        if (hoveringPlayers == null) {
            return;
        }

        // Acting only on players still in the list keeps a repeated HoverOff for the same player
        // from firing events twice.
        if (hoveringPlayers.Contains(player)) {
            hoveringPlayers.Remove(player);
            onHoverOff(player);

            if (effectController != null) {
                effectController.TriggerEffects(eventTypePlayerHoverOff);
            }
        }
    }

    private void LockChanged() {
        if (locked) {
            RemoveAllHovers();
        }
        onLockChange();
    }

    private void RemoveAllHovers() {
        if (hoveringPlayers != null) {
            // Iterate over a copy, because HoverOff (also when StopHover calls back into it)
            // changes the list during the loop.
            List<PlayerInteractController> temp = new List<PlayerInteractController>(hoveringPlayers);
            
            for (int i = 0; i < temp.Count; i++) {
                // The player is told first, then HoverOff fires onHoverOff and the hover-off
                // effect for it.
                temp[i].StopHover(this);
                HoverOff(temp[i]);
            }
        }
    }
}
