/*
 * Base for pooled components: it caches the runtime pool of its ObjectPool asset on Awake, returns
 * itself through it, and reports its destruction so the pool drops it from its list.
 */
using UnityEngine;

namespace SolreVio.ObjectPooling
{
    public class PoolableBehaviour : MonoBehaviour
    {
        public ObjectPool pool;
        protected ObjectPoolBehaviour poolBehaviour;

        public virtual void Copy(PoolableBehaviour original)
        {
            gameObject.layer = original.gameObject.layer;
            // Layers are copied child by child by index, up to the smaller child count of the two
            // objects.
            for (int i = 0; i < transform.childCount && i < original.transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.layer = original.transform.GetChild(i).gameObject.layer;
            }
        }

        /// <summary>
        /// Called by Create after position, scale and Copy are applied.
        /// </summary>
        public virtual void OnCreated() { }

        protected virtual void Awake()
        {
            // The pool field must already be set on the prefab, since Awake runs on instantiation.
            poolBehaviour = pool.instance;
        }

        protected virtual void OnDestroy()
        {
            poolBehaviour.ObjectDestroyed(this);
        }

        public void ReturnToPool()
        {
            poolBehaviour.ReturnToPool(this);
        }
    }

    /// <summary>
    /// Implemented by components in a pooled object's hierarchy to react when the object is handed
    /// out and when it is returned.
    /// </summary>
    public interface IPoolAttachment
    {
        void ObjectCreated(PoolableBehaviour poolObj);
        void ObjectReturned(PoolableBehaviour poolObj);
    }
}
