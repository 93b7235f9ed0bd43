using UnityEngine;
using Rewired;

/// <summary>
/// Reads one Rewired player's actions each frame and passes them to the PlayerController. Does
/// nothing until a Rewired player is assigned.
/// </summary>
public class PlayerInput : MonoBehaviour {
    public int PlayerKey { get; private set; }

    private Player rewiredPlayer;
    private PlayerController controller;

    private void Awake() {
        controller = GetComponent<PlayerController>();
    }

    public void AssignRewirePlayer(int key) {
        PlayerKey = key;
        rewiredPlayer = ReInput.players.GetPlayer(key);
    }

    private void Update() {
        if (rewiredPlayer == null) {
            return;
        }

        float x = rewiredPlayer.GetAxis("MoveHorizontal");
        float z = rewiredPlayer.GetAxis("MoveVertical");
        controller.UpdateMovementVector(x, z);
        // The facing is kept when the stick is let go.
        if (x != 0f || z != 0f) {
            controller.UpdateDirectionVector(new Vector3(x, 0f, z));
        }

        if (rewiredPlayer.GetButtonDown("Interact")) {
            controller.InteractInput();
        }
        if (rewiredPlayer.GetButtonDown("SpecialInteract")) {
            controller.SpecialInteract();
        }
        if (rewiredPlayer.GetButtonDown("UtilityInteract")) {
            controller.UtilityInteractStart();
        }
        if (rewiredPlayer.GetButtonUp("UtilityInteract")) {
            controller.UtilityInteractEnd();
        }
        if (rewiredPlayer.GetButtonDown("Dash")) {
            controller.Dash();
        }
        if (rewiredPlayer.GetButtonDown("Pause")) {
            controller.TogglePause();
        }
    }
}
