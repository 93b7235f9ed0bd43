/*
 * Settles a rigidbody object onto a grid position and holds it there until a hard enough hit or
 * EndSnap frees it. AttemptSnap hands the request to the PerspectiveGrid singleton. SnapSmoothTo
 * records the start pose and aims at the grid point plus heightOffset, with yaw rounded to a
 * quarter turn, and LateUpdate eases the object in. EndSnap makes it dynamic again and tells the
 * grid.
 */
using UnityEngine;
using System;
using SolreVio;
using SolreVio.SoundControl;

public class SnappableObject : MonoBehaviour {
    public event Action<Vector2> onSnap = (Vector2 a) => { };
    public event Action onRelease = () => { };

    // Edit variables
    public LerpMoveValue snapSpeed;
    public float breakSnapThreshold;
    public float heightOffset;

    public Sound snapSound;

    // Runtime variables
    public Rigidbody body { get; private set; }
    public bool snapped { get; private set; }
    public Vector3 gridPosition { get; private set; }

    private Vector3 startObjPos;
    private Quaternion startObjRot;
    private float snapProgress;

    private Vector3 targetObjPos;
    private Quaternion targetObjRot;
    
    private void Awake () { 
        body = gameObject.GetComponent<Rigidbody>();
    }

    public bool AttemptSnap (Vector3 worldPos) {
        return PerspectiveGrid.instance.SnapObject(this, worldPos);
    }

    public void SnapSmoothTo (Vector3 gridPos) {
        // Stored without height; the height offset is only added to the target position.
        gridPosition = gridPos.WithY(0);
        startObjPos = transform.position;
        startObjRot = transform.rotation;
        snapped = true;
        body.isKinematic = true;

        // Refine rotation to face along one of the cardinal directions.
        float currentYRot = transform.eulerAngles.y;
        float snappedRot = 0;
        // Example: yaw 100 rounds to 90 and yaw 350 rounds to 0; any tilt about the other axes is
        // dropped.
        if (currentYRot >= 315f || currentYRot < 45f) {
            snappedRot = 0f;
        } else if (currentYRot >= 45f && currentYRot < 135f) {
            snappedRot = 90f;
        } else if (currentYRot >= 135f && currentYRot < 225f) {
            snappedRot = 180f;
        } else if (currentYRot >= 225f && currentYRot < 315f) {
            snappedRot = 270f;
        }
        targetObjRot = Quaternion.Euler(0f, snappedRot, 0f);

        targetObjPos = gridPos + (Vector3.up * heightOffset);
        snapProgress = 0f;

        snapSound?.Play();

        onSnap(gridPosition);
    }

    private void LateUpdate () {
        if (snapped) {
            if (snapProgress < 1f) {
                snapProgress = snapSpeed.Move(snapProgress, 1f, -1f);
                float targetY = targetObjPos.y;
                // Horizontal position follows the square root of progress and height follows its
                // square, so the object moves over first and settles down last. Example at 0.25:
                // 50 percent across, 6.25 percent down.
                float yLerp = startObjPos.y + ((targetY - startObjPos.y) * (snapProgress * snapProgress));

                Vector3 targetPosNoY = targetObjPos.WithY(0);
                Vector3 lerpPosNoY = startObjPos.WithY(0) + ((targetPosNoY - startObjPos.WithY(0)) * Mathf.Sqrt(snapProgress));
                transform.position = lerpPosNoY.WithY(yLerp);
                transform.rotation = Quaternion.Lerp(startObjRot, targetObjRot, snapProgress);
            } else {
                // Once done, the pose is reapplied each frame, so SetRotation on a settled object
                // takes effect at once.
                transform.position = targetObjPos;
                transform.rotation = targetObjRot;
            }
        }
    }

    private void OnCollisionEnter (Collision collision) {
        if (snapped && collision.rigidbody != null) {
            // Only impacts from bodies with a rigidbody count. Example: relative speed 4 times
            // mass 2 gives 8, which breaks a snap with threshold 5.
            float impactMomentum = collision.relativeVelocity.magnitude * collision.rigidbody.mass;
            if (impactMomentum > breakSnapThreshold) {
                EndSnap();
                body.AddForce(collision.relativeVelocity, ForceMode.Impulse);
            }
        }
    }

    public void SetRotation (Quaternion rotation) {
        targetObjRot = rotation;
    }

    public void EndSnap () {
        snapped = false;
        body.isKinematic = false;
        PerspectiveGrid.instance.UnsnapObject(this);
        onRelease();
    }
}
