using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


namespace SolreVio.GameEffects
{
/// <summary>
/// A full-screen image that shows a colour and fades it out over the flash time, by unscaled time
/// so it also fades while the game is slowed or paused.
/// </summary>
public class ScreenFlash : MonoBehaviour
{
    /// <summary>
    /// Registry of live instances, filled in Awake and emptied in OnDestroy.
    /// </summary>
    protected static List<ScreenFlash> screenFlashes = new List<ScreenFlash>();

    public Image image;
    public float defaultTime = 0.25f;

    protected Color flashColor;
    protected float flashTime;
    protected float flashLife;

    /// <summary>
    /// A negative time means each flash's own defaultTime.
    /// </summary>
    public static void FlashAll(Color color, float time)
    {
        for (int i = 0; i < screenFlashes.Count; i++)
        {
            screenFlashes[i].Flash(color, time);
        }
    }

    private void Awake ()
    {
        if (image == null)
        {
            image = GetComponent<Image>();
        }

        image.color = image.color.WithA(0f);

        screenFlashes.Add(this);
    }

    private void OnDestroy ()
    {
        screenFlashes.Remove(this);
    }

    public void Flash (Color color, float time)
    {
        flashColor = color;
        flashTime = time < 0f ? defaultTime : time;
        flashLife = flashTime;

        ApplyColor();
    }

    private void Update ()
    {
        if (flashLife > 0f)
        {
            flashLife = Mathf.Max(0f, flashLife - Time.unscaledDeltaTime);

            ApplyColor();
        }
    }

    /// <summary>
    /// The alpha falls linearly from the flash colour's own alpha to 0. A zero time shows nothing.
    /// </summary>
    protected void ApplyColor ()
    {
        float fade = flashTime > 0f ? flashLife / flashTime : 0f;

        image.color = flashColor.WithA(flashColor.a * fade);
    }
}
}
