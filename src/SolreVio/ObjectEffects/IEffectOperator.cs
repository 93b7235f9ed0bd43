/*
 * Operators are set up with their controller and effect, then triggered, updated and reset.
 */
using System;


namespace SolreVio.ObjectEffects
{
public interface IEffectOperator
{
    void Setup(EffectController controller, ObjectEffectBase objectEffect);
    void Trigger(EffectReaction reaction, Action onDone);
    void UpdateOperator();
    void Reset();
}
}
