/*
 * Builds small scenes and drives them through the effect system, checking the results: the helpers
 * below make pooled prefabs, spawn effects, styles and controllers, and each test fires events,
 * collisions or trigger entries and then steps frames with Frames. Spawn counts are read from the
 * pool's active amount, so every test makes its own prefabs and pools and compares exact counts.
 * Collision and glass tests feed OnCollisionEnter and OnTriggerEnter by SendMessage, with
 * hand-built Collision data and moving balls.
 */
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
    /// <summary>Jobs 16-18: collision hits, breakable glass, object effects and their triggers.</summary>
    public class EffectTests : WorldTest
    {
        /// <summary>
        /// Makes a prefab that owns its own pool: the pool asset is named after the prefab plus
        /// "Pool", and its private "_poolPrefab" field is pointed back at the prefab, so copies
        /// created from either side share one pool.
        /// </summary>
        static PoolableBehaviour Pooled(string name)
        {
            var prefab = Engine.Prefab(name).AddComponent<PoolableBehaviour>();
            prefab.pool = Asset<ObjectPool>(name + "Pool");
            Engine.Set(prefab.pool, "_poolPrefab", prefab);
            return prefab;
        }

        /// <summary>
        /// Counts the copies the pool has handed out and not taken back, which is how tests see how
        /// many spawns an effect made.
        /// </summary>
        static int Spawned(PoolableBehaviour prefab) { return prefab.pool.instance.activeAmount; }

        // One reaction per event type name (null: unset).
        static ObjectEffect_Spawn Spawn(PoolableBehaviour prefab, params string[] types)
        {
            var effect = Asset<ObjectEffect_Spawn>("FX-Spawn");
            // A null name gives a reaction whose eventType is null; the matching test expects such
            // a reaction not to fire on a named event.
            effect.reactions = types.Select(t => new ObjectEffect_SpawnReaction { eventType = t == null ? null : EffectEventType.Find(t), spawnObject = prefab }).ToList();
            return effect;
        }

        static ObjectStyle Style(params ObjectEffectBase[] effects)
        {
            var style = Asset<ObjectStyle>("Style");
            style.effects = effects.ToList();
            return style;
        }

        static EffectController Controller(GameObject go, params ObjectEffectBase[] effects)
        {
            var controller = go.AddComponent<EffectController>();
            controller.effects = effects.ToList();
            return controller;
        }

        /// <summary>
        /// Wraps one reaction in a list, because each effect's reactions field takes a list.
        /// </summary>
        static List<R> One<R>(R reaction) { return new List<R> { reaction }; }

        static Sound Knock()
        {
            var sound = Asset<Sound>("Knock");
            // The clip is given a length of 0.5, so an AudioSource playing it reports isPlaying
            // for that long at pitch 1.
            Engine.Set(sound, "_clips", new List<AudioClip> { Clip("Knock", 0.5f) });
            return sound;
        }

        [Fact]
        public void AppearAndDisappearReachFlashShakeSoundAndPooledSpawn()
        {
            var camera = new GameObject("Camera").AddComponent<ScreenShake>();
            var image = new GameObject("Flash").AddComponent<Image>();
            image.gameObject.AddComponent<ScreenFlash>();
            var appear = EffectEventType.Find("ET-Appear");
            var spark = Pooled("Spark");

            var flash = Asset<ObjectEffect_ScreenFlash>("FX-Flash");
            flash.reactions = One(new ObjectEffect_ScreenFlashReaction { eventType = appear, color = Color.yellow, flashTime = 0.5f });
            var shake = Asset<ObjectEffect_ScreenShake>("FX-Shake");
            shake.reactions = One(new ObjectEffect_ScreenShakeReaction { eventType = appear, shakeStrength = new RandomFloat { min = 1, max = 1 } });
            var sound = Asset<ObjectEffect_Sound>("FX-Sound");
            sound.reactions = One(new ObjectEffect_SoundReaction { eventType = EffectEventType.Find("ET-Disappear"), playSound = Knock(), volumeModifier = 0.5f });
            // The offset is applied in the crate's frame: the crate is at (1,0,0) and turned 90°
            // about Y, so forward (0,0,1) becomes (1,0,0) and the spark is expected at (2,0,0).
            var spawn = Spawn(spark, "ET-Appear");
            spawn.reactions[0].offset = Vector3.forward;

            // The crate starts inactive so that EffectTrigger_Appear is added before activation;
            // SetActive(true) then fires the appear event.
            var crate = Off("Crate");
            crate.transform.SetPositionAndRotation(new Vector3(1, 0, 0), Quaternion.Euler(0, 90, 0));
            Controller(crate, Style(flash, shake, sound, spawn));
            var trigger = crate.AddComponent<EffectTrigger_Appear>();
            crate.SetActive(true);

            Assert.Equal(Color.yellow, image.color);
            var sparkCopy = spark.pool.instance[0].transform;
            Assert.True((new Vector3(2, 0, 0) - sparkCopy.position).magnitude < 1e-4f);
            Assert.True(sparkCopy.rotation == crate.transform.rotation);
            // The shake is only expected to show after a frame has run, while the flash colour and
            // the spawn are checked at once.
            Frames(1);
            Assert.NotEqual(Vector3.zero, camera.transform.localPosition);
            Frames(14);
            Assert.Equal(0.5f, image.color.a, 2);

            bool gone = false;
            // The done callback is expected to have run by the time StartDissapear returns, and
            // the trigger to report that it is disappearing.
            trigger.StartDissapear(() => gone = true);
            Assert.True(gone && trigger.isDissapearing);
            var source = Object.FindObjectOfType<AudioSource>();
            Assert.True(source.isPlaying);
            // The sound reaction's volumeModifier of 0.5 is expected to reach the source
            // unchanged, since the knock sound adds no volume of its own here.
            Assert.Equal(0.5f, source.volume);
            Assert.True((crate.transform.position - source.transform.position).magnitude < 1e-4f);
            Assert.Equal(1, Spawned(spark));
        }

        [Fact]
        public void OnlyMatchingReactionsRunAndOnDoneFollowsWhatReacted()
        {
            var spark = Pooled("Spark");
            // Only the two "ET-Hit" reactions in the outer effect and the one in the nested style
            // match "ET-Hit"; the "ET-Other" reactions and the null one do not, so three sparks
            // are expected.
            var style = Style(Spawn(spark, "ET-Hit", "ET-Hit", "ET-Other", null), Style(Spawn(spark, "ET-Hit")));
            var controller = Controller(new GameObject("Crate"), style, Spawn(spark, "ET-Other"));
            int done = 0;

            controller.TriggerEffects("ET-Hit", () => done++);
            Assert.Equal(3, Spawned(spark));
            // onDone is expected once for each reaction that ran, three here.
            Assert.Equal(3, done);

            controller.TriggerEffects("ET-Nothing", () => done++);
            Assert.Equal(3, Spawned(spark));
            // With no matching reaction, onDone is still expected to run, exactly once, so a
            // caller waiting on it is not left hanging.
            Assert.Equal(4, done);
        }

        [Fact]
        public void PooledControllerResetsItsEffectsOnlyWhenEnabledAgain()
        {
            var spawn = Spawn(Pooled("Spark"), "ET-Hit");
            var style = Style(spawn);
            var crate = Pooled("Crate");
            Controller(crate.gameObject, style);
            // The first copy is built from the prefab, and the test expects this not to claim the
            // shared style as its current controller.
            var copy = crate.Create();
            Assert.Null(style.currentController);

            // A second controller fires through the same style, taking it over, before the copy
            // goes back to the pool.
            var other = Controller(new GameObject("Other"), style);
            other.TriggerEffects("ET-Hit");
            copy.ReturnToPool();
            // The pool is expected to hand back the same copy, and re-enabling that copy is
            // expected to make its controller the current one again for the style and for the
            // spawn effect inside it.
            Assert.Same(copy, crate.Create());
            Assert.Same(copy.GetComponent<EffectController>(), style.currentController);
            Assert.Same(copy.GetComponent<EffectController>(), spawn.currentController);
        }

        [Fact]
        public void GameEventIdleHitAndPointerTriggersFireTheirEventTypes()
        {
            var spark = Pooled("Spark");
            var alarm = Asset<GameEvent>("Alarm");
            var sign = Off("Sign");
            // One spawn effect answers both the game event and the idle hits, so each of them adds
            // one spark to the same count.
            Controller(sign, Spawn(spark, "ET-Alarm", "ET-IdleHit"));
            var onEvent = sign.AddComponent<EffectTrigger_GameEvent>();
            onEvent.gameEvent = alarm;
            onEvent.triggerEventType = EffectEventType.Find("ET-Alarm");
            var idle = sign.AddComponent<EffectTrigger_IdleHits>();
            idle.hitInterval.min = idle.hitInterval.max = 0.5f;
            sign.SetActive(true);

            alarm.Trigger();
            Assert.Equal(1, Spawned(spark));
            Frames(40);
            Assert.Equal(2, Spawned(spark));
            Frames(35);
            Assert.Equal(3, Spawned(spark));
            idle.paused = true;
            // While paused no idle hits are expected; the count is checked after the sign is
            // switched off, and it is still 3.
            Frames(60);
            sign.SetActive(false);
            // An inactive sign is expected to ignore the game event, and a destroyed one, once a
            // frame has passed, to ignore it too.
            alarm.Trigger();
            Assert.Equal(3, Spawned(spark));
            sign.SetActive(true);
            Object.Destroy(sign);
            Frames(1);
            alarm.Trigger();
            Assert.Equal(3, Spawned(spark));

            var screen = new GameObject("Screen").AddComponent<ScreenBase>();
            var button = Child("Button", screen.transform);
            var interactable = button.AddComponent<ScreenInteractable>();
            Controller(button, Spawn(spark, "ET-HoverOn", "ET-InputStart", "ET-InputRelease"));
            button.AddComponent<EffectTrigger_ScreenInteractable>();
            screen.Open();
            var pointer = new PointerEventData(null);
            interactable.OnPointerEnter(pointer);
            interactable.OnPointerDown(pointer);
            // Pointer enter and pointer down fire "ET-HoverOn" and "ET-InputStart", one spark
            // each, taking the count from 3 to 5; pointer up adds the sixth through
            // "ET-InputRelease".
            Assert.Equal(5, Spawned(spark));
            interactable.OnPointerUp(pointer);
            Assert.Equal(6, Spawned(spark));
        }

        static CollisionHitController Hitter(GameObject go, PoolableBehaviour effect, Sound sound)
        {
            var hits = go.AddComponent<CollisionHitController>();
            hits.hitEffects = effect; hits.hitSound = sound; hits.impactThreshold = 2;
            // With these settings the later asserts at speed 6 match speed divided by each one:
            // scale 6/3 = 2, volume 6/12 = 0.5, pitch 6/4 = 1.5.
            hits.velocityPerScale = 3; hits.velocityPerVolume = 12; hits.velocityPerPitch = 4; hits.velocityPerScreenShake = 2;
            return hits;
        }

        static void Hit(GameObject go, float speed, params ContactPoint[] contacts)
        {
            // The relative velocity points straight down with length speed, and no other body is
            // attached.
            go.SendMessage("OnCollisionEnter", new Collision(null, new Vector3(0, -speed, 0), contacts));
        }

        [Fact]
        public void HardCollisionSpawnsHitsAtContactsPlaysSoundAndShakesBySpeed()
        {
            var camera = new GameObject("Camera").AddComponent<ScreenShake>();
            var effect = Pooled("Hit");
            var crate = new GameObject("Crate");
            Hitter(crate, effect, Knock());
            var top = new ContactPoint(new Vector3(0, 1, 0), Vector3.up);

            // Speed 1 is below the impact threshold of 2, so no hit effect, sound or shake is
            // expected.
            Hit(crate, 1, top);
            Frames(1);
            Assert.Equal(0, Spawned(effect));
            Assert.Null(Object.FindObjectOfType<AudioSource>());
            Assert.Equal(Vector3.zero, camera.transform.localPosition);

            Hit(crate, 6, top, new ContactPoint(new Vector3(1, 0, 0), new Vector3(1, 0, 0)));
            Assert.Equal(2, Spawned(effect));
            Transform first = effect.pool.instance[0].transform, second = effect.pool.instance[1].transform;
            Assert.Equal(new Vector3(0, 1, 0), first.position);
            Assert.Equal(Vector3.one * 2, first.localScale);
            // The second contact's normal is +X, and its hit effect is expected to face along -X,
            // against the normal.
            Assert.True(second.rotation == Quaternion.LookRotation(new Vector3(-1, 0, 0)));
            var sound = Object.FindObjectOfType<AudioSource>();
            Assert.Equal(0.5f, sound.volume, 5);
            Assert.Equal(1.5f, sound.pitch, 5);
            Frames(1);
            Assert.NotEqual(Vector3.zero, camera.transform.localPosition);

            var snapped = new GameObject("Snapped");
            snapped.AddComponent<Rigidbody>();
            var snap = snapped.AddComponent<SnappableObject>();
            snap.breakSnapThreshold = 8;
            Hitter(snapped, effect, null);
            // While snapped, a hit at speed 6 is expected to spawn nothing, being under the break
            // threshold of 8, while speed 10 is over it and spawns one more effect.
            snap.SnapSmoothTo(Vector3.zero);
            Hit(snapped, 6, top);
            Assert.Equal(2, Spawned(effect));
            Hit(snapped, 10, top);
            Assert.Equal(3, Spawned(effect));
        }

        static DestructableImpact Window(string name, Sound sound)
        {
            var window = Off(name);
            var glass = window.AddComponent<DestructableImpact>();
            glass.glassTrigger = window.AddComponent<BoxCollider>();
            glass.hitCollider = Child("Solid", window.transform).AddComponent<BoxCollider>();
            // The particle system is switched on by Play when the glass breaks, which lets the
            // test check that the break happened.
            glass.destructionEffect = window.AddComponent<ParticleSystem>(); glass.destructionSound = sound;
            glass.disableObject = Child("Pane", window.transform);
            glass.slomoScale = 0.2f; glass.toSlomoSpeed = 4; glass.restoreTimeSpeed = 2;
            glass.hitTime.time = 0.1f; glass.slomoTime.time = 0.5f; glass.powerThreshold = 5;
            window.SetActive(true);
            return glass;
        }

        static Collider Ball(float speed, float mass)
        {
            var body = new GameObject("Ball").AddComponent<Rigidbody>();
            // The ball moves along +X at the given speed; the glass tests use speed and mass
            // together as the hit's strength.
            body.velocity = new Vector3(speed, 0, 0);
            body.mass = mass;
            return body.gameObject.AddComponent<SphereCollider>();
        }

        [Fact]
        public void HardHitBreaksGlassWithOneSlowMotionAndWeakHitBlocksBriefly()
        {
            DestructableImpact glass = Window("WindowA", Knock()), other = Window("WindowB", Knock());

            // Speed 2 at mass 2 is expected to be a weak hit: the pane stays up, and the solid
            // collider stays on for the first 3 frames and is off 6 frames later.
            glass.gameObject.SendMessage("OnTriggerEnter", Ball(2, 2));
            Frames(3);
            Assert.True(glass.hitCollider.enabled && glass.disableObject.activeSelf);
            Frames(6);
            Assert.False(glass.hitCollider.enabled);

            // Speed 3 at mass 2 is expected to break the glass: pane hidden, both colliders off,
            // particles and sound started.
            glass.gameObject.SendMessage("OnTriggerEnter", Ball(3, 2));
            Assert.False(glass.disableObject.activeSelf || glass.glassTrigger.enabled || glass.hitCollider.enabled);
            Assert.True(glass.destructionEffect.isPlaying);
            Assert.True(Object.FindObjectOfType<AudioSource>().isPlaying);
            // After 100 frames time is expected to run at the 0.2 slow-motion scale, and after 100
            // more to be back at 1.
            Frames(100);
            Assert.Equal(0.2f, Time.timeScale);
            Frames(100);
            Assert.Equal(1f, Time.timeScale);

            // Breaking the second window is expected to start no second slow motion, so the time
            // scale stays at 1.
            other.gameObject.SendMessage("OnTriggerEnter", Ball(10, 1));
            Assert.False(other.disableObject.activeSelf);
            Frames(30);
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
