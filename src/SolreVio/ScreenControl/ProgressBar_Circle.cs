/*
 * Shows a value as a radial Image fill of value divided by maxValue, and turns two pivot
 * transforms to the ends of the filled arc. Assigning value directly lets LateUpdate step the
 * shown amount toward it through barMatchSpeed each frame, while SetValue jumps there at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolreVio.ScreenControl
{
    public class ProgressBar_Circle : ScreenElement
    {
        public Image barImage;
        public float value;
        protected float matchValue;
        public float maxValue;
        public LerpMoveValue barMatchSpeed;

        public Transform startPointPivot;
        public Transform endPointPivot;

        /// <summary>
        /// Falls back to the first Image found in its children when none is assigned.
        /// </summary>
        private void Awake()
        {
            if (barImage == null)
            {
                barImage = gameObject.GetComponentInChildren<Image>();
            }
        }

        public void SetValue(float v)
        {
            value = v;
            matchValue = value;
            UpdateCircleRender();
        }

        private void LateUpdate()
        {
            if (matchValue != value)
            {
                matchValue = barMatchSpeed.Move(matchValue, value);
                UpdateCircleRender();
            }
        }

        protected void UpdateCircleRender()
        {
            float barFill = matchValue / maxValue;
            barImage.fillAmount = barFill;

            float startZ = 0f;
            switch (barImage.fillOrigin)
            {
                case (int)Image.Origin360.Bottom:
                    startZ = 180f;
                    break;

                case (int)Image.Origin360.Right:
                    startZ = 270f;
                    break;

                case (int)Image.Origin360.Top:
                    startZ = 0f;
                    break;

                case (int)Image.Origin360.Left:
                    startZ = 90f;
                    break;
            }

            // Example: a quarter fill from Top, clockwise, puts the start pivot at 0 and the end
            // pivot at -90. Counter-clockwise, the end pivot stays at 0 and the start pivot turns
            // to 90.
            float fillTotalZ = barFill * 360f;

            if (barImage.fillClockwise)
            {
                startPointPivot.localEulerAngles = startPointPivot.localEulerAngles.WithZ(startZ);
                endPointPivot.localEulerAngles = endPointPivot.localEulerAngles.WithZ(startZ - fillTotalZ);
            }
            else
            {
                endPointPivot.localEulerAngles = endPointPivot.localEulerAngles.WithZ(startZ);
                startPointPivot.localEulerAngles = startPointPivot.localEulerAngles.WithZ(startZ + fillTotalZ);
            }
        }
    }
}
