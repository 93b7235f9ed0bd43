/*
 * Checks and expands a proposed switch, given as open and close lists plus the navigation stack,
 * editing the caller's lists in place. CheckNavigationStackSwitch closes live screens on the
 * layers being opened. CheckAdditionalSwitch and CheckLayerSwitch run subscribed handlers until
 * they stop adding screens, and CheckAllowedSwitch refuses locked screens. The bool methods return
 * false to refuse.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolreVio.ScreenControl
{
    public class SwitchChecker : MonoBehaviour, ISingletonComponent
    {
        /// <summary>
        /// Both events start with a handler that returns true, so GetInvocationList always has at
        /// least one entry.
        /// </summary>
        public event ScreenSwitchDelegate onScreenSwitchCheck = (open, close, stack) =>
        {
            return true;
        };

        public event ScreenSwitchLayerDelegate onScreenLayerSwitchCheck = (layer, open, close, stack) =>
        {
            return true;
        };

        public void Setup() {}

        /// <summary>
        /// With several opening screens, a screen's layer is compared against the set of their
        /// layers; with one opening screen, against its layer directly. Example: opening C on layer
        /// 1 with stack [A1 open, B2 open, D1 closed] adds A to close; B is on another layer and D
        /// is already closed.
        /// </summary>
        public void CheckNavigationStackSwitch(List<ScreenBase> open, List<ScreenBase> close, List<ScreenBase> stack)
        {
            List<int> openLayers = null;
            if (open.Count > 1)
            {
                openLayers = new List<int>();
                GetLayers(openLayers, open);
            }

            for (int i = 0; i < stack.Count; i++)
            {
                if (stack[i] != null && stack[i].state != ScreenState.closed && !open.Contains(stack[i]))
                {
                    int layer = stack[i].layer;

                    if ((openLayers != null && openLayers.Contains(layer)) || (openLayers == null && open[0].layer == layer))
                    {
                        if (!close.Contains(stack[i]))
                        {
                            close.Add(stack[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handlers run on working copies. The first false ends the check at once, leaving any
        /// screens merged by earlier passes in the caller's lists.
        /// </summary>
        public bool CheckAdditionalSwitch(List<ScreenBase> open, List<ScreenBase> close, List<ScreenBase> stack)
        {
            List<ScreenBase> totalOpen = new List<ScreenBase>(open);
            List<ScreenBase> totalClose = new List<ScreenBase>(close);

            bool valid = false;
            while (!valid)
            {
                int startOpenCount = totalOpen.Count;
                int startCloseCount = totalClose.Count;

                foreach (ScreenSwitchDelegate check in onScreenSwitchCheck.GetInvocationList())
                {
                    if (!check(totalOpen, totalClose, stack))
                    {
                        return false;
                    }
                }

                // If any screen objects in either open or close lists were added
                // fill them in the previous list and clear the known screens
                // from the working lists, repeating the checks until that's all settled
                if (totalOpen.Count != startOpenCount || totalClose.Count != startCloseCount)
                {
                    // FillSyncLists appends new screens to the caller's lists and strips known
                    // ones from the working copies, so the next pass sees only newly added
                    // screens. Example: with open [A], a handler adds B; open becomes [A, B] and
                    // the working copy becomes [B]. Only counts are compared, so a handler that
                    // removes one screen and adds another leaves the pass settled.
                    FillSyncLists(open, totalOpen);
                    FillSyncLists(close, totalClose);
                    valid = false;
                }
                else
                {
                    valid = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Every handler checks each layer once. Layers brought in by handlers are appended and
        /// checked in the next round, which starts at lastStart. Example: opening A on layer 1
        /// checks layer 1; if a ScreenLinker there adds its layer 4 screen to close, the next round
        /// checks only layer 4. A refusal is remembered but does not stop the rounds.
        /// </summary>
        public bool CheckLayerSwitch(List<ScreenBase> open, List<ScreenBase> close, List<ScreenBase> stack)
        {
            List<int> layers = new List<int>();
            GetLayers(layers, open);
            GetLayers(layers, close);

            bool valid = true;

            // The LayerSwitchChecks might add more layers to
            // the list, so keep checking through the list until it's all confirmed
            // that the count and layers present are the same as they were before.
            int currentOpenCount = open.Count;
            int currentCloseCount = close.Count;
            int lastStart = 0;
            while (layers.Count > lastStart)
            {
                int start = lastStart;
                lastStart = layers.Count;

                for (int i = start; i < layers.Count; i++)
                {
                    // Every layer and handler is still checked after a refusal, so handlers can
                    // finish changing the lists before false is returned.
                    foreach (ScreenSwitchLayerDelegate check in onScreenLayerSwitchCheck.GetInvocationList())
                    {
                        if (!check(layers[i], open, close, stack))
                        {
                            valid = false;
                        }
                    }
                }

                // Only refetch the layers if the count has changed
                if (open.Count != currentOpenCount || close.Count != currentCloseCount)
                {
                    GetLayers(layers, open);
                    GetLayers(layers, close);
                }
            }

            if (!valid)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Refuses when any opening screen has lockedOpening or any closing screen has
        /// lockedClosing; empty lists pass.
        /// </summary>
        public bool CheckAllowedSwitch(List<ScreenBase> open, List<ScreenBase> close)
        {
            bool valid = true;

            if (open.Count > 0)
            {
                for (int i = 0; i < open.Count; i++)
                {
                    if (open[i].lockedOpening)
                    {
                        valid = false;
                    }
                }
            }

            if (close.Count > 0)
            {
                for (int i = 0; i < close.Count; i++)
                {
                    if (close[i].lockedClosing)
                    {
                        valid = false;
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Appends only unseen layers, in first-seen order, so existing entries keep their indices.
        /// </summary>
        private void GetLayers(List<int> layers, List<ScreenBase> screens)
        {
            for (int i = 0; i < screens.Count; i++)
            {
                if (!layers.Contains(screens[i].layer))
                {
                    layers.Add(screens[i].layer);
                }
            }
        }

        private void FillSyncLists(List<ScreenBase> fill, List<ScreenBase> with)
        {
            for (int i = 0; i < with.Count; i++)
            {
                if (!fill.Contains(with[i]))
                {
                    fill.Add(with[i]);
                }
                else
                {
                    with.RemoveAt(i);
                    i--;
                }
            }
        }
    }
}
