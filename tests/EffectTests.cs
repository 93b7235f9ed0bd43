using System.Collections.Generic;
using System.Linq;
using SolreVio.GameEffects;
using SolreVio.ObjectEffects;
using SolreVio.ObjectPooling;
using SolreVio.ScreenControl;
using SolreVio.SoundControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace SolreVio.Tests
{
    /// <summary>Object effects and their triggers (job 18), collision hits (job 16) and breakable glass (job 17).</summary>
    public class EffectTests : WorldTest
    {
        /// <summary>A pooled prefab with its pool asset.</summary>
        static PoolableBehaviour Pooled(string name)
        {
            PoolableBehaviour prefab = Engine.Prefab(name).AddComponent<PoolableBehaviour>();
            prefab.pool = Asset<ObjectPool>(name + "Pool");
            Engine.Set(prefab.pool, "_poolPrefab", prefab);
            return prefab;
        }

        static int Spawned(PoolableBehaviour prefab) { return prefab.pool.instance.activeAmount; }

        /// <summary>A spawn effect with one reaction per event type name (null: unset).</summary>
        static ObjectEffect_Spawn Spawn(PoolableBehaviour prefab, params string[] types)
        {
            ObjectEffect_Spawn effect = Asset<ObjectEffect_Spawn>("FX-Spawn");
            effect.reactions = types.Select(t => new ObjectEffect_SpawnReaction { eventType = t == null ? null : EffectEventType.Find(t), spawnObject = prefab }).ToList();
            return effect;
        }

        static ObjectStyle Style(params ObjectEffectBase[] effects)
        {
            ObjectStyle style = Asset<ObjectStyle>("Style");
            style.effects = effects.ToList();
            return style;
        }

        static EffectController Controller(GameObject go, params ObjectEffectBase[] effects)
        {
            EffectController controller = go.AddComponent<EffectController>();
            controller.effects = effects.ToList();
            return controller;
        }

        static Sound Knock()
        {
            Sound sound = Asset<Sound>("Knock");
            Engine.Set(sound, "_clips", new List<AudioClip> { Clip("Knock", 0.5f) });
            return sound;
        }

        static GameObject Shaker()
        {
            GameObject camera = new GameObject("Camera");
            camera.AddComponent<ScreenShake>();
            return camera;
        }

        [Fact]
        public void AppearAndDisappearReachFlashShakeSoundAndPooledSpawn()
        {
            GameObject camera = Shaker();
            GameObject flashObject = new GameObject("Flash");
            Image image = flashObject.AddComponent<Image>();
            flashObject.AddComponent<ScreenFlash>();
            EffectEventType appear = EffectEventType.Find("ET-Appear");
            PoolableBehaviour spark = Pooled("Spark");

            ObjectEffect_ScreenFlash flash = Asset<ObjectEffect_ScreenFlash>("FX-Flash");
            flash.reactions = new List<ObjectEffect_ScreenFlashReaction> { new ObjectEffect_ScreenFlashReaction { eventType = appear, color = Color.red, flashTime = 0.5f } };
            ObjectEffect_ScreenShake shake = Asset<ObjectEffect_ScreenShake>("FX-Shake");
            shake.reactions = new List<ObjectEffect_ScreenShakeReaction> { new ObjectEffect_ScreenShakeReaction { eventType = appear, shakeStrength = new RandomFloat { min = 1, max = 1 } } };
            ObjectEffect_Sound sound = Asset<ObjectEffect_Sound>("FX-Sound");
            sound.reactions = new List<ObjectEffect_SoundReaction> { new ObjectEffect_SoundReaction { eventType = EffectEventType.Find("ET-Disappear"), playSound = Knock(), volumeModifier = 0.5f } };
            ObjectEffect_Spawn spawn = Spawn(spark, "ET-Appear");
            spawn.reactions[0].offset = Vector3.forward;

            GameObject crate = Off("Crate");
            crate.transform.SetPositionAndRotation(new Vector3(1, 0, 0), Quaternion.Euler(0, 90, 0));
            Controller(crate, Style(flash, shake, sound, spawn));
            EffectTrigger_Appear trigger = crate.AddComponent<EffectTrigger_Appear>();
            crate.SetActive(true);

            Assert.Equal(Color.red, image.color);
            Transform sparkCopy = spark.pool.instance[0].transform;
            Assert.Equal(1, Spawned(spark));
            Assert.True(Vector3.Distance(new Vector3(2, 0, 0), sparkCopy.position) < 1e-4f);
            Assert.True(sparkCopy.rotation == crate.transform.rotation);
            Frames(1);
            Assert.NotEqual(Vector3.zero, camera.transform.localPosition);
            Frames(14);
            Assert.Equal(0.5f, image.color.a, 2);
            Assert.Null(Object.FindObjectOfType<AudioSource>());

            bool gone = false;
            trigger.StartDissapear(() => gone = true);
            Assert.True(gone && trigger.isDissapearing);
            AudioSource source = Object.FindObjectOfType<AudioSource>();
            Assert.True(source.isPlaying);
            Assert.Equal(0.5f, source.volume);
            Assert.True(Vector3.Distance(crate.transform.position, source.transform.position) < 1e-4f);
            Assert.Equal(1, Spawned(spark));
        }

        [Fact]
        public void OnlyMatchingReactionsRunAndOnDoneFollowsWhatReacted()
        {
            PoolableBehaviour spark = Pooled("Spark");
            ObjectStyle style = Style(Spawn(spark, "ET-Hit", "ET-Hit", "ET-Other", null), Style(Spawn(spark, "ET-Hit")));
            EffectController controller = Controller(new GameObject("Crate"), style, Spawn(spark, "ET-Other"));
            int done = 0;

            controller.TriggerEffects("ET-Hit", () => done++);
            Assert.Equal(3, Spawned(spark));
            Assert.Equal(3, done);

            controller.TriggerEffects("ET-Nothing", () => done++);
            Assert.Equal(3, Spawned(spark));
            Assert.Equal(4, done);

            controller.TriggerEffects("ET-Other");
            Assert.Equal(5, Spawned(spark));
        }

        [Fact]
        public void PooledControllerResetsItsEffectsOnlyWhenEnabledAgain()
        {
            ObjectEffect_Spawn spawn = Spawn(Pooled("Spark"), "ET-Hit");
            ObjectStyle style = Style(spawn);
            PoolableBehaviour crate = Pooled("Crate");
            Controller(crate.gameObject, style);
            PoolableBehaviour copy = crate.Create();
            Assert.Null(style.currentController);

            EffectController other = Controller(new GameObject("Other"), style);
            other.TriggerEffects("ET-Hit");
            copy.ReturnToPool();
            Assert.Same(copy, crate.Create());
            Assert.Same(copy.GetComponent<EffectController>(), style.currentController);
            Assert.Same(copy.GetComponent<EffectController>(), spawn.currentController);
        }

        [Fact]
        public void GameEventTriggersWhileActiveAndIdleHitsRepeatUntilPaused()
        {
            PoolableBehaviour spark = Pooled("Spark");
            GameEvent alarm = Asset<GameEvent>("Alarm");
            GameObject sign = Off("Sign");
            Controller(sign, Spawn(spark, "ET-Alarm", "ET-IdleHit"));
            EffectTrigger_GameEvent onEvent = sign.AddComponent<EffectTrigger_GameEvent>();
            onEvent.gameEvent = alarm;
            onEvent.triggerEventType = EffectEventType.Find("ET-Alarm");
            EffectTrigger_IdleHits idle = sign.AddComponent<EffectTrigger_IdleHits>();
            idle.hitInterval.min = idle.hitInterval.max = 0.5f;
            sign.SetActive(true);

            alarm.Trigger();
            Assert.Equal(1, Spawned(spark));
            Frames(40);
            Assert.Equal(2, Spawned(spark));
            Frames(35);
            Assert.Equal(3, Spawned(spark));
            idle.paused = true;
            Frames(60);
            Assert.Equal(3, Spawned(spark));

            sign.SetActive(false);
            alarm.Trigger();
            Assert.Equal(3, Spawned(spark));
        }

        [Fact]
        public void PointerEventsOnAButtonOfAnOpenScreenTriggerInputEffects()
        {
            PoolableBehaviour spark = Pooled("Spark");
            GameObject screen = new GameObject("Screen");
            screen.AddComponent<ScreenBase>();
            GameObject button = Child("Button", screen.transform);
            ScreenInteractable interactable = button.AddComponent<ScreenInteractable>();
            Controller(button, Spawn(spark, "ET-HoverOn", "ET-InputStart", "ET-InputRelease"));
            button.AddComponent<EffectTrigger_ScreenInteractable>();
            screen.GetComponent<ScreenBase>().Open();

            PointerEventData pointer = new PointerEventData(null);
            interactable.OnPointerEnter(pointer);
            Assert.Equal(1, Spawned(spark));
            interactable.OnPointerDown(pointer);
            Assert.Equal(2, Spawned(spark));
            interactable.OnPointerUp(pointer);
            Assert.Equal(3, Spawned(spark));
        }

        static CollisionHitController Hitter(GameObject go, PoolableBehaviour effect, Sound sound)
        {
            CollisionHitController hits = go.AddComponent<CollisionHitController>();
            hits.hitEffects = effect;
            hits.hitSound = sound;
            hits.impactThreshold = 2;
            hits.velocityPerScale = 3;
            hits.velocityPerVolume = 12;
            hits.velocityPerPitch = 4;
            hits.velocityPerScreenShake = 2;
            return hits;
        }

        static void Hit(GameObject go, float speed, params ContactPoint[] contacts)
        {
            go.SendMessage("OnCollisionEnter", new Collision(null, null, new Vector3(0, -speed, 0), contacts));
        }

        [Fact]
        public void HardCollisionSpawnsHitsAtContactsPlaysSoundAndShakesBySpeed()
        {
            GameObject camera = Shaker();
            PoolableBehaviour effect = Pooled("Hit");
            GameObject crate = new GameObject("Crate");
            Hitter(crate, effect, Knock());
            ContactPoint top = new ContactPoint(new Vector3(0, 1, 0), Vector3.up);

            Hit(crate, 1, top);
            Frames(1);
            Assert.Equal(0, Spawned(effect));
            Assert.Null(Object.FindObjectOfType<AudioSource>());
            Assert.Equal(Vector3.zero, camera.transform.localPosition);

            Hit(crate, 6, top, new ContactPoint(new Vector3(1, 0, 0), Vector3.right));
            Assert.Equal(2, Spawned(effect));
            Transform first = effect.pool.instance[0].transform, second = effect.pool.instance[1].transform;
            Assert.Equal(new Vector3(0, 1, 0), first.position);
            Assert.Equal(new Vector3(1, 0, 0), second.position);
            Assert.Equal(Vector3.one * 2, first.localScale);
            Assert.True(second.rotation == Quaternion.LookRotation(Vector3.left));
            AudioSource sound = Object.FindObjectOfType<AudioSource>();
            Assert.Equal(0.5f, sound.volume, 5);
            Assert.Equal(1.5f, sound.pitch, 5);
            Frames(1);
            Assert.NotEqual(Vector3.zero, camera.transform.localPosition);

            GameObject snapped = new GameObject("Snapped");
            snapped.AddComponent<Rigidbody>();
            SnappableObject snap = snapped.AddComponent<SnappableObject>();
            snap.breakSnapThreshold = 8;
            Hitter(snapped, effect, null);
            snap.SnapSmoothTo(Vector3.zero);
            Hit(snapped, 6, top);
            Assert.Equal(2, Spawned(effect));
            Hit(snapped, 10, top);
            Assert.Equal(3, Spawned(effect));
        }

        static DestructableImpact Window(string name, Sound sound)
        {
            GameObject window = Off(name);
            DestructableImpact glass = window.AddComponent<DestructableImpact>();
            glass.glassTrigger = window.AddComponent<BoxCollider>();
            glass.glassTrigger.isTrigger = true;
            glass.hitCollider = Child("Solid", window.transform).AddComponent<BoxCollider>();
            glass.hitCollider.enabled = false;
            glass.hitTime.time = 0.1f;
            glass.destructionEffect = window.AddComponent<ParticleSystem>();
            glass.destructionSound = sound;
            glass.disableObject = Child("Pane", window.transform);
            glass.slomoScale = 0.2f;
            glass.toSlomoSpeed = 4;
            glass.slomoTime.time = 0.5f;
            glass.restoreTimeSpeed = 2;
            glass.powerThreshold = 5;
            window.SetActive(true);
            return glass;
        }

        static Collider Ball(float speed, float mass)
        {
            GameObject ball = new GameObject("Ball");
            Rigidbody body = ball.AddComponent<Rigidbody>();
            body.velocity = new Vector3(speed, 0, 0);
            body.mass = mass;
            return ball.AddComponent<SphereCollider>();
        }

        [Fact]
        public void HardHitBreaksGlassWithOneSlowMotionAndWeakHitBlocksBriefly()
        {
            DestructableImpact glass = Window("WindowA", Knock()), other = Window("WindowB", Knock());

            glass.gameObject.SendMessage("OnTriggerEnter", Ball(2, 2));
            Assert.True(glass.hitCollider.enabled && glass.disableObject.activeSelf);
            Frames(3);
            Assert.True(glass.hitCollider.enabled);
            Frames(6);
            Assert.False(glass.hitCollider.enabled);

            glass.gameObject.SendMessage("OnTriggerEnter", Ball(3, 2));
            Assert.False(glass.disableObject.activeSelf || glass.glassTrigger.enabled || glass.hitCollider.enabled);
            Assert.True(glass.destructionEffect.isPlaying);
            Assert.True(Object.FindObjectOfType<AudioSource>().isPlaying);
            Frames(100);
            Assert.Equal(0.2f, Time.timeScale);
            Frames(100);
            Assert.Equal(1f, Time.timeScale);

            other.gameObject.SendMessage("OnTriggerEnter", Ball(10, 1));
            Assert.False(other.disableObject.activeSelf);
            Frames(30);
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
