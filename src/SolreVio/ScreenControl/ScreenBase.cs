/*
 * A screen on a numbered layer that moves between closed, opening, open and closing states.
 * StartOpening and StartClosing set the state and raise the event that registered ScreenAnimator
 * objects listen to. They then wait for every animator to report AnimatorCompleted before settling
 * the state and calling the completion callback once. AnimatorFinished is counted separately and
 * hides the object after a close. With no animators, the transition completes in the same call.
 * Open and Close only forward to ScreenSwitchControl.
 */
using UnityEngine;

namespace SolreVio.ScreenControl
{
    public class ScreenBase : ScreenElement
    {
        public int layer;

        /// <summary>
        /// Set by StartOpening or StartClosing, and cleared right after it is invoked when the
        /// transition completes.
        /// </summary>
        private System.Action<ScreenBase> onCompleteCallback;

        public ScreenState state { get; private set; }

        public bool lockedClosing { get; set; }
        public bool lockedOpening { get; set; }

        /// <summary>
        /// Also true while opening, so a screen that is partway through appearing already counts as
        /// open.
        /// </summary>
        public bool isOpen
        {
            get
            {
                return (state == ScreenState.open || state == ScreenState.opening);
            }
        }

        // Animation events
        public event System.Action<int> onScreenOpen = (i) => {};
        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check even
        /// when nothing is registered.
        /// </summary>
        public event System.Action<int> onScreenOpenInstant = (i) => {};
        public event System.Action onScreenOpened = () => {};
        public event System.Action<int> onScreenClose = (i) => {};
        public event System.Action<int> onScreenCloseInstant = (i) => {};
        public event System.Action onScreenClosed = () => {};
        public event System.Action onScreenSkip = () => {};

        private bool setup;

        /// <summary>
        /// Number of registered animators; a transition completes when animatorsCompleted reaches
        /// this number.
        /// </summary>
        private int animatorsTotal;
        private int animatorsCompleted;
        private int animatorsFinished;

        /// <summary>
        /// Each registration adds one to the number of completions a transition waits for, so every
        /// registered animator has to call AnimatorCompleted for each transition it receives.
        /// </summary>
        public void RegisterScreenAnimator(ScreenAnimator screenAnimator)
        {
            animatorsTotal++;

            onScreenOpen += screenAnimator.OnScreenOpen;
            onScreenOpenInstant += screenAnimator.OnScreenOpenInstant;

            onScreenClose += screenAnimator.OnScreenClose;
            onScreenCloseInstant += screenAnimator.OnScreenCloseInstant;

            onScreenSkip += screenAnimator.OnScreenSkip;
        }

        public void UnregisterScreenAnimator(ScreenAnimator screenAnimator)
        {
            animatorsTotal--;

            onScreenOpen -= screenAnimator.OnScreenOpen;
            onScreenOpenInstant -= screenAnimator.OnScreenOpenInstant;

            onScreenClose -= screenAnimator.OnScreenClose;
            onScreenCloseInstant -= screenAnimator.OnScreenCloseInstant;

            onScreenSkip -= screenAnimator.OnScreenSkip;
        }

        protected virtual void Awake()
        {
            Setup();
        }

        public virtual void Setup()
        {
            if (setup)
            {
                return;
            }

            // Hides the object unless its starting state counts as open.
            gameObject.SetActive(isOpen);

            setup = true;
        }

        public ScreenSwitchResult Open()
        {
            return ScreenSwitchControl.OpenScreen(this);
        }

        public ScreenSwitchResult Close()
        {
            return ScreenSwitchControl.CloseScreen(this);
        }

        /// <summary>
        /// A second close request during a close chains its callback so both callers are notified.
        /// Any other pending callback, such as one from an interrupted opening, is replaced.
        /// </summary>
        public void StartClosing(int direction, System.Action<ScreenBase> closeComplete)
        {
            if (state == ScreenState.closing)
            {
                onCompleteCallback += closeComplete;
            }
            else
            {
                onCompleteCallback = closeComplete;
            }

            state = ScreenState.closing;

            animatorsCompleted = 0;
            animatorsFinished = 0;

            onScreenClose(direction);

            // No animator will report back, so the close completes here and the object is hidden
            // at once.
            if (animatorsTotal == 0)
            {
                ClosingCompleted(true);
            }
        }

        public void StartOpening(int direction, System.Action<ScreenBase> openComplete)
        {
            if (state == ScreenState.opening)
            {
                onCompleteCallback += openComplete;
            }
            else
            {
                onCompleteCallback = openComplete;
            }

            state = ScreenState.opening;
            // The object is activated before the event is raised, so the animators on it can run.
            gameObject.SetActive(true);

            animatorsCompleted = 0;
            animatorsFinished = 0;

            onScreenOpen(direction);

            if (animatorsTotal == 0)
            {
                OpeningCompleted();
            }
        }

        /// <summary>
        /// Settles immediately without invoking the completion callback or onScreenClosed.
        /// </summary>
        public void CloseInstantly(int direction)
        {
            state = ScreenState.closed;

            animatorsCompleted = 0;
            animatorsFinished = 0;
            onScreenCloseInstant(direction);

            gameObject.SetActive(false);
        }

        public void OpenInstantly(int direction)
        {
            state = ScreenState.open;
            gameObject.SetActive(true);

            animatorsCompleted = 0;
            animatorsFinished = 0;
            onScreenOpenInstant(direction);
        }

        /// <summary>
        /// Animators are told to skip first, then the transition is completed directly; a skipped
        /// close also hides the object at once.
        /// </summary>
        public void SkipCurrentTransition()
        {
            onScreenSkip();

            switch (state)
            {
                case ScreenState.closing:
                    ClosingCompleted(true);
                    break;

                case ScreenState.opening:
                    OpeningCompleted();
                    break;
            }
        }

        public void AnimatorCompleted()
        {
            animatorsCompleted++;
            // Uses equality, so reports beyond the registered count do not complete the transition
            // again.
            if (animatorsCompleted == animatorsTotal)
            {
                switch (state)
                {
                    case ScreenState.closing:
                        ClosingCompleted();
                        break;

                    case ScreenState.opening:
                        OpeningCompleted();
                        break;
                }
            }
        }

        /// <summary>
        /// Hiding waits for the last animator to finish, which can come later than completion.
        /// </summary>
        public void AnimatorFinished()
        {
            animatorsFinished++;
            if (animatorsFinished == animatorsTotal)
            {
                if (state == ScreenState.closing || state == ScreenState.closed)
                {
                    ClosingFinished();
                }
            }
        }

        private void ClosingCompleted(bool animationDone = false)
        {
            // The state is set before the callback runs, so the caller already sees the screen as
            // closed.
            state = ScreenState.closed;
            onCompleteCallback(this);
            onCompleteCallback = null;
            onScreenClosed();

            if (animationDone)
            {
                ClosingFinished();
            }
        }

        private void OpeningCompleted()
        {
            state = ScreenState.open;
            onCompleteCallback(this);
            onCompleteCallback = null;
            onScreenOpened();
        }

        private void ClosingFinished()
        {
            gameObject.SetActive(false);
        }
    }
}
