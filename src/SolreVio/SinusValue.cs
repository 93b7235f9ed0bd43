using System;
using UnityEngine;

namespace SolreVio
{
    /// <summary>
    /// A value swinging on a sine wave around center; the owner calls Update each frame to advance it.
    /// </summary>
    [Serializable]
    public class SinusValue
    {
        public float center = 0f;
        public float amplitude = 1f;
        [Tooltip("Full swings per second.")]
        public float frequency = 1f;

        private float phaseTime;

        public float value
        {
            get { return center + amplitude * Mathf.Sin(2f * Mathf.PI * phaseTime * frequency); }
        }

        public void Update()
        {
            phaseTime += Time.deltaTime;
        }
    }
}
