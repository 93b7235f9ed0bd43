/*
 * Holds one shake's settings and progress. CopyShake loads the settings with a random starting
 * phase, and each UpdateShake call advances the phases and returns a sine and cosine offset scaled
 * by the remaining life.
 */
using UnityEngine;

namespace SolreVio.GameEffects
{
[System.Serializable]
public class ScreenShakeData
{
    public float frequency = 40f;
    public float strength = 16f;
    public float strengthYMult = 1f;
    public float maxTime = 0.25f;
    public bool directional;
    public float direction;

    protected float time;
    protected float progressX;
    protected float progressY;

    public float life
    {
        get
        {
            // Falls linearly from 1 to 0 over maxTime and goes negative after that, so 0.1 s into
            // 0.25 gives 0.6. A maxTime of zero or less always reads 1, so the shake never
            // expires.
            if (maxTime <= 0f) { return 1f; }
            return 1f - (time / maxTime);        
        }
    }

    public Vector2 UpdateShake (float deltaTime)
    {
        time += deltaTime;
        progressX += frequency * deltaTime;
        progressY += frequency * deltaTime;

        Vector2 ret = Vector2.zero;

        ret.x = Mathf.Sin(progressX) * life * strength;
        ret.y = Mathf.Cos(progressY) * life * strength * strengthYMult;
        

        if (directional)
        {
            ret = ret.RotateVector(direction);
        }

        return ret;
    }

    public void CopyShake (ScreenShakeData original)
    {
        frequency = original.frequency;
        strength = original.strength;
        strengthYMult = original.strengthYMult;
        directional = original.directional;
        direction = original.direction;
        maxTime = original.maxTime;

        time = 0f;
        progressX = Random.Range(0f, Mathf.PI * 1.5f);
        progressY = Random.Range(0f, Mathf.PI * 1.5f);
    }
}
}
