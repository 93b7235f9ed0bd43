/*
 * Sets the blur size on this object's Image material from the alpha of the nearest CanvasGroup at
 * or above it, so the blur fades with the group, and writes only when that alpha has changed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolreVio.ScreenControl
{
    public class BlurMatchCanvasGroup : MonoBehaviour
    {
        CanvasGroup canvasGroup;
        Image blurImage;

        float lastAlpha;
        public float maxBlur = 2f;

        void Awake()
        {
            // Alpha can never be -1, so the first UpdateBlurImage always writes the material.
            lastAlpha = -1f;

            canvasGroup = gameObject.GetComponentInParent<CanvasGroup>();
            blurImage = gameObject.GetComponent<Image>();

            UpdateBlurImage();
        }

        void LateUpdate()
        {
            UpdateBlurImage();
        }

        void UpdateBlurImage()
        {
            if(lastAlpha != canvasGroup.alpha)
            {
                lastAlpha = canvasGroup.alpha;

                blurImage.material.SetFloat("_Size", canvasGroup.alpha * maxBlur);
            }
        }
    }
}
