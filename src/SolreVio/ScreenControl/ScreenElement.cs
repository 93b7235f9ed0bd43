/*
 * Base for components inside a screen's hierarchy. It finds the parent ScreenBase and
 * CanvasController through GetComponentInParentCached, passing a backing field by reference, and
 * reaches the canvas and raycaster through that controller.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolreVio.ScreenControl
{
    public class ScreenElement : MonoBehaviour
    {
        private ScreenBase _screen;
        public ScreenBase screen
        {
            get
            {
                return this.GetComponentInParentCached(ref _screen);
            }
        }

        private CanvasController _canvasController;
        public CanvasController canvasController
        {
            get
            {
                return this.GetComponentInParentCached(ref _canvasController);
            }
        }

        public Canvas canvas
        {
            get
            {
                return canvasController.canvas;
            }
        }

        public GraphicRaycaster raycaster
        {
            get
            {
                return canvasController.raycaster;
            }
        }
    }
}
