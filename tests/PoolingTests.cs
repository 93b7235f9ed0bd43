/*
 * Checks ObjectPool through DemoObj instances: copies made under a shared pools parent, reuse of
 * returned objects with the prefab's layers and colour restored, lifetime returns, trimming an
 * overflow back to the maximum, unlimited and capped pools, and a spawner that emits at a rate.
 * DemoPrefab builds a pool asset and writes its private settings by field name through Engine.Set
 * before any Create call, and each test then drives the pool with Create, ReturnToPool and counted
 * frames.
 */
using System.Collections.Generic;
using SolreVio.ObjectPooling;
using UnityEngine;
using Xunit;

namespace SolreVio.Tests
{
    public class PoolingTests : WorldTest
    {
        /// <summary>An ObjectPool asset with a pooled DemoObj prefab (a child on layer 6, the root on layer 5) set on it.</summary>
        static DemoObj DemoPrefab(int max = 100, bool noLimit = false, bool overFlow = true, float overFlowTime = 5f)
        {
            ObjectPool pool = Asset<ObjectPool>("Pool");
            GameObject prefab = Engine.Prefab("Demo");
            prefab.layer = 5;
            Child("Part", prefab.transform).layer = 6;
            DemoObj demo = prefab.AddComponent<DemoObj>();
            demo.spriteRender = prefab.AddComponent<SpriteRenderer>();
            demo.spriteRender.color = Color.yellow;
            demo.pool = pool;
            Engine.Set(pool, "_poolPrefab", demo);
            Engine.Set(pool, "_maxPoolSize", max);
            Engine.Set(pool, "_noLimit", noLimit);
            Engine.Set(pool, "_allowOverFlow", overFlow);
            Engine.Set(pool, "_overFlowTime", overFlowTime);
            return demo;
        }

        static List<DemoObj> CreateMany(DemoObj prefab, int n)
        {
            List<DemoObj> made = new List<DemoObj>();
            for (int i = 0; i < n; i++) { made.Add(prefab.Create()); }
            return made;
        }

        [Fact]
        public void CreatePullsACopyAndReturnedOnesAreReusedWithTheOriginalsLooks()
        {
            DemoObj prefab = DemoPrefab();
            // With min equal to max, the velocity is fixed at (1,2), so after 60 frames (1 s) the
            // object has moved from (3,0,0) to (4,2,0).
            prefab.velocityMin = prefab.velocityMax = new Vector2(1f, 2f);

            DemoObj obj = prefab.Create(new Vector3(3f, 0f, 0f));
            ObjectPoolBehaviour pool = prefab.pool.instance;
            Assert.Equal("ObjectPools", pool.transform.parent.name);
            Assert.Same(pool.transform, obj.transform.parent);
            Frames(60);
            Assert.Equal(0f, (new Vector3(4f, 2f, 0f) - obj.transform.position).magnitude, 3);

            // Layers and colour are changed before the return, so the next pull shows whether
            // reuse restores the prefab's values (layers 5 and 6, yellow).
            obj.gameObject.layer = 0;
            obj.transform.GetChild(0).gameObject.layer = 0;
            obj.spriteRender.color = Color.white;
            obj.ReturnToPool();
            Assert.False(obj.gameObject.activeSelf);
            Assert.Equal(0, pool.activeAmount);

            // The returned object is handed out again rather than a new one, so the pool count
            // stays 1.
            DemoObj again = prefab.Create();
            Assert.Same(obj, again);
            Assert.True(again.gameObject.activeSelf);
            Assert.Equal(1, pool.count);
            Assert.Equal(5, again.gameObject.layer);
            Assert.Equal(6, again.transform.GetChild(0).gameObject.layer);
            Assert.Equal(Color.yellow, again.spriteRender.color);
        }

        [Fact]
        public void LifetimeAttachmentReturnsTheObjectAfterItsTimeOnEveryPull()
        {
            DemoObj prefab = DemoPrefab();
            PoolAttachment_Lifetime life = Child("Life", prefab.transform).AddComponent<PoolAttachment_Lifetime>();
            // With a life of 0.5 s the object is still active after 27 frames (0.45 s) and gone
            // after 33 (0.55 s). The second pull shows the timer starts again on reuse, with a
            // single pooled object.
            life.lifeTime.time = 0.5f;

            for (int pull = 0; pull < 2; pull++)
            {
                DemoObj obj = prefab.Create();
                Frames(27);
                Assert.True(obj.gameObject.activeSelf);
                Frames(6);
                Assert.False(obj.gameObject.activeSelf);
            }
            Assert.Equal(1, prefab.pool.instance.count);
        }

        [Fact]
        public void OverflowTrimKeepsThePeakAndRepeatsWhileAboveMax()
        {
            DemoObj prefab = DemoPrefab(max: 2, overFlowTime: 1f);
            ObjectPoolBehaviour pool = prefab.pool.instance;
            // Four are made above the maximum of 2, and three are returned, leaving made[0]
            // active.
            List<DemoObj> made = CreateMany(prefab, 4);
            for (int i = 1; i < 4; i++) { made[i].ReturnToPool(); }

            // After 70 frames, past the 1 s overflow time, all four are still kept.
            Frames(50);
            Assert.Equal(4, pool.count);
            Frames(20);
            Assert.Equal(4, pool.count);

            // After this new peak of two is returned, the count falls by one each second, from 4
            // to 3 to 2, then stays at the maximum. The active made[0] is never taken.
            List<DemoObj> peak = CreateMany(prefab, 2);
            peak.ForEach(o => o.ReturnToPool());
            Frames(60);
            Assert.Equal(3, pool.count);
            Frames(60);
            Assert.Equal(2, pool.count);
            Assert.True(made[0].gameObject.activeSelf);
            Frames(120);
            Assert.Equal(2, pool.count);
        }

        [Fact]
        public void NoLimitGrowsPastMaxAndNeverTrims()
        {
            // With noLimit, and either overflow setting, four distinct objects exceed the maximum
            // of 2. None is trimmed, even with a 0.1 s overflow time.
            foreach (bool overFlow in new[] { false, true })
            {
                DemoObj prefab = DemoPrefab(max: 2, noLimit: true, overFlow: overFlow, overFlowTime: 0.1f);
                List<DemoObj> made = CreateMany(prefab, 4);
                Assert.Equal(4, new HashSet<DemoObj>(made).Count);
                made.ForEach(o => o.ReturnToPool());
                Frames(30);
                Assert.Equal(4, prefab.pool.instance.count);
            }
            // With a maximum of 1 and no overflow, the second Create returns null.
            DemoObj capped = DemoPrefab(max: 1, overFlow: false);
            capped.Create();
            Assert.Null(capped.Create());
        }

        [Fact]
        public void DemoSpawnerEmitsPooledObjectsAtItsRate()
        {
            DemoObj prefab = DemoPrefab();
            GameObject go = new GameObject("Spawner");
            go.transform.position = new Vector3(5f, 1f, 0f);
            DemoSpawner spawner = go.AddComponent<DemoSpawner>();
            spawner.spawnObject = prefab;
            // At 2.7 per second for 60 frames, three objects are active, and the third sits at the
            // spawner's position.
            spawner.emission = 2.7f;
            spawner.emit = true;

            Frames(60);
            ObjectPoolBehaviour pool = prefab.pool.instance;
            Assert.Equal(3, pool.activeAmount);
            Assert.Equal(new Vector3(5f, 1f, 0f), pool[2].transform.position);

            // One is returned and the rate drops. After the longer step, active and pooled counts
            // are equal, so no returned object is left idle.
            pool[0].ReturnToPool();
            spawner.emission = 1f;
            Frames(1, 2.5f);
            Assert.Equal(new[] { 5, 5 }, new[] { pool.activeAmount, pool.count });
        }
    }
}
