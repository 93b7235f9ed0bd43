/*
 * Performs a screen navigation when its interactable is released. Depending on the navigation
 * field, it opens a target, closes the screen it belongs to, opens the next screen on the same
 * layer, goes back through ScreenSwitchControl, or toggles a target between open and closed.
 * previousNavigation picks what the back call is given, and a missing target only logs a warning.
 */
using UnityEngine;

namespace SolreVio.ScreenControl
{
    public class ScreenInteraction_Navigation : ScreenInteraction
    {
		public NavigationType navigation;
		public ScreenBase target;
		public bool instant;
        public PreviousNavigationType previousNavigation;
        /// <summary>
        /// Read only when previousNavigation is targetLayer.
        /// </summary>
        public int backTargetLayer;

        /// <summary>
        /// Runs on pointer release, after any onInteractEnd handlers, and only while the owning
        /// screen is open, because ScreenInteractable gates the event.
        /// </summary>
        protected override void InteractRelease()
        {
            switch(navigation)
            {
                case NavigationType.openTarget: if(target != null)
                                                {
                                                    target.Open();
                                                }
                                                else
                                                {
                                                    Debug.LogWarning("Warning! " + gameObject.name + " navigation interaction has no target screen!");
                                                }
                                                break;
                // Closes the screen this component belongs to, not target.
                case NavigationType.close: screen.Close();
                                            break;
                // GetNextScreen returns null when there is no later sibling on the same layer, and
                // then nothing opens.
                case NavigationType.next: GetNextScreen()?.Open();
                                            break;
                case NavigationType.previous: switch(previousNavigation)
                                                {
                                                    // Each back mode passes ScreenSwitchControl
                                                    // something different: this screen for regular, null
                                                    // for global, and the backTargetLayer number for
                                                    // targetLayer.
                                                    case PreviousNavigationType.regular: ScreenSwitchControl.OpenPreviousScreen(screen);
                                                                                            break;
                                                    case PreviousNavigationType.global: ScreenSwitchControl.OpenPreviousScreen(null);
                                                                                            break;
                                                    case PreviousNavigationType.targetLayer: ScreenSwitchControl.OpenPreviousScreen(backTargetLayer);
                                                                                                break;
                                                }
                                                break;
                case NavigationType.toggleTarget: if(target != null)
                                                {
                                                    // Only settled states toggle; a press while the
                                                    // target is opening or closing does nothing.
                                                    switch(target.state)
                                                    {
                                                        case ScreenState.closed:
                                                                                    target.Open();
                                                                                    break;
                                                        case ScreenState.open:
                                                                                    target.Close();
                                                                                    break;
                                                    }
                                                }
                                                else
                                                {
                                                    Debug.LogWarning("Warning! " + gameObject.name + " navigation interaction has no target screen!");
                                                }
                                                break;
            }
        }

        /// <summary>
        /// Scans the siblings after this screen's transform in hierarchy order and returns the
        /// first with a ScreenBase on the same layer, skipping other objects and layers, without
        /// wrapping round. With siblings A and C on layer 0 and B on layer 1, A yields C and C
        /// yields null.
        /// </summary>
        ScreenBase GetNextScreen()
        {
            ScreenBase nextScreen = null;
            ScreenBase thisScreen = screen;
            Transform parent = thisScreen.transform.parent;

            bool foundScreen = false;

            for(int i = 0; i < parent.childCount; i++)
            {
                if(parent.GetChild(i) == thisScreen.transform)
                {
                    foundScreen = true;
                }
                else if(foundScreen)
                {
                    ScreenBase nextChild = parent.GetChild(i).GetComponent<ScreenBase>();
                    
                    if(nextChild != null && nextChild.layer == thisScreen.layer)
                    {
                        nextScreen = nextChild;
                        break;
                    }
                }
            }

            return nextScreen;
        }
    }
}
