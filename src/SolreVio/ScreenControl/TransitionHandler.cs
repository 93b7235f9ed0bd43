/*
 * Plays switches out over time. A Transition closes all its closing screens and waits for each
 * completion callback. It then opens all its opening screens, waits again, and finally reports to
 * TransitionHandler, which drops it. Several transitions can run at once. Before a new switch
 * starts, each running transition stops waiting on screens the new switch contradicts, which can
 * move it to its opening phase or finish it. Instant switches settle conflicts, then set states
 * directly without a Transition.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolreVio.ScreenControl
{
    [System.Serializable]
    public class Transition
    {
        private List<ScreenBase> open;
        private List<ScreenBase> close;

        private int direction;

        private System.Action<Transition> onComplete;

        public Transition(List<ScreenBase> open, List<ScreenBase> close, int direction, System.Action<Transition> onComplete)
        {
            // Copies the lists because completions remove screens from them; a null list stays
            // null.
            this.open = (open != null ? new List<ScreenBase>(open) : null);
            this.close = (close != null ? new List<ScreenBase>(close) : null);
            this.direction = direction;
            this.onComplete = onComplete;
        }

        public void StartTransition()
        {
            StartClosing();
        }

        private void StartClosing()
        {
            if (close != null && close.Count > 0)
            {
                // Iterates a copy because a screen with no animators completes inside StartClosing
                // and removes itself from close during the loop.
                List<ScreenBase> closeCopy = new List<ScreenBase>(close);
                for (int i = 0; i < closeCopy.Count; i++)
                {
                    closeCopy[i].StartClosing(direction, ScreenCompletedClose);
                }
            }
            else
            {
                StartOpening();
            }
        }

        private void StartOpening()
        {
            if (open != null && open.Count > 0)
            {
                List<ScreenBase> openCopy = new List<ScreenBase>(open);
                for (int i = 0; i < openCopy.Count; i++)
                {
                    openCopy[i].StartOpening(direction, ScreenCompletedOpen);
                }
            }
            else
            {
                DestroyTransition();
            }
        }

        private void DestroyTransition()
        {
            onComplete(this);
        }

        /// <summary>
        /// Example: closing [A, B], A completing leaves [B] and nothing starts; B completing
        /// empties the list and starts the opening phase.
        /// </summary>
        private void ScreenCompletedClose(ScreenBase closed)
        {
            close.Remove(closed);
            CheckAllClosed();
        }

        private void ScreenCompletedOpen(ScreenBase opened)
        {
            open.Remove(opened);
            CheckAllOpened();
        }

        public void CheckTransitionConflicts(List<ScreenBase> newOpen, List<ScreenBase> newClose)
        {
            // Check to see if any ongoing screen transitions contradict the new transition.
            // If so, remove that screen from this transition, and in
            // so, check if we meet the conditions for a transition complete

            bool closeAffected = CheckListConflicts(close, newOpen);
            // Example: a transition closing A and opening B meets a new switch that opens A. A
            // leaves the transition's close list, and if that empties it, B starts opening now.
            bool openAffected = CheckListConflicts(open, newClose);

            // Opens run only once every close is done, and an emptied close list starts them.
            if (closeAffected)
            {
                CheckAllClosed();
            }
            else if (openAffected && (close == null || close.Count == 0))
            {
                CheckAllOpened();
            }
        }

        /// <summary>
        /// Removes from current each screen that is also in counter, and reports whether any was
        /// removed; empty or null lists give false.
        /// </summary>
        private bool CheckListConflicts(List<ScreenBase> current, List<ScreenBase> counter)
        {
            if (current == null || current.Count == 0 || counter == null || counter.Count == 0)
            {
                return false;
            }

            bool conflictFilled = false;
            for (int i = 0; i < counter.Count; i++)
            {
                if (current.Contains(counter[i]))
                {
                    current.Remove(counter[i]);
                    conflictFilled = true;
                }
            }

            return conflictFilled;
        }

        private void CheckAllClosed()
        {
            // A null list never starts the opening phase here; StartClosing handles that case
            // directly.
            if (close != null && close.Count == 0)
            {
                StartOpening();
            }
        }

        private void CheckAllOpened()
        {
            if (open != null && open.Count == 0)
            {
                DestroyTransition();
            }
        }
    }

    public class TransitionHandler : MonoBehaviour, ISingletonComponent
    {
        private List<Transition> transitions;

        /// <summary>
        /// Setup must run before any non-instant transition, since the list is created here.
        /// </summary>
        public void Setup()
        {
            transitions = new List<Transition>();
        }

        public void StartTransition(List<ScreenBase> open, List<ScreenBase> close, int direction, bool instant)
        {
            if (instant)
            {
                InstantTransition(open, close, direction);
                return;
            }

            Transition transition = new Transition(open, close, direction, TransitionCompleted);

            // Conflicts are resolved before the new transition is added, so it is not checked
            // against itself. It is added before it starts because it can complete synchronously
            // and remove itself.
            CheckConflicts(open, close);
            transitions.Add(transition);
            transition.StartTransition();
        }

        private void InstantTransition(List<ScreenBase> open, List<ScreenBase> close, int direction)
        {
            CheckConflicts(open, close);

            // Closes run before opens, so a screen in both lists ends open.
            if (close != null && close.Count > 0)
            {
                for (int i = 0; i < close.Count; i++)
                {
                    close[i].CloseInstantly(direction);
                }
            }

            if (open != null && open.Count > 0)
            {
                for (int i = 0; i < open.Count; i++)
                {
                    open[i].OpenInstantly(direction);
                }
            }
        }

        private void CheckConflicts(List<ScreenBase> open, List<ScreenBase> close)
        {
            if (transitions == null)
            {
                return;
            }

            // Iterates a copy because a conflict can complete a transition, which removes itself.
            List<Transition> current = new List<Transition>(transitions);
            for (int i = 0; i < current.Count; i++)
            {
                current[i].CheckTransitionConflicts(open, close);
            }
        }

        private void TransitionCompleted(Transition transition)
        {
            transitions.Remove(transition);
        }
    }
}
