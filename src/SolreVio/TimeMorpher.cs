using System;
using UnityEngine;

namespace SolreVio
{
    /// <summary>
    /// Moves Time.timeScale toward a target over time, on unscaled time so that it also gets back
    /// from a stop. Each new morph raises onStartMorph first.
    /// </summary>
    public class TimeMorpher : Singleton<TimeMorpher>
    {
        public event Action onStartMorph = delegate { };

        private bool morphing;
        private float targetTimeScale;
        private float morphSpeed;

        /// <summary>
        /// The scale a running morph is heading for, else the scale now.
        /// </summary>
        public static float targetScale { get { return instance.morphing ? instance.targetTimeScale : Time.timeScale; } }

        /// <summary>
        /// speed is time scale per unscaled second, e.g. 2 takes half a second from 1 to 0.
        /// </summary>
        public static void MorphTimeScale(float target, float speed)
        {
            instance.StartMorph(target, speed);
        }

        private void StartMorph(float target, float speed)
        {
            onStartMorph();

            targetTimeScale = target;
            morphSpeed = speed;
            morphing = true;
        }

        private void Update()
        {
            if (morphing)
            {
                Time.timeScale = Mathf.MoveTowards(Time.timeScale, targetTimeScale, morphSpeed * Time.unscaledDeltaTime);

                if (Time.timeScale == targetTimeScale)
                {
                    morphing = false;
                }
            }
        }
    }
}
