/*
 * Fades a screen's CanvasGroup in and out and reports progress through the ScreenAnimator base.
 * StartOpen and StartClose only set the target alpha, and Update eases alpha toward it on unscaled
 * time, so fading continues while the time scale is zero. Opening completes when alpha reaches 1;
 * closing is reported complete once alpha falls to completeCloseAtAlpha and finished when it
 * reaches 0.
 */
using UnityEngine;

namespace SolreVio.ScreenControl
{
    [RequireComponent(typeof(CanvasGroup))]

    public class ScreenA_Fade : ScreenAnimator
    {
        public float moveSpeed = 1f;
        public float lerpSpeed = 4f;
        [Range(0f, 1f)]
        public float completeCloseAtAlpha;

        protected CanvasGroup screenGroup;
        protected float alpha;
        protected float targetAlpha;

        protected override void AwakeAnimator()
        {
            base.AwakeAnimator();

            targetAlpha = screen.isOpen ? 1f : 0f;
            // Alpha starts at 1 only for a fully open screen, so a screen in any other state
            // starts transparent and fades from there.
            alpha = screen.state == ScreenState.open ? 1f : 0f;

            if(screenGroup == null)
            {
                screenGroup = gameObject.GetComponent<CanvasGroup>();
            }

            screenGroup.alpha = alpha;
        }

        void Update()
        {
            if(alpha != targetAlpha)
            {
                // A fixed step followed by a proportional one: MoveTowards keeps a minimum speed
                // so alpha lands exactly on the target, and Lerp speeds up the start. With alpha
                // 0, target 1, speeds 1 and 4 and a 0.1 s frame, MoveTowards gives 0.1 and Lerp
                // gives 0.46.
                alpha = Mathf.MoveTowards(alpha, targetAlpha, moveSpeed * Time.unscaledDeltaTime);
                alpha = Mathf.Lerp(alpha, targetAlpha, lerpSpeed * Time.unscaledDeltaTime);
                screenGroup.alpha = alpha;

                switch(screen.state)
                {
                    case ScreenState.opening: if(alpha == targetAlpha)
                                                {
                                                    CompleteOpen();
                                                }
                                                break;
                    case ScreenState.closing:
                    // A closed screen that is still fading out falls into this case too, but only
                    // a closing one can report the close complete.
                    case ScreenState.closed: if(alpha <= completeCloseAtAlpha && screen.state == ScreenState.closing)
                                                {
                                                    CompleteClose();
                                                }

                                                if(alpha == targetAlpha)
                                                {
                                                    FinishClose();
                                                }
                                                break;
                }
            }
        }

        protected override void StartOpen(int direction)
        {
            targetAlpha = 1f;

            if(alpha == targetAlpha)
            {
                CompleteOpen();
            }
        }

        protected override void StartClose(int direction)
        {
            targetAlpha = 0f;

            // As with opening, with nothing to fade the close is reported complete and finished at
            // once.
            if(alpha == targetAlpha)
            {
                FinishClose();
            }
        }

        protected override void CompleteOpen()
        {
            base.CompleteOpen();

            alpha = targetAlpha;
            screenGroup.alpha = alpha;
        }

        protected override void FinishClose()
        {
            base.FinishClose();

            alpha = targetAlpha;
            screenGroup.alpha = alpha;
        }
    }
}
