/*
 * Moves its own transform to shake and knock back. Every instance registers in a static list, so
 * the static ShakeAll and KnockbackAll calls reach them all. Each shake copies its settings into a
 * pooled ScreenShakeData slot. Every frame the active slots' offsets are summed with a decaying
 * knockback offset and written to the local position.
 */
using UnityEngine;
using System.Collections.Generic;


namespace SolreVio.GameEffects
{
public class ScreenShake : MonoBehaviour
{
    protected static List<ScreenShake> screenShakers;

    public List<ScreenShakeData> shakes;
    public ScreenShakeData defaultShake;


    public bool knockbackEnabled = false;
    public float knockBackRestoreMove;
    public float knockBackRestoreLerp;
    protected Vector3 knockBackOffset;

    public static void ShakeAll(float strength)
    {
        if (strength > 0)
        {
            for (int i = 0; i < screenShakers.Count; i++)
            {
                screenShakers[i].Shake(strength);
            }
        }
    }

    public static void ShakeAll(ScreenShakeData shake)
    {
        if (shake != null)
        {
            for (int i = 0; i < screenShakers.Count; i++)
            {
                screenShakers[i].Shake(shake);
            }
        }
    }


    public static void KnockbackAll2DNormalized(float x, float y, float strength)
    {
        // The direction is normalized and then scaled, so (3, 4) at strength 10 gives (6, 8).
        Vector2 xy = (new Vector2(x, y)).normalized * strength;
        
        KnockbackAll(xy.x, xy.y, 0f);
    }

    public static void KnockbackAll2DAngular (float strength, float angle)
    {
        // The angle is in degrees from the x axis, so 90 at strength 5 gives about (0, 5).
        float angleRad = angle * Mathf.Deg2Rad;

        KnockbackAll(Mathf.Cos(angleRad) * strength, Mathf.Sin(angleRad) * strength, 0f);
    }

    public static void KnockbackAll(float x, float y, float z = 0f)
    {
        for (int i = 0; i < screenShakers.Count; i++)
        {
            screenShakers[i].Knockback(x, y, z);
        }
    }


    private void Awake ()
    {
        if (screenShakers == null)
        {
            screenShakers = new List<ScreenShake>();
        }

        screenShakers.Add(this);
    
        knockBackOffset = Vector3.zero;
    }

    private void OnDestroy ()
    {
        screenShakers.Remove(this);
    }

    public ScreenShakeData Shake (float strength)
    {
        // Copies defaultShake into a pooled slot and then overrides only its strength. The
        // returned object is that live slot.
        ScreenShakeData shake = Shake(defaultShake);
        if (shake != null)
        {
            shake.strength = strength;
        }

        return shake;
    }

    public ScreenShakeData Shake (ScreenShakeData shake)
    {
        ScreenShakeData newShake = GetEmptyShakeData();
        newShake.CopyShake(shake);

        return newShake;
    }

    protected ScreenShakeData GetEmptyShakeData ()
    {
        if (shakes == null)
        {
            shakes = new List<ScreenShakeData>();
        }

        // Reuses the first slot whose life has run out, so the list only grows to the largest
        // number of shakes running at once.
        for (int i = 0; i < shakes.Count; i++)
        {
            if (shakes[i].life <= 0f)
            {
                return shakes[i];
            }
        }

        ScreenShakeData newData = new ScreenShakeData();
        shakes.Add(newData);

        return newData;
    }

    public void Knockback (float x, float y, float z = 0)
    {
        if (knockbackEnabled)
        {
            // Replaces any knockback still decaying rather than adding to it.
            knockBackOffset = new Vector3(x, y, z);
        }
    }

    private void Update ()
    {
        ScreenShakeUpdate();
    }

    protected void ScreenShakeUpdate ()
    {
        Vector3 pos = transform.localPosition;

        Vector2 shaking = Vector2.zero;

        for (int i = 0; i < shakes.Count; i++)
        {
            if (shakes[i].life > 0f)
            {
                shaking += shakes[i].UpdateShake(Time.deltaTime);
            }
        }

        

        if (knockbackEnabled && knockBackOffset != Vector3.zero)
        {
            // Lerp gives a proportional decay, and MoveTowards then subtracts a fixed amount so
            // the offset actually reaches zero.
            knockBackOffset = Vector3.Lerp(knockBackOffset, Vector3.zero, knockBackRestoreLerp * Time.deltaTime);
            knockBackOffset = Vector3.MoveTowards(knockBackOffset, Vector3.zero, knockBackRestoreMove * Time.deltaTime);
        }

        // X and y are replaced rather than offset, so the transform rests at local (0, 0) and
        // keeps its own z.
        Vector3 newPosition = (Vector3)shaking + knockBackOffset;
        newPosition.z = pos.z;

        if (pos != newPosition)
        {
            transform.localPosition = newPosition;
        }
    }
}
}
