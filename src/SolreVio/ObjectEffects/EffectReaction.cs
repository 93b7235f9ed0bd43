using UnityEngine;

namespace SolreVio.ObjectEffects
{
    /// <summary>
    /// Base of an effect's reaction entries: the event type the entry reacts to.
    /// </summary>
    [System.Serializable]
    public class EffectReaction
    {
        [Tooltip("Event type this reaction is played on")]
        public EffectEventType eventType;
    }
}
