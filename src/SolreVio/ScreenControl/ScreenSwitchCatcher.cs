/*
 * Base for components that join the per-layer switch check. InitScreenSwitcher subscribes
 * OnLayerSwitch to the shared SwitchChecker, and OnDestroy unsubscribes. Subclasses override
 * OnLayerSwitch to add screens to the lists or return false to refuse.
 */
using System.Collections.Generic;

namespace SolreVio.ScreenControl
{
    public class ScreenSwitchCatcher : ScreenElement
    {
        public void InitScreenSwitcher()
        {
            ScreenSwitchControl.instance.switchChecker.onScreenLayerSwitchCheck += OnLayerSwitch;
        }

        private void OnDestroy()
        {
            if (ScreenSwitchControl.instance != null)
            {
                ScreenSwitchControl.instance.switchChecker.onScreenLayerSwitchCheck -= OnLayerSwitch;
            }
        }

        protected virtual bool OnLayerSwitch(int layer, List<ScreenBase> open, List<ScreenBase> close, List<ScreenBase> stack)
        {
            return true;
        }
    }
}
