/*
 * While emit is set, spawns pooled DemoObj copies at its own position, emission times per second,
 * through the Create extension.
 */
using UnityEngine;
using SolreVio.ObjectPooling;

namespace SolreVio.ObjectPooling
{
    public class DemoSpawner : MonoBehaviour
    {
        public DemoObj spawnObject;
        public float emission = 1f;
        public bool emit;
        float spawnTimer;

        void Update()
        {
            if (emit)
            {
                // The timer carries fractions across frames, so a long frame spawns several
                // objects: from 0, emission 3 and a 0.5 s frame give -1.5, then two spawns leave
                // 0.5.
                spawnTimer -= emission * Time.deltaTime;
                while (spawnTimer <= 0f)
                {
                    spawnTimer += 1f;
                    SpawnNewObject();
                }
            }
        }

        void SpawnNewObject()
        {
            if (spawnObject != null)
            {
                DemoObj obj = spawnObject.Create(transform.position);
                // Create returns null when the pool refuses or lacks a prefab.
                if (obj != null)
                {
                    obj.transform.position = transform.position;
                }
            }
        }
    }
}
