// what gets executed when an object hits another 

using SolreVio;
using SolreVio.GameEffects;
using SolreVio.ObjectPooling;
using SolreVio.SoundControl;
using UnityEngine;

/// <summary>
/// Plays hit effects, sound and screen shake on impacts above a threshold, all scaled by impact
/// speed.
/// </summary>
public class CollisionHitController : MonoBehaviour {
    private SnappableObject snapObj;

    // effects to use on collision level
    public PoolableBehaviour hitEffects;
    public float impactThreshold;
    public float velocityPerScale;

    // sound that plays when an object hits another
    public Sound hitSound;
    public float velocityPerVolume; // how much the volumeValue is divided by
    public float velocityPerPitch; // same thing for pitch


    // screen shake control
    public float velocityPerScreenShake;

    private void Awake() {
        snapObj = gameObject.GetComponent<SnappableObject>();
    }

    // when we hit something, we spawn some effects on the collision point
    private void OnCollisionEnter(Collision collision) {
        // anything below this threshold does not count as a hit
        float adjustedThreshold = impactThreshold;
        // A snapped object uses its own break threshold instead of the general one.
        if (snapObj != null && snapObj.snapped) {
            adjustedThreshold = snapObj.breakSnapThreshold;
        }
        var velocity = collision.relativeVelocity.magnitude;

        // Example: velocity 6 with velocityPerScale 3 gives effect scale (2,2,2); with
        // velocityPerVolume 12 the volume is 0.5.
        if (velocity > adjustedThreshold) {

            // use a simple little calculation to up or down scale
            var scaleFactor = (Vector3.one * velocity) / velocityPerScale;

            // play a little hit sound effect
            hitSound?.Play(velocity / velocityPerVolume, velocity / velocityPerPitch);

            // shake the screens
            ScreenShake.ShakeAll(velocity / velocityPerScreenShake);

            // for each contact point
            for (int i = 0; i < collision.contactCount; i++) {
                var contact = collision.contacts[i];

                // spawn a hitEffect
                hitEffects.Create(contact.point, Quaternion.LookRotation(-contact.normal), scaleFactor);
            }
        }
    }
}
