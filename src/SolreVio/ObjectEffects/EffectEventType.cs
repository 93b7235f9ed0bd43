using UnityEngine;
using System.Collections.Generic;

namespace SolreVio.ObjectEffects
{
    /// <summary>
    /// A kind of effect event, compared by reference. Triggers name their kinds by asset name, so
    /// the live ones are registered and one name always gives the same kind.
    /// </summary>
    [CreateAssetMenu(menuName = "SolreVio/ObjectEffects/EventType", fileName = "ET-New", order = 10)]
    public class EffectEventType : ScriptableObject
    {
        private static List<EffectEventType> registered = new List<EffectEventType>();

        /// <summary>
        /// Returns the registered kind with this name, the newest when several share it, or makes and
        /// registers one when there is none, so it never returns null.
        /// </summary>
        public static EffectEventType Find(string eventTypeName)
        {
            for (int i = registered.Count - 1; i >= 0; i--)
            {
                if (registered[i] != null && registered[i].name == eventTypeName)
                {
                    return registered[i];
                }
            }

            EffectEventType eventType = CreateInstance<EffectEventType>();
            eventType.name = eventTypeName;

            return eventType;
        }

        private void OnEnable()
        {
            if (!registered.Contains(this))
            {
                registered.Add(this);
            }
        }

        private void OnDisable()
        {
            registered.Remove(this);
        }
    }
}
