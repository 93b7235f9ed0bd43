/*
 * A spawn effect. Each matching reaction creates its pooled object next to the controller's target
 * Transform, placed by the reaction's offsets in the target's local frame and optionally sized to
 * the target, then invokes the completion callback.
 */
using UnityEngine;

using SolreVio.ObjectPooling;

namespace SolreVio.ObjectEffects
{
    [System.Serializable]
    public class ObjectEffect_SpawnReaction : EffectReaction
    {
        [Tooltip("Pooled object to spawn when this event type is fired.")]
        public PoolableBehaviour spawnObject;
        [Tooltip("Offset to spawn object at")]
        public Vector3 offset;
        [Tooltip("Rotational offset to spawn object at")]
        public Vector3 eulerOffset;
    }

    [CreateAssetMenu(menuName = "SolreVio/ObjectEffects/Spawn", fileName = "FX-Spawn-New", order = 3)]
    public class ObjectEffect_Spawn : ObjectEffect<ObjectEffect_SpawnReaction>
    {
        /// <summary>
        /// When this is set, the offset is scaled by the target's world scale and the spawned
        /// object takes that scale. Otherwise the object spawns at scale one.
        /// </summary>
        public bool matchScale;
        protected override void TriggerReaction(ObjectEffect_SpawnReaction reaction)
        {
            Transform targetTransform = currentController.GetTargetComponent<Transform>();

            Vector3 offset = reaction.offset;
            if (matchScale)
            {
                offset = offset.Multiply(targetTransform.lossyScale);
            }

            // The offset is turned by the target's rotation and then added to its position. For
            // example, offset (0,0,1) on a target at (5,0,0) turned 90° about Y gives (6,0,0).
            Vector3 position = targetTransform.position + targetTransform.rotation * offset;
            // The euler offset is applied after the target's rotation, so it works in the target's
            // local frame.
            Quaternion rotation = targetTransform.rotation * Quaternion.Euler(reaction.eulerOffset);
            Vector3 scale = matchScale ? targetTransform.lossyScale : Vector3.one;

            reaction.spawnObject.Create(position, rotation, scale);

            currentOnDone?.Invoke();
        }
    }
}
