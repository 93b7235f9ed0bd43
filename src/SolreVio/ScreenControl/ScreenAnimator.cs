/*
 * Base for components that animate a screen's opening and closing. It registers with the screen on
 * Awake and reports back through AnimatorCompleted and AnimatorFinished. Subclasses override
 * StartOpen and StartClose to begin an animation and call CompleteOpen, CompleteClose and
 * FinishClose as it goes, while by default the start completes at once. The isOpening, isClosing
 * and isFinished flags let each report go out at most once per open or close.
 */
using UnityEngine;

namespace SolreVio.ScreenControl
{
    public class ScreenAnimator : ScreenElement
    {
        protected bool isOpening;
        protected bool isClosing;
        protected bool isFinished;

        void Awake()
        {
            AwakeAnimator();
        }

        protected virtual void AwakeAnimator()
        {
            screen.RegisterScreenAnimator(this);
        }

        void OnDestroy()
        {
            if(screen != null)
            {
                screen.UnregisterScreenAnimator(this);
            }
        }

        public void OnScreenOpen(int direction)
        {
            isOpening = true;
            isFinished = false;

            StartOpen(direction);
        }

        public void OnScreenOpenInstant(int direction)
        {
            isOpening = true;
            isFinished = false;

            StartOpen(direction);
            CompleteOpen();
        }

        public void OnScreenClose(int direction)
        {
            isClosing = true;
            isFinished = false;

            StartClose(direction);
        }

        public void OnScreenCloseInstant(int direction)
        {
            isClosing = true;
            isFinished = false;

            // Runs all three steps in order, and the guards in each skip any report that
            // StartClose already made, so the screen hears each one once.
            StartClose(direction);
            CompleteClose();
            FinishClose();
        }

        /// <summary>
        /// Jumps to the end of the transition the screen is in; other states are ignored.
        /// </summary>
        public void OnScreenSkip()
        {
            switch(screen.state)
            {
                case ScreenState.closing:   CompleteClose();
                                            FinishClose();
                                            break;
                case ScreenState.opening:   CompleteOpen();
                                            break;
            }
        }

        protected virtual void StartOpen(int direction)
        {
            CompleteOpen();
        }

        protected virtual void StartClose(int direction)
        {
            CompleteClose();
        }

        protected virtual void CompleteOpen()
        {
            if(isOpening)
            {
                screen.AnimatorCompleted();
                isOpening = false;
                isFinished = true;
            }
        }

        protected virtual void CompleteClose()
        {
            if(isClosing)
            {
                screen.AnimatorCompleted();
                isClosing = false;
            }
        }

        /// <summary>
        /// Reports the close complete first if it has not been reported, so a close that skips
        /// straight to finishing still reports completion before finishing.
        /// </summary>
        protected virtual void FinishClose()
        {
            if(!isFinished)
            {
                CompleteClose();
                screen.AnimatorFinished();
                isFinished = true;
            }
        }
    }
}
