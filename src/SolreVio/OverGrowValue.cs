using System;
using UnityEngine;

namespace SolreVio
{
    /// <summary>
    /// A size for popping things in: while grow is set, value rises past 1 to overGrow and then
    /// settles back to 1; otherwise it falls to 0. The owner calls Update each frame.
    /// </summary>
    [Serializable]
    public class OverGrowValue
    {
        public bool grow;

        [Tooltip("The size reached before settling back to 1.")]
        public float overGrow = 1.2f;
        [Tooltip("Speed per second while rising to overGrow.")]
        public float growSpeed = 4f;
        [Tooltip("Speed per second while settling from overGrow back to 1.")]
        public float settleSpeed = 1f;
        [Tooltip("Speed per second while falling to 0.")]
        public float shrinkSpeed = 4f;

        public float value { get; private set; }

        private bool overGrown;

        public void Update()
        {
            float dt = Time.deltaTime;

            if (grow)
            {
                if (!overGrown)
                {
                    value = Mathf.MoveTowards(value, overGrow, growSpeed * dt);
                    overGrown = value >= overGrow;
                }
                else
                {
                    value = Mathf.MoveTowards(value, 1f, settleSpeed * dt);
                }
            }
            else
            {
                // The next grow pops in again from wherever the value has fallen to.
                overGrown = false;
                value = Mathf.MoveTowards(value, 0f, shrinkSpeed * dt);
            }
        }
    }
}
