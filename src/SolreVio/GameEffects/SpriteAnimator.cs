/*
 * Plays a list of sprites on a SpriteRenderer at a fixed interval scaled by playBackSpeed,
 * optionally looping, and raises events on start, on stop and on each frame change. Animate sets
 * the frames and the starting point. Update advances, or with a negative speed rewinds, as many
 * frames as the elapsed time covers, and StopAnimation halts playback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolreVio.GameEffects
{
public class SpriteAnimator : MonoBehaviour
{
    public SpriteRenderer frameRenderer;
    public List<Sprite> frames;

    public float playBackSpeed = 1f;

    protected int frameIndex;
    public bool animateOnStart;
    public bool startRandomFrame;
    public bool loop;
    public float frameInterval;  //in milliseconds

    protected float intervalLeft;
    
    protected bool animating;

    public event Action onStarted = delegate { };
    public event Action onStopped = delegate { };
    public event Action<int> onFrame = delegate { };

    public bool isAnimating { get { return animating; } }

    private void Awake ()
    {
        if (frameRenderer == null)
        {
            // Falls back to the first SpriteRenderer on this object or its children.
            frameRenderer = gameObject.GetComponentInChildren<SpriteRenderer>();
        }
    }

    private void Start ()
    {
        if (animateOnStart && frames.Count > 0)
        {
            int startFrame = 0;

            if (startRandomFrame)
            {
                // The integer Range excludes its maximum, so any valid index may be picked.
                startFrame = UnityEngine.Random.Range(0, frames.Count);
            }

            Animate(frames, startFrame);
        }
    }


    public void Animate ()
    {
        Animate(0);
    }

    public void Animate (int startIndex)
    {
        Animate(null, startIndex);
    }

    public void Animate (List<Sprite> playFrames, int startIndex = 0)
    {
        // A non-empty playFrames replaces frames, while null or empty keeps the current list. With
        // no frames at all, the call just stops the animation.
        if ((playFrames != null && playFrames.Count > 0) || (frames != null && frames.Count > 0))
        {
            if (playFrames != null && playFrames.Count > 0)
            {
                frames = playFrames;
            }

            animating = true;
            frameIndex = startIndex;
            intervalLeft = frameInterval;

            frameRenderer.sprite = frames[frameIndex];

            onStarted();
        }
        else { StopAnimation(); }
    }

    public void StopAnimation ()
    {
        animating = false;
        onStopped();
    }

    public void StopAnimation (int frame)
    {
        // An out-of-range frame keeps the current frameIndex and shows that sprite.
        if (frame >= 0 && frame < frames.Count)
        {
            frameIndex = frame;
        }

        frameRenderer.sprite = frames[frameIndex];

        StopAnimation();
    }


    private void Update ()
    {
        if (animating && frameIndex < frames.Count && frameInterval > 0 && playBackSpeed != 0)
        {
            // Counts down in milliseconds: an interval of 100, speed 1 and a 0.25 s frame give 100
            // - 250 = -150, so the loop below advances two frames and leaves 50.
            intervalLeft -= Time.deltaTime * 1000f * playBackSpeed;

            while (intervalLeft <= 0f)
            {
                intervalLeft += frameInterval;

                frameIndex++;

                if (frameIndex >= frames.Count)
                {
                    // Without looping, the last frame's sprite stays shown and onFrame receives
                    // frames.Count.
                    if (!loop) { StopAnimation(); }
                    else
                    {
                        frameIndex = 0;
                        frameRenderer.sprite = frames[frameIndex];
                    }
                }
                else
                {
                    frameRenderer.sprite = frames[frameIndex];
                }

                onFrame(frameIndex);
            }

            // A negative speed makes intervalLeft grow, and each full interval above frameInterval
            // steps back one frame.
            while (intervalLeft > frameInterval)
            {
                intervalLeft -= frameInterval;

                frameIndex--;

                if (frameIndex < 0)
                {
                    if (!loop) { StopAnimation(); }
                    else
                    {
                        frameIndex = frames.Count - 1;
                        frameRenderer.sprite = frames[frameIndex];
                    }
                }
                else
                {
                    frameRenderer.sprite = frames[frameIndex];
                }

                onFrame(frameIndex);
            }
        }
    }
}
}
