using SolreVio;
using SolreVio.SoundControl;
using UnityEngine;

/// <summary>
/// A door that swings away from the player who opens it and closes on the next use.
/// </summary>
public class InteractableDoor : InteractableListener {

    public float doorMaxAngle;
    public LerpMoveValue doorSpeed;
    public Sound openSound;
    public Sound closeSound;

    private int step;

    protected override void Interact(PlayerInteractController player) {
        if (step == 0) {
            // forward or back?
            if (Vector3.Dot(transform.forward, player.transform.position - transform.position) > 0) {
                step = 1;
            } else {
                step = -1;
            }
            openSound?.Play();
        } else {
            step = 0;
        }
    }

    private void Update() {
        Quaternion modifier = Quaternion.Euler(0, doorMaxAngle * step, 0);
        if (transform.localRotation != modifier) {
            transform.localRotation = doorSpeed.Move(transform.localRotation, modifier);
            // The close sound plays once, on the frame the door reaches closed.
            if (transform.localRotation == modifier && step == 0) {
                closeSound?.Play();
            }
        }
    }
}
