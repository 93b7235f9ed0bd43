/*
 * Swings a door open away from the interacting player, or closes it if it is already open. Each
 * frame eases the local Y rotation toward the target.
 */
using SolreVio;
using SolreVio.SoundControl;
using UnityEngine;

public class InteractableDoor : InteractableListener {

    public float doorMaxAngle;
    public LerpMoveValue doorSpeed;
    public Sound openSound;
    public Sound closeSound;

    /// <summary>
    /// 0 means closed, while 1 and -1 open the two ways; the target angle is doorMaxAngle times
    /// this value.
    /// </summary>
    private int openDirection;

    protected override void Interact(PlayerInteractController player) {
        if (openDirection == 0) {
            // forward or back?
            if (Vector3.Dot(transform.forward, player.transform.position - transform.position) > 0) {
                openDirection = 1;
            } else {
                openDirection = -1;
            }
            openSound?.Play();
        } else {
            openDirection = 0;
        }
    }

    private void Update() {
        Quaternion targetRotation = Quaternion.Euler(0, doorMaxAngle * openDirection, 0);
        if (transform.localRotation != targetRotation) {
            transform.localRotation = doorSpeed.Move(transform.localRotation, targetRotation);
            // The close sound plays once, on the frame the rotation reaches closed.
            if (transform.localRotation == targetRotation && openDirection == 0) {
                closeSound?.Play();
            }
        }
    }
}
