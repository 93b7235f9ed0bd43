/*
 * Runtime side of an ObjectPool asset: it owns a list of instances of the asset's prefab, where an
 * active GameObject means handed out and an inactive one means free. Pull reuses the first free
 * instance or instantiates a new one, activates it and notifies its IPoolAttachment components;
 * ReturnToPool deactivates it and notifies them again. activeAmount follows these calls and
 * ObjectDestroyed, and Update counts down a delay after which idle instances beyond maxPoolSize
 * are destroyed. SetAsset moves every pool behaviour under one shared container that survives
 * scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolreVio.ObjectPooling
{
    public class ObjectPoolBehaviour : BehaviourInstance<ObjectPoolBehaviour, ObjectPool>
    {
        public int activeAmount { get; private set; }
        /// <summary>
        /// count and the indexer cover the whole list, free and handed-out instances alike.
        /// </summary>
        public int count { get { return pool.Count; } }
        public PoolableBehaviour this[int index] { get { return pool[index]; } }

        protected static GameObject poolContainer;
        List<PoolableBehaviour> _pool;
        List<PoolableBehaviour> pool
        {
            get
            {
                if (_pool == null)
                {
                    _pool = new List<PoolableBehaviour>();
                }
                return _pool;
            }
        }

        public override void SetAsset(ObjectPool asset)
        {
            base.SetAsset(asset);
            if (poolContainer == null)
            {
                poolContainer = new GameObject("ObjectPools");
                DontDestroyOnLoad(poolContainer);
            }
            transform.SetParent(poolContainer.transform);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Destroys every instance, handed out or free.
            for (int i = 0; i < pool.Count; i++)
            {
                Destroy(pool[i].gameObject);
            }
        }

        /// <summary>
        /// overFlowTimer holds the seconds left until the next trim; overFlowCount is the pool size
        /// a trim keeps, raised to the highest activeAmount seen by each pull.
        /// </summary>
        float overFlowTimer;
        int overFlowCount;
        void Update()
        {
            OverFlowUpdate();
        }

        /// <summary>
        /// Pulls a new object out of the pool.
        /// </summary>
        public T Pull<T>(PoolableBehaviour original) where T : PoolableBehaviour
        {
            // Instances come from asset.poolPrefab, not from original, which only supplies name
            // and scale, so the cast throws if that prefab is not a T.
            return (T)PullObject(original);
        }

        /// <summary>
        /// Pulls a new object out of the pool.
        /// </summary>
        PoolableBehaviour PullObject(PoolableBehaviour original)
        {
            if (original == null)
            {
                Debug.LogWarning("Warning! Cannot create pool object without original. Use PoolBehaviour.Create(); instead!");
                return null;
            }

            // A free instance is reused before a new one is instantiated.
            PoolableBehaviour newObj = GetInactive();
            if (newObj == null)
            {
                newObj = CreateNewObject(original);
            }
            if (newObj != null)
            {
                activeAmount++;
                overFlowCount = Mathf.Max(overFlowCount, activeAmount);
                newObj.gameObject.SetActive(true);
                newObj.name = original.gameObject.name;
                newObj.transform.localScale = original.transform.localScale;
                newObj.transform.SetParent(transform);
                // Attachments are gathered after activation, so components on active children are
                // found.
                IPoolAttachment[] poolAttachments = newObj.gameObject.GetComponentsInChildren<IPoolAttachment>();
                for (int i = 0; i < poolAttachments.Length; i++)
                {
                    poolAttachments[i].ObjectCreated(newObj);
                }
            }
            return newObj;
        }

        /// <summary>
        /// Looks for a non-active object in the pool.
        /// </summary>
        PoolableBehaviour GetInactive()
        {
            // Destroyed entries compare equal to null under Unity and are dropped while scanning;
            // i-- keeps the next entry from being skipped.
            for (int i = 0; i < pool.Count; i++)
            {
                if (pool[i] != null)
                {
                    if (pool[i].gameObject.activeSelf == false)
                    {
                        return pool[i];
                    }
                }
                else
                {
                    pool.RemoveAt(i);
                    i--;
                }
            }
            return null;
        }

        /// <summary>
        /// Create a new object to the pool.
        /// </summary>
        PoolableBehaviour CreateNewObject(PoolableBehaviour original)
        {
            if (asset.poolPrefab == null)
            {
                Debug.LogWarning("Warning: " + gameObject.name + " has no pool prefab set! Cannot create objects!");
                return null;
            }

            // Growth past maxPoolSize is only allowed with noLimit or allowOverFlow, and each growth
            // past it restarts the trim delay.
            if (asset.noLimit || asset.maxPoolSize <= 0 || pool.Count < asset.maxPoolSize || asset.allowOverFlow)
            {
                // Spawned at the origin; Create places it afterwards.
                PoolableBehaviour newObj = Instantiate(asset.poolPrefab, Vector3.zero, Quaternion.identity);
                newObj.name = asset.poolPrefab.name;
                pool.Add(newObj);
                // With maxPoolSize 100, the 101st instance starts the trim delay and sets
                // overFlowCount to 101.
                if (pool.Count > asset.maxPoolSize)
                {
                    overFlowTimer = asset.overFlowTime;
                    overFlowCount = pool.Count;
                }
                return newObj;
            }

            return null;
        }

        public void ReturnToPool(PoolableBehaviour poolObj)
        {
            // Null objects, objects of another pool and objects already free are ignored, so a
            // second return does not decrement activeAmount again.
            if (poolObj != null)
            {
                if (pool.Contains(poolObj))
                {
                    if (poolObj.gameObject.activeSelf)
                    {
                        if (gameObject != null)
                        {
                            poolObj.gameObject.SetActive(false);
                            poolObj.transform.SetParent(transform);
                            IPoolAttachment[] poolAttachments = poolObj.gameObject.GetComponentsInChildren<IPoolAttachment>();
                            for (int i = 0; i < poolAttachments.Length; i++)
                            {
                                poolAttachments[i].ObjectReturned(poolObj);
                            }
                            activeAmount--;
                        }
                    }
                }
            }
        }

        public void ObjectDestroyed(PoolableBehaviour poolObj)
        {
            if (pool.Contains(poolObj))
            {
                pool.Remove(poolObj);
                // Only an object that was handed out counts as active.
                if (poolObj.gameObject.activeSelf)
                {
                    activeAmount--;
                }
            }
        }

        void OverFlowUpdate()
        {
            // Trimming only runs when overflow is allowed and the pool is not unlimited.
            if (!asset.allowOverFlow || asset.noLimit)
            {
                return;
            }

            if (overFlowTimer > 0f)
            {
                overFlowTimer -= Time.deltaTime;
                if (overFlowTimer <= 0f)
                {
                    OverFlowTick();
                }
            }
        }

        void OverFlowTick()
        {
            // Only free instances are destroyed, so fewer than destroyCount may go if most are
            // handed out.
            int destroyCount = pool.Count - overFlowCount;

            if (destroyCount > 0)
            {
                for (int i = 0; i < pool.Count; i++)
                {
                    if (!pool[i].gameObject.activeSelf)
                    {
                        Destroy(pool[i].gameObject);
                        pool.RemoveAt(i);
                        destroyCount--;
                        i--;

                        if (destroyCount == 0)
                        {
                            break;
                        }
                    }
                }
            }

            // Example with maxPoolSize 100: a burst grows the pool to 130 with all 130 handed out,
            // then 110 come back. The first tick destroys nothing, because overFlowCount is 130,
            // then lowers it to 100 and restarts the timer; the next tick destroys 30 free
            // instances.
            overFlowCount = Mathf.Max(asset.maxPoolSize, activeAmount);
            if (pool.Count > asset.maxPoolSize)
            {
                overFlowTimer = asset.overFlowTime;
            }
        }
    }
}
