/*
 * Opens and closes screens through static methods that forward to one shared instance. A switch
 * request is two lists: screens to open and screens to close. Checking first drops nulls and
 * screens already in the wanted state. It then runs the SwitchChecker's navigation-stack,
 * additional, layer and link checks in that order, and the last three can block. Switching readies
 * each screen and runs the same checks; only when they pass does it update the NavigationStack and
 * hand the lists and the returned direction to the TransitionHandler. Lists passed in are edited
 * in place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolreVio.ScreenControl
{
    public delegate bool ScreenSwitchDelegate(List<ScreenBase> open, List<ScreenBase> close, List<ScreenBase> stack);
    public delegate bool ScreenSwitchLayerDelegate(int layer, List<ScreenBase> open, List<ScreenBase> close, List<ScreenBase> stack);
    /// <summary>
    /// noChange means nothing was left to open or close after cleaning, blocked means a
    /// SwitchChecker check returned false, and passed means every check succeeded.
    /// </summary>
    public enum ScreenSwitchResult { noChange, blocked, passed }

    public class ScreenSwitchControl : Singleton<ScreenSwitchControl>
    {
        public NavigationStack navigationStack { get; private set; }
        public SwitchChecker switchChecker { get; private set; }
        public TransitionHandler transitions { get; private set; }

        /// <summary>
        /// The three helpers are added to this same GameObject before base.Setup runs, so they
        /// exist for any later call through instance.
        /// </summary>
        protected override void Setup (){
            navigationStack = gameObject.AddComponent<NavigationStack>();
            switchChecker = gameObject.AddComponent<SwitchChecker>();
            transitions = gameObject.AddComponent<TransitionHandler>();
            base.Setup();
        }

        //Public
        public static ScreenSwitchResult CheckOpenScreen(ScreenBase screen){
            return CheckSwitchScreens(new List<ScreenBase>{screen}, null);
        }
        public static ScreenSwitchResult CheckCloseScreen(ScreenBase screen){
            return CheckSwitchScreens(null, new List<ScreenBase>{screen});
        }
        public static ScreenSwitchResult CheckOpenScreens(List<ScreenBase> open){
            return CheckSwitchScreens(open, null);
        }
        public static ScreenSwitchResult CheckCloseScreens(List<ScreenBase> close){
            return CheckSwitchScreens(null, close);
        }
        public static ScreenSwitchResult CheckSwitchScreens(List<ScreenBase> open, List<ScreenBase> close){
            return instance.InternalCheckSwitchScreens(open, close);
        }
        private ScreenSwitchResult InternalCheckSwitchScreens (List<ScreenBase> open, List<ScreenBase> close){
            //Check if we should be performing any switch
            CleanList(open, false);
            // Screens to open must currently be closed and screens to close must be open. For
            // example, open {A open, B closed} leaves {B}, and a request to open only an already
            // open screen ends as noChange.
            CleanList(close, true);
            if ((open == null || open.Count == 0) && (close == null || close.Count == 0)){
                return ScreenSwitchResult.noChange;
            }
            // Later checks are handed both lists, so neither may be null, even when only opening
            // or only closing.
            if (open == null){
                open = new List<ScreenBase>();
            }
            if (close == null){
                close = new List<ScreenBase>();
            }

            //Apply navigation stack (i.e. get path to open screen)
            if (open != null && open.Count > 0){
                // The result of this call is ignored, unlike the three checks below, each of which
                // can block the switch.
                switchChecker.CheckNavigationStackSwitch(open, close, navigationStack.stack);
            }

            //Apply additional switch
            if (!switchChecker.CheckAdditionalSwitch (open, close, navigationStack.stack))
                return ScreenSwitchResult.blocked;
            
            //Apply layer switch
            if (!switchChecker.CheckLayerSwitch(open, close, navigationStack.stack)){
                // The checks run in order and the first false stops the rest, so a layer block
                // means the link check never runs.
                return ScreenSwitchResult.blocked;
            }

            //Apply link switch
            if (!switchChecker.CheckAllowedSwitch(open, close)){
                return ScreenSwitchResult.blocked;
            }
            return ScreenSwitchResult.passed;
        }

        public static ScreenSwitchResult OpenScreen (ScreenBase screen, bool instant = false){
            return SwitchScreens(new List<ScreenBase>{screen}, null, instant);
        }
        public static ScreenSwitchResult CloseScreen(ScreenBase screen, bool instant = false){
            return SwitchScreens(null, new List<ScreenBase>{screen}, instant);
        }
        public static ScreenSwitchResult OpenScreens (List<ScreenBase> open, bool instant = false){
            return SwitchScreens(open, null, instant);
        }
        public static ScreenSwitchResult CloseScreens(List<ScreenBase> close, bool instant = false){
            return SwitchScreens(null, close, instant);
        }
        public static ScreenSwitchResult SwitchScreens (List<ScreenBase> open, List<ScreenBase> close, bool instant = false){
            return instance.InternalSwitchScreens(open, close, instant);
        }
        /// <summary>
        /// Null lists become empty ones here, before the check, because ReadyScreens, UpdateStack
        /// and StartTransition must all work on the same list objects the checks edit.
        /// </summary>
        private ScreenSwitchResult InternalSwitchScreens(List<ScreenBase> open, List<ScreenBase> close, bool instant = false){
            //Do this beforehand (we need to be able to control the lists here)
            if (open == null){
                open = new List<ScreenBase>();
            }
            if (close == null){
                close = new List<ScreenBase>();
            }

            //Setup & check
            ReadyScreens(open);
            // Setup runs on every listed screen before the checks, even when the switch then turns
            // out blocked.
            ReadyScreens(close);
            // This goes through the static entry and back to this same instance, which cleans and
            // checks the lists already readied above.
            ScreenSwitchResult result = CheckSwitchScreens(open, close);
            if (result != ScreenSwitchResult.passed){
                return result;
            }

            //Update navigation stack & transition screens
            int direction = navigationStack.UpdateStack(open, close);
            transitions.StartTransition(open, close, direction, instant);
            return result;
        }

        public static ScreenSwitchResult OpenPreviousScreen (int layer){
            // The last screen of the layer found in the stack becomes the screen to go back from.
            ScreenBase prev = instance.navigationStack.GetLastOfLayer(layer);

            //Switch to previous screen
            if (prev == null){
                return ScreenSwitchResult.noChange;
            }
            return OpenPreviousScreen(prev);
        }
        public static ScreenSwitchResult OpenPreviousScreen (ScreenBase screen = null){
            // With no screen given, GetPrevious is asked with null and the close list holds only
            // null, which ReadyScreens removes; if prev is null too, both lists end empty and the
            // result is noChange.
            ScreenBase prev = instance.navigationStack.GetPrevious(screen);
            return SwitchScreens(new List<ScreenBase>{prev}, new List<ScreenBase>{screen});
        }

        public static ScreenSwitchResult ForceCloseAllScreens (){
            // Closes every screen recorded on the navigation stack, with instant set.
            return CloseScreens(instance.navigationStack.stack, true);
        }
        public static ScreenSwitchResult ForceCloseAllScreens (List<int> layers){
            // Same as above, limited to the screens the stack gathers for the given layers.
            return CloseScreens(instance.navigationStack.GetAllOfLayers(layers), true);
        }
        public static ScreenSwitchResult ForceCloseAllScreens (int layer){
            return CloseScreens(instance.navigationStack.GetAllOfLayer(layer), true);
        }
        public static ScreenBase GetScreenOnLayer(int layer) {
            return instance.navigationStack.GetScreenOnLayer(layer);
        }

        //Checks
        private void CleanList(List<ScreenBase> screens, bool mustBeOpen){
            //Make sure all screens are open or closed               
            if (screens == null){
                return;
            }
            // Removes in place and steps the index back after each RemoveAt; with mustBeOpen true,
            // {A open, null, B closed} becomes {A}.
            for (int i=0; i<screens.Count; ++i){
                if (screens[i] == null || screens[i].isOpen != mustBeOpen){
                    screens.RemoveAt(i);
                    --i;
                }
            }
        }
        private void ReadyScreens(List<ScreenBase> screens){
            if (screens == null){
                return;
            }
            // Drops null entries and calls Setup on each remaining screen, in list order.
            for (int i=0; i<screens.Count; ++i){
                if (screens[i] != null){
                    screens[i].Setup();
                } else {
                    screens.RemoveAt(i);
                    --i;
                }
            }
        }
    }
}
