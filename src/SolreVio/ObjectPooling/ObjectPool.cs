/*
 * A ScriptableObject holding the settings of one object pool: the prefab to instantiate, the size
 * cap, and whether and how long objects beyond that cap may live. ObjectPoolBehaviour reads these
 * through its asset to decide when to create new instances and when to trim idle ones.
 */
using UnityEngine;

namespace SolreVio.ObjectPooling
{
    [CreateAssetMenu(menuName = "SolreVio/ObjectPool")]
    public class ObjectPool : AssetInstance<ObjectPool, ObjectPoolBehaviour>
    {
        [Tooltip("The prefab to instantiate for pool objects. Object must have PoolBehaviour script attached.")]
        [SerializeField] protected PoolableBehaviour _poolPrefab;
        public PoolableBehaviour poolPrefab { get { return _poolPrefab; } }

        [Tooltip("Whether this object pool can keep infinite amount of objects in memory.")]
        [SerializeField] protected bool _noLimit;
        public bool noLimit { get { return _noLimit; } }

        [Tooltip("The amount of objects this pool can keep in memory.")]
        [SerializeField] protected int _maxPoolSize = 100;
        /// <summary>
        /// A value of zero or less does not stop creation in ObjectPoolBehaviour.CreateNewObject.
        /// </summary>
        public int maxPoolSize { get { return _maxPoolSize; } }

        [Tooltip("Whether to allow overflow of object limit. If set, objects created over the limit will be deleted from memory after some idle time.")]
        [SerializeField] protected bool _allowOverFlow = true;
        public bool allowOverFlow { get { return _allowOverFlow; } }

        [Tooltip("Time in seconds before idle overflow objects are destroyed from memory.")]
        [SerializeField] protected float _overFlowTime = 5f;
        /// <summary>
        /// Counted from the latest growth past maxPoolSize, and restarted by each trim while the
        /// pool is still over that size.
        /// </summary>
        public float overFlowTime { get { return _overFlowTime; } }
    }
}
