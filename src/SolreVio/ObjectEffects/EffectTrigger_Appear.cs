/*
 * Triggers the appear effects whenever the object is enabled and clears isDissapearing.
 * StartDissapear triggers the disappear effects with onGone, then sets the flag and raises
 * onStartDissapear.
 */
using UnityEngine;
using System;

namespace SolreVio.ObjectEffects
{
public class EffectTrigger_Appear : EffectTrigger
{
    protected const string eventTypeAppear = "ET-Appear";
    protected const string eventTypeDissapear = "ET-Disappear";

    public event Action onStartDissapear = delegate { };

    public bool isDissapearing {get; private set;}


    private void OnEnable ()
    {
        isDissapearing = false;
        TriggerEffects(eventTypeAppear);
    }

    public void StartDissapear (Action onGone)
    {
        TriggerEffects(eventTypeDissapear, onGone);
        isDissapearing = true;
        onStartDissapear();
    }

}
}
