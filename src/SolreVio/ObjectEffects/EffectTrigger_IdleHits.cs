/*
 * Fires the idle-hit effects repeatedly: each hit re-arms the timer with hitInterval.value read
 * again. While paused is set, the timer's per-frame update is skipped.
 */
using UnityEngine;


namespace SolreVio.ObjectEffects
{
public class EffectTrigger_IdleHits : EffectTrigger
{
    protected const string eventTypeIdleHit = "ET-IdleHit";

    public RandomFloat hitInterval;

    private TimerValue timer;
    public bool paused;

    private void Awake ()
    {
        timer = new TimerValue();

        timer.Run(hitInterval.value, PlayHit);
    }

    private void Update ()
    {
        if (paused) { return; }
        timer.Update();
    }

    public void PlayHit ()
    {
        TriggerEffects(eventTypeIdleHit);
        timer.Run(hitInterval.value, PlayHit);
    }
}
}
