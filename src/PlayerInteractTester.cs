/*
 * Exposes the sibling PlayerController's interact and special-interact inputs as parameterless
 * methods marked EditorButton.
 */
using UnityEngine;
using SolreVio;
using Rewired;

public class PlayerInteractTester : MonoBehaviour {
    private PlayerController player;

    private void Awake() {
        player = gameObject.GetComponent<PlayerController>();
    }

    [EditorButton]
    public void Interact() {
        player.InteractInput();
    }

    [EditorButton]
    public void Toss() {
        player.SpecialInteract();
    }

}
