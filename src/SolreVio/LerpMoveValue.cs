using System;
using UnityEngine;

namespace SolreVio
{
    /// <summary>
    /// Eases a value toward a target: a step at a constant speed, then a fraction of what is left.
    /// The constant step lets it land on the target exactly, which easing alone never does.
    /// </summary>
    [Serializable]
    public class LerpMoveValue
    {
        [Tooltip("Constant speed per second (degrees per second for rotations).")]
        public float moveSpeed = 1f;
        [Tooltip("Fraction per second of the remaining distance covered on top of the constant speed.")]
        public float lerpSpeed = 4f;

        /// <summary>
        /// A negative deltaTime means Time.deltaTime.
        /// </summary>
        public float Move(float current, float target, float deltaTime = -1f)
        {
            float dt = GetDeltaTime(deltaTime);
            current = Mathf.MoveTowards(current, target, moveSpeed * dt);
            return Mathf.Lerp(current, target, lerpSpeed * dt);
        }

        public Vector3 Move(Vector3 current, Vector3 target, float deltaTime = -1f)
        {
            float dt = GetDeltaTime(deltaTime);
            current = Vector3.MoveTowards(current, target, moveSpeed * dt);
            return Vector3.Lerp(current, target, lerpSpeed * dt);
        }

        public Quaternion Move(Quaternion current, Quaternion target, float deltaTime = -1f)
        {
            float dt = GetDeltaTime(deltaTime);
            current = Quaternion.RotateTowards(current, target, moveSpeed * dt);
            return Quaternion.Lerp(current, target, lerpSpeed * dt);
        }

        private float GetDeltaTime(float deltaTime)
        {
            return deltaTime < 0f ? Time.deltaTime : deltaTime;
        }
    }
}
