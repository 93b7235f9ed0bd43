/*
 * Breaks a destructible object when a rigidbody enters its trigger with enough momentum, playing
 * effects and possibly a slow-motion dip that a timer later restores. Weaker hits briefly enable a
 * solid collider instead, and a fixed-step timer turns it off again.
 */
using SolreVio;
using SolreVio.SoundControl;
using UnityEngine;

public class DestructableImpact : MonoBehaviour {
    /// <summary>
    /// Shared by every instance, so only the first qualifying break triggers slow motion. Each
    /// instance's Awake clears it.
    /// </summary>
    public static bool playedSlomo;

    public Collider glassTrigger;
    public Collider hitCollider;
    public TimerValue hitTime;
    public ParticleSystem destructionEffect;
    public Sound destructionSound;
    public GameObject disableObject;

    public float slomoScale;
    public float toSlomoSpeed;
    public TimerValue slomoTime;
    public float restoreTimeSpeed;
    public bool noSlomo;

    public float powerThreshold;

    private void Awake() {
        // The start of any time morph stops the pending restore timer.
        TimeMorpher.instance.onStartMorph += StopSlomoReset;
        playedSlomo = false;
    }

    private void OnTriggerEnter(Collider other) {
        // This compares momentum: speed 5 with mass 2 gives 10, which must exceed powerThreshold.
        if ((other.attachedRigidbody.velocity.magnitude * other.attachedRigidbody.mass) > powerThreshold) {
            disableObject.SetActive(false);
            glassTrigger.enabled = false;
            hitCollider.enabled = false;
            destructionEffect.Play();
            destructionSound.Play();

            // hit condition reached
            if (!playedSlomo && !noSlomo) {
                TimeMorpher.MorphTimeScale(slomoScale, toSlomoSpeed);
                slomoTime.Run(ResetSlomo);
                playedSlomo = true;
            }
        } else {
            hitCollider.enabled = true;
            hitTime.Run(EndHit);
        }
    }

    private void Update() {
        slomoTime.Update();
    }

    private void FixedUpdate() {
        hitTime.Update(Time.fixedDeltaTime);
    }

    private void EndHit()
    {
        hitCollider.enabled = false;
    }

    private void StopSlomoReset()
    {
        slomoTime.Stop();
    }

    private void ResetSlomo()
    {
        TimeMorpher.MorphTimeScale(1, restoreTimeSpeed);
    }
}
