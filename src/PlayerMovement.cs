using UnityEngine;
using SolreVio;

/// <summary>
/// Moves the player's body at the wished velocity, turns it to face its direction, and dashes it
/// forward in short bursts.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class PlayerMovement : MonoBehaviour {
    public float moveSpeed = 5f;
    public float dashSpeed = 15f;
    public float dashTime = 0.15f;

    private Rigidbody body;

    private Vector3 moveVelocity;
    private bool canMove = true;

    private Vector3 dashVelocity;
    private float dashTimeLeft;

    private void Awake() {
        body = GetComponent<Rigidbody>();
    }

    public void UpdateMovementVector(float x, float z) {
        // Clamped so diagonal input is no faster than straight input.
        moveVelocity = Vector3.ClampMagnitude(new Vector3(x, 0f, z), 1f) * moveSpeed;
    }

    public void UpdateDirectionVector(Vector3 direction) {
        Vector3 flatDirection = direction.WithY(0f);
        if (flatDirection != Vector3.zero) {
            transform.rotation = Quaternion.LookRotation(flatDirection);
        }
    }

    public void SetMoveFlag(bool canMove) {
        this.canMove = canMove;
    }

    public void Dash() {
        dashVelocity = transform.forward.WithY(0f).normalized * dashSpeed;
        dashTimeLeft = dashTime;
    }

    private void FixedUpdate() {
        // A dash overrides walking and the move flag until its time is up.
        if (dashTimeLeft > 0f) {
            body.velocity = dashVelocity;
            dashTimeLeft -= Time.deltaTime;
        } else if (canMove) {
            body.velocity = moveVelocity;
        } else {
            body.velocity = Vector3.zero;
        }
    }
}
