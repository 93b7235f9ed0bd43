/*
 * Lets a player pick up, carry, rotate, drop and throw one PickupableObject. It hooks the sibling
 * PlayerInteractController's interact event, and a successful pickup blocks further interaction
 * until ObjectReleased restores it. While an object is held, LateUpdate eases it from where it was
 * picked up onto pickupTarget with a quarter-turn rotation offset, and FixedUpdate grows a
 * collision box from zero to the object's pickupCollisionSize. Drop and throw both end in
 * ObjectReleased, which resets that state.
 */
using System;
using UnityEngine;
using SolreVio;
using Rewired;
using SolreVio.SoundControl;

public class PlayerCarryController : MonoBehaviour {
    public event Action<PickupableObject> onPickedUp = (PickupableObject a) => { };
    public event Action<PickupableObject> onDropped = (PickupableObject a) => { };
    public event Action<PickupableObject> onThrown = (PickupableObject a) => { };
    public event Action<PickupableObject> onReleased = (PickupableObject a) => { };

    public LerpMoveValue pickupCollisionSpeed;
    public LerpMoveValue pickupSpeed;
    public LerpMoveValue targetRotationOffsetSpeed;

    public Transform pickupTarget;
    public Transform dropTarget;
    public Transform tossDirection;
    public Collider pickupCollisionBox;

    public PlayerController player { get; private set; }
    public PlayerDropIndicator prefab;
    public PlayerDropIndicator indicator { get; private set; }

    private PlayerInteractController interaction;

    public PickupableObject heldObject { get; private set; }
    public float dropSpeed;
    public float tossStrength;

    public Sound pickupSound;
    public Sound throwSound;
    public Sound rotateSound;

    private Vector3 startObjPos;
    private Quaternion startObjRot;
    /// <summary>
    /// Runs from 0 to 1 over the pickup ease; at 1 the object is pinned to pickupTarget.
    /// </summary>
    private float pickedUpProgress;
    
    private Quaternion rotationOffset;

    private Vector3 localCollisionBoxHome;
    private float localCollisionProgress;
    private Quaternion targetRotationOffset;

    private void Awake () {
        player = gameObject.GetComponentInParent<PlayerController>();
        interaction = gameObject.GetComponent<PlayerInteractController>();

        interaction.onInteract += Interact;

        pickupCollisionBox.enabled = false;
        pickupCollisionBox.transform.localScale = Vector3.zero;
        // Remembered so ObjectReleased can return the box to its starting place.
        localCollisionBoxHome = pickupCollisionBox.transform.localPosition;
    }

    private void Start () {
        indicator = Instantiate(prefab);
        indicator.SetupIndicator(this);
    }

    private void OnDestroy () {
        if (indicator != null && indicator.gameObject != null) {
            Destroy(indicator.gameObject);
        }
    }

    private void Interact (InteractableObject interactable) {
        // Only one object can be held at a time.
        if (heldObject != null) {
            return;
        }

        PickupableObject pickable = interactable.GetComponent<PickupableObject>();
        if (pickable != null) {
            if (pickable.Pickup(this)) {
                pickupCollisionBox.enabled = true;
                heldObject = pickable;
                interaction.canInteract = false;
                onPickedUp(heldObject);

                Quaternion heldRot = heldObject.transform.rotation;
                // For rotations about the vertical axis only, the offset picked below is the
                // quarter turn nearest to undoing this difference. Example: object yaw 10, target
                // yaw 100, difference 90, offset 270, so the final yaw is 100 + 270 = 370, which
                // is 10, and the object keeps its facing.
                Quaternion diffRot = pickupTarget.transform.rotation * Quaternion.Inverse(heldRot);
                // Refine rotation to face along one of the cardinal directions.
                float currentYRot = diffRot.eulerAngles.y;
                float snappedRot = 0;
                if (currentYRot >= 315f || currentYRot < 45f) {
                    snappedRot = 0f;
                } else if (currentYRot >= 45f && currentYRot < 135f) {
                    snappedRot = 270f;
                } else if (currentYRot >= 135f && currentYRot < 225f) {
                    snappedRot = 180f;
                } else if (currentYRot >= 225f && currentYRot < 315f) {
                    snappedRot = 90f;
                }

                rotationOffset = Quaternion.Euler(0f, snappedRot, 0f);
                targetRotationOffset = rotationOffset;

                startObjPos = heldObject.transform.position;
                startObjRot = heldObject.transform.rotation;
                pickedUpProgress = 0f;

                pickupSound?.Play();
            }
        }
    }

    public void RotateObject (float mult) {
        // Steps accumulate: mult 1 adds a quarter turn, -1 takes one away, and LateUpdate eases
        // the current offset after them.
        targetRotationOffset = targetRotationOffset * Quaternion.Euler(0f, mult * 90f, 0f);

        rotateSound?.Play();
    }

    public void DropObject () {
        if (heldObject == null) {
            return;
        }

        // Kept in a local because ObjectReleased clears heldObject before onDropped is raised.
        PickupableObject droppedObject = heldObject;
        heldObject.Drop(this);
        ObjectReleased();
        onDropped(droppedObject);
    }
    
    public void ThrowObject () {
        if (heldObject == null) {
            return;
        }

        PickupableObject thrownObject = heldObject;
        // The local above keeps the reference for onThrown, since heldObject is cleared during
        // this call.
        heldObject.Throw(tossDirection.forward * tossStrength);
        ObjectReleased();
        onThrown(thrownObject);

        throwSound?.Play();
    }

    public void ObjectReleased () {
        // Throw has already released it when ThrowObject calls this again.
        if (heldObject == null) {
            return;
        }

        PickupableObject releasedObject = heldObject;
        heldObject = null;
        pickupCollisionBox.enabled = false;
        // Returning the box to zero scale at its home position makes the next pickup grow it from
        // scratch.
        pickupCollisionBox.transform.localScale = Vector3.zero;
        pickupCollisionBox.transform.localPosition = localCollisionBoxHome;
        localCollisionProgress = 0f;
        onReleased(releasedObject);
        interaction.canInteract = true;
        pickedUpProgress = 0f;
    }

    private void FixedUpdate () {
        if (heldObject != null) {
            localCollisionProgress = pickupCollisionSpeed.Move(localCollisionProgress, 1f, -1f);
            // Scale and position share one progress value, so the box grows and moves toward
            // pickupTarget together.
            pickupCollisionBox.transform.localScale = Vector3.Lerp(Vector3.zero, heldObject.pickupCollisionSize, localCollisionProgress);
            pickupCollisionBox.transform.localPosition = Vector3.Lerp(localCollisionBoxHome, pickupTarget.transform.localPosition, localCollisionProgress);
        }
    }

    private void LateUpdate () {
        if (heldObject != null) {
            if (rotationOffset != targetRotationOffset) {
                rotationOffset = targetRotationOffsetSpeed.Move(rotationOffset, targetRotationOffset, -1f);
            }

            Quaternion targetRotation = pickupTarget.transform.rotation * rotationOffset;

            if (pickedUpProgress < 1f) {
                pickedUpProgress = pickupSpeed.Move(pickedUpProgress, 1f, -1f);

                float targetY = pickupTarget.transform.position.y;
                // Height follows the square root of progress and horizontal position follows its
                // square, so the object rises first and slides in later. Example at progress 0.25:
                // 50 percent of the height, 6.25 percent of the horizontal distance.
                float yLerp = startObjPos.y + ((targetY - startObjPos.y) * Mathf.Sqrt(pickedUpProgress));

                Vector3 targetPosNoY = pickupTarget.transform.position.WithY(0);
                Vector3 lerpPosNoY = startObjPos.WithY(0) + ((targetPosNoY - startObjPos.WithY(0)) * (pickedUpProgress * pickedUpProgress));
                heldObject.transform.position = lerpPosNoY.WithY(yLerp);
                
                // Rotation is blended linearly toward the live target, which may itself still be
                // turning.
                heldObject.transform.rotation = Quaternion.Lerp(startObjRot, targetRotation, pickedUpProgress);
            } else {
                // Once eased in, the object is pinned to pickupTarget each frame; LateUpdate reads
                // that pose after this frame's Update movement.
                heldObject.transform.position = pickupTarget.transform.position;
                heldObject.transform.rotation = targetRotation;
            }
        }
    }
}
