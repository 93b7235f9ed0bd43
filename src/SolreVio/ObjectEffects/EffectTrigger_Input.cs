/*
 * Declares the event-type names for input start, release and end, hover on and off, and selection
 * changes. No member here triggers them.
 */
using UnityEngine;


namespace SolreVio.ObjectEffects
{
public class EffectTrigger_Input : EffectTrigger
{
    protected const string eventTypeInputStart = "ET-InputStart";
    protected const string eventTypeInputRelease = "ET-InputRelease";
    protected const string eventTypeInputEnd = "ET-InputEnd";
    protected const string eventTypeHoverOn = "ET-HoverOn";
    protected const string eventTypeHoverOff = "ET-HoverOff";
    protected const string eventTypeSelected = "ET-Selected";
    protected const string eventTypeDeselected = "ET-Deselected";

}
}
