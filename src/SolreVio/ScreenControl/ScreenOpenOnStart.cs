/*
 * On Start, opens every listed screen together through ScreenSwitchControl.OpenScreens, instantly
 * unless instant is cleared, and passes a fresh copy rather than the serialized list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolreVio.ScreenControl
{
    public class ScreenOpenOnStart : MonoBehaviour
    {
        public List<ScreenBase> openScreens;
        public bool instant = true;

        private void Start()
        {
            List<ScreenBase> open = new List<ScreenBase>();
            for (int i = 0; i < openScreens.Count; i++)
            {
                open.Add(openScreens[i]);
            }

            ScreenSwitchControl.OpenScreens(open, instant);
        }
    }
}
