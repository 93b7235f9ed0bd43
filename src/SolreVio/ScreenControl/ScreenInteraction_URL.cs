/*
 * Opens the url field through Application.OpenURL when an interaction on this element ends.
 */
using UnityEngine;

namespace SolreVio.ScreenControl
{
    public class ScreenInteraction_URL : ScreenInteraction
    {
        public string url;

        protected override void InteractEnd()
        {
            Application.OpenURL(url);
        }
    }
}
