using UnityEngine;

namespace SolreVio
{
    /// <summary>
    /// A settings asset with one runtime behaviour B in the world. Reading instance makes that
    /// behaviour on a new GameObject when there is none, unless CreationAllowed says no.
    /// </summary>
    public abstract class AssetInstance<A, B> : ScriptableObject
        where A : AssetInstance<A, B>
        where B : BehaviourInstance<B, A>
    {
        // Runtime only: the behaviour sets and clears it, and it is never copied with the asset.
        [System.NonSerialized]
        private B _instance;

        public B instance
        {
            get
            {
                if (_instance == null && CreationAllowed())
                {
                    // SetAsset makes the new behaviour record itself here.
                    new GameObject(name).AddComponent<B>().SetAsset((A)this);
                }

                return _instance;
            }
        }

        /// <summary>
        /// The recorded behaviour as it is, without making one.
        /// </summary>
        internal B assignedInstance
        {
            get { return _instance; }
            set { _instance = value; }
        }

        protected virtual bool CreationAllowed()
        {
            return true;
        }
    }
}
