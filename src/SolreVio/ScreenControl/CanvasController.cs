/*
 * Gives cached access to this object's Canvas and GraphicRaycaster and to a Camera, and on Awake
 * initializes the ScreenSwitchCatcher components below it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolreVio.ScreenControl
{
    public class CanvasController : MonoBehaviour
    {
        Canvas _canvas;
        public Canvas canvas { get { return this.GetComponentCached(ref _canvas); } }

        GraphicRaycaster _raycaster;
        public GraphicRaycaster raycaster { get { return this.GetComponentCached(ref _raycaster); } }

        Camera _camera;
        /// <summary>
        /// The search starts at the parent object, so the camera found can sit beside this canvas
        /// rather than under it.
        /// </summary>
        public Camera camera { get { return transform.parent.gameObject.GetComponentInChildrenCached(ref _camera); } }

        void Awake()
        {
            Setup();
        }

        void Setup()
        {
            UpdateScreenSwitchCatchers();
        }

        void UpdateScreenSwitchCatchers()
        {
            // Passing true includes inactive children, so catchers on disabled objects are
            // initialized as well.
            ScreenSwitchCatcher[] catchers = this.GetComponentsInChildren<ScreenSwitchCatcher>(true);

            foreach(ScreenSwitchCatcher catcher in catchers)
            {
                catcher.InitScreenSwitcher();
            }
        }
    }
}
