/*
 * Ties its own screen to the layer linkToLayer through the per-layer switch check. For
 * linkedToAny, any switch on that layer closes the screen. For other link types, the screen is
 * closed once nothing on that layer stays open, and linkedToAllAutoOpen also opens it when
 * something there is open. It never refuses a switch; it only adds to the open or close list, and
 * the checker notices the change in count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolreVio.ScreenControl
{
    public class ScreenLinker : ScreenSwitchCatcher
    {
        public int linkToLayer;
        public ScreenLinkType linkType;
        
        protected override bool OnLayerSwitch(int layer, List<ScreenBase> open, List<ScreenBase> close, List<ScreenBase> stack)
        {
            // Ignores switches on other layers and switches already opening or closing this
            // screen, so the screen is never added twice.
            if (layer != linkToLayer || open.Contains(screen) || close.Contains(screen))
            {
                return true;
            }

            if (linkType == ScreenLinkType.linkedToAny)
            {
                CheckLinkAny(open, close, stack);
            }
            else
            {
                CheckLinkAll(open, close, stack);
            }

            return true;
        }

        private void CheckLinkAny(List<ScreenBase> open, List<ScreenBase> close, List<ScreenBase> stack)
        {
            if (screen.isOpen)
            {
                close.Add(screen);
            }
        }

        private void CheckLinkAll(List<ScreenBase> open, List<ScreenBase> close, List<ScreenBase> stack)
        {
            bool linkedLayerOpen = false;

            // The linked layer counts as open if a recorded screen on it is open and not about to
            // close, or if a screen on it is being opened.
            for (int i = 0; i < stack.Count; i++)
            {
                if (stack[i].layer == linkToLayer && stack[i].isOpen && !close.Contains(stack[i]))
                {
                    linkedLayerOpen = true;
                    break;
                }
            }

            if (!linkedLayerOpen)
            {
                for (int i = 0; i < open.Count; i++)
                {
                    if (open[i].layer == linkToLayer)
                    {
                        linkedLayerOpen = true;
                        break;
                    }
                }
            }

            if (linkType == ScreenLinkType.linkedToAllAutoOpen && linkedLayerOpen && !screen.isOpen)
            {
                open.Add(screen);
            }
            else if (!linkedLayerOpen && screen.isOpen)
            {
                close.Add(screen);
            }
        }
    }
}
