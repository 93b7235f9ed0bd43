/*
 * Makes a rigidbody object carryable by one PlayerCarryController at a time. Pickup unsnaps it
 * from the grid, makes it kinematic and disables its collider. Drop tries to snap it at the
 * carrier's drop target and otherwise pops it forward and up. Throw frees it under physics with a
 * given force.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class PickupableObject : InteractableListener {
    public event Action<PlayerCarryController> onPickup = (PlayerCarryController a) => { };
    public event Action onRelease = () => { };

    public Rigidbody body { get; private set; }
    public new Collider collision { get; private set; }

    public PlayerCarryController carryingPlayer { get; private set; }

    public Vector3 pickupCollisionSize;

    public SnappableObject snapping { get; private set; }

    protected override void Awake () {
        base.Awake();
        body = gameObject.GetComponent<Rigidbody>();
        collision = gameObject.GetComponentInChildren<Collider>();
        snapping = gameObject.GetComponent<SnappableObject>();
    }

    protected override void OnDestroy () {
        base.OnDestroy();
        // Having the carrier drop the object clears the carrier's hold on it before the object is
        // gone.
        if (carryingPlayer != null) {
            carryingPlayer.DropObject();
        }
    }

    public bool Pickup(PlayerCarryController player) {
        if (carryingPlayer == null) {
            // Unsnap from grid.
            if (snapping != null) {
                snapping.EndSnap();
            }

            carryingPlayer = player;
            body.isKinematic = true;
            collision.enabled = false;
            onPickup(player);

            return true;
        }
        return false;
    }

    public bool Drop(PlayerCarryController player) {
        if (player == carryingPlayer) {
            bool snapped = false;

            // Attempt snapping on grid.
            if (snapping != null) {
                snapped = snapping.AttemptSnap(player.dropTarget.position);
            }

            // Keep kinematic if snapped to the grid.
            body.isKinematic = snapped;
            if (!snapped) {
                // For a level player this points 45 degrees up from facing; the velocity change
                // gives dropSpeed along that line regardless of mass.
                Vector3 throwDir = (player.transform.forward + player.transform.up).normalized;
                body.AddForce(throwDir * player.dropSpeed, ForceMode.VelocityChange);
            }

            onRelease();
            collision.enabled = true;

            carryingPlayer = null;
            return true;
        }
        return false;
    }

    public void Throw(Vector3 force) {
        body.isKinematic = false;
        collision.enabled = true;

        if (carryingPlayer != null) {
            onRelease();
            // This also clears the carrier's own held reference; it runs after onRelease, so
            // listeners see carryingPlayer still set.
            carryingPlayer.ObjectReleased();
            carryingPlayer = null;
        }
        
        body.AddForce(force);
    }
}
