using UnityEngine;

namespace SolreVio
{
    /// <summary>
    /// The runtime behaviour of an AssetInstance asset. One placed in a scene with its asset set
    /// becomes that asset's instance when it wakes; one made by the asset is given it by SetAsset.
    /// </summary>
    public abstract class BehaviourInstance<B, A> : MonoBehaviour
        where B : BehaviourInstance<B, A>
        where A : AssetInstance<A, B>
    {
        [Tooltip("The asset this behaviour is the runtime instance of.")]
        public A asset;

        public virtual void SetAsset(A asset)
        {
            this.asset = asset;

            if (asset != null)
            {
                asset.assignedInstance = (B)this;
            }
        }

        protected virtual void Awake()
        {
            if (asset != null)
            {
                SetAsset(asset);
            }
        }

        /// <summary>
        /// Clears the asset's instance only when it is this one, so a newer instance is kept.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (asset != null && ReferenceEquals(asset.assignedInstance, this))
            {
                asset.assignedInstance = null;
            }
        }
    }
}
