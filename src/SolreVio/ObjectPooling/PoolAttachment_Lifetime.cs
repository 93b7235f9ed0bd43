/*
 * Returns its pooled object to the pool once the lifeTime timer fires, arming the timer when the
 * object is handed out.
 */
using UnityEngine;

namespace SolreVio.ObjectPooling
{
    public class PoolAttachment_Lifetime : MonoBehaviour, IPoolAttachment
    {
        public TimerValue lifeTime;

        public void ObjectCreated(PoolableBehaviour poolObj)
        {
            // The callback captures the pulled object and returns it when the timer fires.
            lifeTime.Run(() =>
            {
                poolObj.ReturnToPool();
            }, false);
        }

        public void ObjectReturned(PoolableBehaviour poolObj)
        {
            // Stopped on return so an earlier timer cannot return the object after it is reused.
            lifeTime.Stop();
        }

        void Update()
        {
            // The timer only advances through this per-frame call.
            lifeTime.Update(Time.deltaTime);
        }
    }
}
