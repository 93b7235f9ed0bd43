/*
 * A flash effect. Each reaction that matches the event calls GameEffects.ScreenFlash.FlashAll with
 * its color and duration, then invokes the completion callback.
 */
using UnityEngine;

namespace SolreVio.ObjectEffects
{
    [System.Serializable]
    public class ObjectEffect_ScreenFlashReaction : EffectReaction
    {
        [Tooltip("Color of flash")]
        public Color color = Color.white;
        [Tooltip("Duration of flash")]
        public float flashTime = -1;
    }

    [CreateAssetMenu(menuName = "SolreVio/ObjectEffects/ScreenFlash", fileName = "FX-ScreenFlash-New", order = 2)]
    public class ObjectEffect_ScreenFlash : ObjectEffect<ObjectEffect_ScreenFlashReaction>
    {
        protected override void TriggerReaction(ObjectEffect_ScreenFlashReaction reaction)
        {
            GameEffects.ScreenFlash.FlashAll(reaction.color, reaction.flashTime);

            // This runs once per matching reaction, so two matching reactions call the callback
            // twice.
            currentOnDone?.Invoke();
        }
    }
}
