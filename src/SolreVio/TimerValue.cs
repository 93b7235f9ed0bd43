using System;
using UnityEngine;

namespace SolreVio
{
    /// <summary>
    /// A countdown driven by its owner's Update. When it runs out it stops (or restarts when
    /// looping) and then calls onDone, so onDone may start it again.
    /// </summary>
    [Serializable]
    public class TimerValue
    {
        [Tooltip("Duration in seconds of the runs that are not given a time.")]
        public float time = 1f;

        public bool isRunning { get; private set; }

        private float runTime;
        private float timeLeft;
        private bool loop;
        private Action onDone;

        public void Run(float time, Action onDone = null)
        {
            StartRun(time, onDone, false);
        }

        public void Run(Action onDone)
        {
            StartRun(time, onDone, false);
        }

        /// <summary>
        /// Runs for the serialized time; with loop set it restarts after each run-out until stopped.
        /// </summary>
        public void Run(Action onDone, bool loop)
        {
            StartRun(time, onDone, loop);
        }

        public void Stop()
        {
            isRunning = false;
            onDone = null;
        }

        public void Update()
        {
            Update(Time.deltaTime);
        }

        public void Update(float deltaTime)
        {
            if (!isRunning)
            {
                return;
            }

            timeLeft -= deltaTime;

            if (timeLeft > 0f)
            {
                return;
            }

            Action done = onDone;

            if (loop)
            {
                timeLeft = runTime;
            }
            else
            {
                isRunning = false;
                onDone = null;
            }

            if (done != null)
            {
                done();
            }
        }

        private void StartRun(float time, Action onDone, bool loop)
        {
            runTime = time;
            timeLeft = time;
            this.loop = loop;
            this.onDone = onDone;
            isRunning = true;
        }
    }
}
