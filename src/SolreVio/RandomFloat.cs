using System;
using UnityEngine;

namespace SolreVio
{
    /// <summary>
    /// A range setting; each read of value gives a new random number between min and max.
    /// </summary>
    [Serializable]
    public class RandomFloat
    {
        public float min = 0f;
        public float max = 1f;

        public float value
        {
            get { return UnityEngine.Random.Range(min, max); }
        }
    }
}
