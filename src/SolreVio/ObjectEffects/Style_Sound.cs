/*
 * A sound effect. Each matching reaction plays its Sound at the position of the controller's
 * target Transform, with its volume and pitch modifiers, then invokes the completion callback.
 */
using UnityEngine;

using SolreVio.SoundControl;

namespace SolreVio.ObjectEffects
{
    [System.Serializable]
    public class ObjectEffect_SoundReaction : EffectReaction
    {
        [Tooltip("Sound to play when this event type is fired.")]
        public Sound playSound;
        [Tooltip("Volume modifier to apply to the sound")]
        [Range(0, 2)] public float volumeModifier = 1;
        [Tooltip("Pitch modifier to apply to the sound")]
        [Range(0, 2)] public float pitchModifier = 1;
    }

    [CreateAssetMenu(menuName = "SolreVio/ObjectEffects/Sound", fileName = "FX-Sound-New", order = 4)]
    public class ObjectEffect_Sound : ObjectEffect<ObjectEffect_SoundReaction>
    {
        protected override void TriggerReaction(ObjectEffect_SoundReaction reaction)
        {
            // The position is read when the effect triggers, so the sound plays where the target
            // is at that moment.
            Transform targetTransform = currentController.GetTargetComponent<Transform>();

            reaction.playSound.Play(targetTransform.position, reaction.volumeModifier, reaction.pitchModifier);

            currentOnDone?.Invoke();
        }
    }
}
