/*
 * Switches to a configured scene when a screen interaction is released.
 */
using UnityEngine.SceneManagement;

namespace SolreVio.SceneControl
{
    public class ScreenInteraction_SceneSwap : ScreenControl.ScreenInteraction
    {
        /// <summary>
        /// Scene name or path for LoadScene; the scene must be in build settings.
        /// </summary>
        public string targetScene;

        protected override void InteractRelease()
        {
            SceneManager.LoadScene(targetScene);
        }
    }
}
