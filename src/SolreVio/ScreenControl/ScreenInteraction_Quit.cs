/*
 * Quits the application when an interaction on this element ends.
 */
using UnityEngine;

namespace SolreVio.ScreenControl
{
    public class ScreenInteraction_Quit : ScreenInteraction
    {
        protected override void InteractEnd()
        {
            Application.Quit();
        }
    }
}
