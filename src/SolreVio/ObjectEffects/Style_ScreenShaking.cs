/*
 * A screen-shake effect. Each matching reaction passes the value of its RandomFloat to
 * GameEffects.ScreenShake.ShakeAll, then invokes the completion callback.
 */
using UnityEngine;

namespace SolreVio.ObjectEffects
{
    [System.Serializable]
    public class ObjectEffect_ScreenShakeReaction : EffectReaction
    {
        [Tooltip("Shake settings to trigger")]
        public RandomFloat shakeStrength;
    }

    [CreateAssetMenu(menuName = "SolreVio/ObjectEffects/ScreenShake", fileName = "FX-ScreenShake-New", order = 2)]
    public class ObjectEffect_ScreenShake : ObjectEffect<ObjectEffect_ScreenShakeReaction>
    {
        protected override void TriggerReaction(ObjectEffect_ScreenShakeReaction reaction)
        {
            GameEffects.ScreenShake.ShakeAll(reaction.shakeStrength.value);

            // This is invoked right after ShakeAll returns, once per matching reaction.
            currentOnDone?.Invoke();
        }
    }
}
