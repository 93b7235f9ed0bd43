/*
 * Marks a point on a UI canvas and converts it into a world position as seen by the main camera.
 * The behaviour is paired with an asset through the instance base classes, so code holding the
 * asset can ask for the position without a scene reference. The asset answers Vector3.zero when no
 * behaviour is bound.
 */
using Dusk;
using UnityEngine;

namespace SolreVio.ScreenControl
{
    public class ScreenWorldPoint : BehaviourInstance<ScreenWorldPoint, ScreenWorldPointAsset>
    {
        private CanvasController canvasController;

        //Monobehaviour
        protected override void Awake (){
            base.Awake();
            canvasController = this.GetComponentInParentInactive<CanvasController>();
        }

        //Public
        public Vector3 GetWorldPosition (float zOffset){
            // The position relative to the canvas camera, divided by the orthographic half-height
            // and half-width, lies in -1..1; it is remapped to 0..1 and scaled to pixels. For
            // example, x at half of camX on a 1920-wide screen gives 0.5, then 0.75, then 1440.
            Vector3 localPos = canvasController.camera.transform.InverseTransformPoint(transform.position);
            float screenAspect = (float)Screen.width / (float)Screen.height;
            float camY = canvasController.camera.orthographicSize;
            float camX = camY * screenAspect;

            localPos.x = (localPos.x / camX).LinearRemap(-1, 1, 0, 1) * Screen.width;
            localPos.y = (localPos.y / camY).LinearRemap(-1, 1, 0, 1) * Screen.height;
            // The pixel position takes zOffset as its depth, and it is converted by the main
            // camera rather than the canvas camera.
            localPos.z = zOffset;
            return Camera.main.ScreenToWorldPoint(localPos);
        }
    }

    [CreateAssetMenu(menuName="SolreVio/ScreenWorldPoint", fileName="WorldPoint")]
    public class ScreenWorldPointAsset : AssetInstance <ScreenWorldPointAsset, ScreenWorldPoint>
    {
        //Public
        public Vector3 GetWorldPosition(float zOffset){
            if (instance == null){
                return Vector3.zero;
            }
            return instance.GetWorldPosition(zOffset);
        }

        //Assign
        protected override bool CreationAllowed() { return false; }
    }
}
