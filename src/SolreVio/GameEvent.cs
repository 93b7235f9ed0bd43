using System;
using UnityEngine;

namespace SolreVio
{
    /// <summary>
    /// Asset naming an event; whoever holds it can raise it with Trigger or listen to onEventTrigger.
    /// </summary>
    [CreateAssetMenu(menuName = "SolreVio/GameEvent", fileName = "GameEvent-New")]
    public class GameEvent : ScriptableObject
    {
        public event Action onEventTrigger = delegate { };

        public void Trigger()
        {
            onEventTrigger();
        }
    }
}
