/*
 * Drives GameController, its pause-time add-on, ScreenShake, the sprite components, CameraSway and
 * LookAtCamera by building them on scene objects, stepping frames and checking state, event order,
 * time scale, camera position and sorting order. EventLog subscribes to GameController's static
 * events for the span of a using block and records each one as a short string. It also stores the
 * callbacks that onUnpausingGame passes to its listeners, so each test decides when an unpause is
 * confirmed. Because the events are static, every test disposes its log so later tests see no
 * stale handlers.
 */
using System;
using System.Collections.Generic;
using SolreVio.GameControl;
using SolreVio.GameEffects;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;
using State = SolreVio.GameControl.GameController.GameState;

namespace SolreVio.Tests
{
    public class GameControlTests : WorldTest
    {
        /// <summary>Writes GameController's static events to a list and keeps the confirms of its unpause listeners;
        /// Dispose takes the handlers off again.</summary>
        sealed class EventLog : IDisposable
        {
            /// <summary>
            /// Event strings in the order they were raised; Take joins and clears them, so each
            /// assertion sees only what happened since the previous Take.
            /// </summary>
            public readonly List<string> log = new List<string>();
            /// <summary>
            /// One entry per listener per unpausing call, indexed in arrival order: with one
            /// confirmer the first, second and third unpauses store at 0, 1 and 2.
            /// </summary>
            public readonly List<Action> confirms = new List<Action>();
            /// <summary>
            /// How many times the unpausing handler is registered; each registration is a separate
            /// listener that must confirm, and Dispose removes the same count.
            /// </summary>
            readonly int confirmers;
            /// <summary>
            /// Handlers are kept because removing one needs the same delegate instance; a new
            /// lambda written in Dispose would not match and would stay subscribed.
            /// </summary>
            readonly Action open, close, setup, start, pause, unpaused, end;
            readonly Action<int> score;
            readonly Action<Action> unpausing;

            public EventLog(int confirmers = 0)
            {
                this.confirmers = confirmers;
                GameController.onOpenGame += open = () => log.Add("open");
                GameController.onCloseGame += close = () => log.Add("close");
                GameController.onSetupGame += setup = () => log.Add("setup");
                GameController.onStartGame += start = () => log.Add("start");
                GameController.onPauseGame += pause = () => log.Add("pause");
                GameController.onUnpausedGame += unpaused = () => log.Add("unpaused");
                GameController.onEndGame += end = () => log.Add("end");
                GameController.onScoreChange += score = n => log.Add("score " + n);
                // A single cached delegate added confirmers times, so one unpausing call runs it
                // that many times and stores that many confirms.
                unpausing = confirms.Add;
                for (int i = 0; i < confirmers; i++) { GameController.onUnpausingGame += unpausing; }
            }

            public void Dispose()
            {
                GameController.onOpenGame -= open;
                GameController.onCloseGame -= close;
                GameController.onSetupGame -= setup;
                GameController.onStartGame -= start;
                GameController.onPauseGame -= pause;
                GameController.onUnpausedGame -= unpaused;
                GameController.onEndGame -= end;
                GameController.onScoreChange -= score;
                for (int i = 0; i < confirmers; i++) { GameController.onUnpausingGame -= unpausing; }
            }

            public string Take() { string s = string.Join(",", log); log.Clear(); return s; }
        }

        /// <summary>
        /// The components are configured before SetActive(true) at the end, so openOnStart and the
        /// pause speeds are already in place when the object wakes; pauseTime adds a
        /// GameController_PauseTime with speeds 2 (to stop) and 3 (back to normal).
        /// </summary>
        static GameController Game(bool openOnStart = true, bool pauseTime = false)
        {
            GameObject go = Off("Game");
            GameController game = go.AddComponent<GameController>();
            game.openOnStart = openOnStart;
            if (pauseTime)
            {
                GameController_PauseTime slow = go.AddComponent<GameController_PauseTime>();
                slow.toZeroSpeed = 2f;
                slow.toNormalSpeed = 3f;
            }
            go.SetActive(true);
            return game;
        }

        [Fact]
        public void GameOpensPlaysPausesWithConfirmsEndsRestartsAndCloses()
        {
            using (EventLog events = new EventLog(1))
            {
                GameController game = Game();
                // One frame lets Start run; with openOnStart the game is expected to be in setup
                // already, and the log later shows no open entry for this.
                Frames(1);
                Assert.Equal(State.setup, game.currentState);

                game.StartGame();
                // 30 frames are expected to give 0.5 s of game time, so each frame adds 1/60 s.
                Frames(30);
                Assert.True(game.isPlaying);
                Assert.Equal(0.5f, game.gameTime, 3);

                game.PauseGame();
                Frames(30);
                Assert.Equal(0.5f, game.gameTime, 3);
                // With one confirmer, UnpauseGame leaves paused set until the stored confirm is
                // invoked.
                game.UnpauseGame();
                Assert.True(game.paused);
                events.confirms[0]();
                Assert.False(game.paused);
                Frames(30);
                Assert.Equal(1f, game.gameTime, 3);
                Assert.Equal("setup,start,pause,unpaused", events.Take());

                game.EndGame();
                Frames(30);
                Assert.Equal(State.ended, game.currentState);
                Assert.Equal(1f, game.gameTime, 3);

                game.StartGame();
                // StartGame from ended resets gameTime. The expected log traces the calls: EndGame
                // gives end; StartGame gives setup,start; RestartGame gives end,setup; CloseGame
                // gives close; SetupGame gives open,setup.
                Assert.Equal(0f, game.gameTime);
                game.RestartGame();
                Assert.Equal(State.setup, game.currentState);
                game.CloseGame();
                Assert.Equal(State.closed, game.currentState);
                game.SetupGame();
                Assert.Equal("end,setup,start,end,setup,close,open,setup", events.Take());

                // Restart and close on a paused game wait on the second and third confirms; each
                // then logs unpaused and end before setup or close.
                game.StartGame(); game.PauseGame(); game.RestartGame();
                events.confirms[1]();
                Assert.Equal(State.setup, game.currentState);
                game.StartGame(); game.PauseGame(); game.CloseGame();
                events.confirms[2]();
                Assert.Equal("start,pause,unpaused,end,setup,start,pause,unpaused,end,close", events.Take());
            }
        }

        [Fact]
        public void ScoreAddsWithTheMultiplierRoundedUpAndReportsChanges()
        {
            using (EventLog events = new EventLog())
            {
                GameController game = Game();
                Frames(1);
                events.Take();
                // With multiplier 1.5, adding 5 gives 7.5, rounded up to 8; adding -5 gives -7.5,
                // rounded up to -7, leaving 1. SetScore reports the difference: 30 - 1 = 29, then
                // 10 - 30 = -20.
                game.scoreMultiplier = 1.5f;
                game.AddScore(5);
                game.AddScore(-5);
                Assert.Equal(1, game.score);
                game.SetScore(30);
                game.SetScore(10);
                Assert.Equal(10, game.score);
                Assert.Equal("score 8,score -7,score 29,score -20", events.Take());
            }
        }

        [Fact]
        public void EndingAPausedGameWaitsForEveryUnpauseConfirm()
        {
            using (EventLog events = new EventLog(2))
            {
                // With openOnStart off, the game stays closed after the first frame, and the log
                // starts with close.
                GameController game = Game(openOnStart: false);
                Frames(1);
                Assert.Equal(State.closed, game.currentState);
                // PauseGame on a closed game logs nothing; the single pause in the expected log
                // comes from setting paused directly after StartGame has logged open,setup,start.
                game.PauseGame();
                game.StartGame();
                game.paused = true;
                game.EndGame();
                // With two confirmers, the first confirm leaves the game playing; only the second
                // one finishes the end and clears endingGame.
                events.confirms[0]();
                Assert.Equal(State.playing, game.currentState);
                events.confirms[1]();
                Assert.Equal(State.ended, game.currentState);
                Assert.False(game.endingGame);
                Assert.Equal("close,open,setup,start,pause,unpaused,end", events.Take());
            }
        }

        [Fact]
        public void PauseMorphsTimeToAStopAndBackToTheScaleAtPause()
        {
            using (EventLog events = new EventLog(1))
            {
                GameController game = Game(pauseTime: true);
                Frames(1);
                game.StartGame();
                Time.timeScale = 0.5f;
                game.PauseGame();
                // From 0.5 at speed 2, six frames (0.1 s) take away 0.2, leaving 0.3; twelve more
                // would pass below zero, so the scale is expected to stop at 0.
                Frames(6);
                Assert.Equal(0.3f, Time.timeScale, 4);
                Frames(12);
                Assert.Equal(0f, Time.timeScale);

                // The scale stays at 0 until the confirm; after it, six frames at speed 3 add 0.3.
                game.UnpauseGame();
                Frames(6);
                Assert.Equal(0f, Time.timeScale);
                events.confirms[0]();
                Frames(6);
                Assert.Equal(0.3f, Time.timeScale, 4);
                // Pausing again partway through the climb is expected to keep 0.5, the scale saved
                // at the first pause, as the target for the final return.
                game.PauseGame();
                game.UnpauseGame();
                events.confirms[1]();
                Frames(30);
                Assert.Equal(0.5f, Time.timeScale);
            }
        }

        /// <summary>
        /// A camera-like object at z -10 with knockback restore settings 5 and 1; knockback is the
        /// only setting the two shakers differ in.
        /// </summary>
        static ScreenShake Shaker(string name, bool knockback)
        {
            GameObject cam = new GameObject(name);
            cam.transform.localPosition = new Vector3(0f, 0f, -10f);
            ScreenShake shake = cam.AddComponent<ScreenShake>();
            shake.knockbackEnabled = knockback;
            shake.knockBackRestoreLerp = 5f;
            shake.knockBackRestoreMove = 1f;
            return shake;
        }

        [Fact]
        public void ShakeAndKnockbackMoveTheCameraAndItSettlesBack()
        {
            // A fixed seed keeps the random shake offsets the same from run to run.
            UnityEngine.Random.InitState(3);
            Transform cam = Shaker("Camera", true).transform;
            Transform still = Shaker("Other", false).transform;
            Vector3 rest = new Vector3(0f, 0f, -10f);

            // ShakeAll reaches every ScreenShake; the offset is expected only in x and y, and the
            // camera is back exactly at rest within 20 frames.
            ScreenShake.ShakeAll(2f);
            Frames(1);
            Assert.NotEqual(rest, cam.localPosition);
            Assert.Equal(-10f, cam.localPosition.z);
            Frames(20);
            Assert.Equal(rest, cam.localPosition);

            // After one frame, x lies between 2 and 3 and x/3 equals y/4, so the offset stays on
            // the (3, 4) line while restoring; the shaker with knockback off does not move.
            ScreenShake.KnockbackAll(3f, 4f);
            Frames(1);
            Assert.InRange(cam.localPosition.x, 2f, 3f);
            Assert.Equal(cam.localPosition.x / 3f, cam.localPosition.y / 4f, 4);
            Assert.Equal(rest, still.localPosition);
            Frames(60);
            Assert.Equal(rest, cam.localPosition);
        }

        [Fact]
        public void DirectionalShakeTurnsAndAReusedSlotTakesItsYStrength()
        {
            UnityEngine.Random.InitState(5);
            ScreenShake shaker = Shaker("Camera", false);
            Transform cam = shaker.transform;
            // No Y strength, turned by 90 degrees: the movement is expected only along y, with x
            // under 0.001.
            ScreenShakeData sideways = new ScreenShakeData { strengthYMult = 0f, directional = true, direction = 90f };
            float ys = 0f, xs = 0f;

            ScreenShake.ShakeAll(sideways);
            for (int i = 0; i < 15; i++)
            {
                Frames(1);
                xs = Mathf.Max(xs, Mathf.Abs(cam.localPosition.x));
                ys = Mathf.Max(ys, Mathf.Abs(cam.localPosition.y));
            }
            Assert.True(xs < 0.001f && ys > 1f, "x " + xs + " y " + ys);

            // Two more frames, then a plain shake: the list still holds a single entry, so the old
            // slot is reused, and y moving beyond 0.5 shows it took the new Y strength rather than
            // keeping 0.
            Frames(2);
            ScreenShake.ShakeAll(4f);
            ys = 0f;
            for (int i = 0; i < 10; i++)
            {
                Frames(1);
                ys = Mathf.Max(ys, Mathf.Abs(cam.localPosition.y));
            }
            Assert.Single(shaker.shakes);
            Assert.True(ys > 0.5f, "y " + ys);
        }

        /// <summary>
        /// The names f0, f1, f2 keep the frames apart in failure messages.
        /// </summary>
        static Sprite[] Sprites(int n)
        {
            Sprite[] sprites = new Sprite[n];
            for (int i = 0; i < n; i++) { sprites[i] = new Sprite { name = "f" + i }; }
            return sprites;
        }

        [Fact]
        public void SpritesAnimateLoopStopAndSortByHeight()
        {
            Sprite[] f = Sprites(3);
            GameObject go = Off("Sprite");
            go.transform.position = new Vector3(0f, 3.7f, 0f);
            SpriteRenderer render = go.AddComponent<SpriteRenderer>();
            SortingGroup group = go.AddComponent<SortingGroup>();
            go.AddComponent<SpriteYSorter>().offset = 1;
            SpriteAnimator anim = go.AddComponent<SpriteAnimator>();
            anim.frames.AddRange(f);
            // An interval of 100 is expected to show a new sprite every six 1/60 s frames, so
            // shown[0], [6], [12] and [18] are f0, f1, f2 and f0 again.
            anim.frameInterval = 100f;
            anim.animateOnStart = true;
            anim.loop = true;
            go.SetActive(true);

            List<Sprite> shown = new List<Sprite>();
            for (int i = 0; i < 23; i++) { Frames(1); shown.Add(render.sprite); }
            Assert.Equal(new[] { f[0], f[1], f[2], f[0] }, new[] { shown[0], shown[6], shown[12], shown[18] });

            // Once looping is off, the animation stops on the last frame, f2.
            anim.loop = false;
            Frames(18);
            Assert.False(anim.isAnimating);
            Assert.Same(f[2], render.sprite);

            // Animate(1) shows frame 1 within the same call and restarts the animation.
            anim.Animate(1);
            Assert.Same(f[1], render.sprite);
            Assert.True(anim.isAnimating);

            // With a SortingGroup the order goes on the group and the renderer stays at 0; without
            // one it goes on the renderer. The expected values fit offset minus y cut toward zero:
            // 1 - 3 = -2 and 10 + 2 = 12.
            Assert.Equal(-2, group.sortingOrder);
            Assert.Equal(0, render.sortingOrder);
            GameObject low = new GameObject("Low");
            low.transform.position = new Vector3(0f, -2.5f, 0f);
            SpriteRenderer lowRender = low.AddComponent<SpriteRenderer>();
            low.AddComponent<SpriteYSorter>().offset = 10;
            Frames(1);
            Assert.Equal(12, lowRender.sortingOrder);
        }

        [Fact]
        public void CameraSwaysOnItsSineAndSignsFaceTheMainCamera()
        {
            GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.AddComponent<Camera>();
            cam.transform.position = new Vector3(0f, 0f, 10f);
            cam.transform.localEulerAngles = new Vector3(20f, 0f, 0f);
            CameraSway sway = cam.AddComponent<CameraSway>();
            sway.sway.center = 10f;
            sway.sway.amplitude = 5f;
            GameObject sign = new GameObject("Sign");
            sign.AddComponent<LookAtCamera>();

            // After 15 frames (0.25 s), yaw is expected at center plus amplitude, 15; after 45
            // frames (0.75 s), at 5. The pitch of 20 is kept.
            Frames(15);
            Assert.Equal(15f, cam.transform.localEulerAngles.y, 3);
            Assert.Equal(20f, cam.transform.localEulerAngles.x, 3);
            // The sign at the origin is expected to point toward the camera's position (+z, and
            // later -x), whatever the camera's own rotation.
            Assert.Equal(0f, (Vector3.forward - sign.transform.forward).magnitude, 4);

            cam.transform.position = new Vector3(-10f, 0f, 0f);
            Frames(30);
            Assert.Equal(5f, cam.transform.localEulerAngles.y, 3);
            Assert.Equal(0f, (new Vector3(-1f, 0f, 0f) - sign.transform.forward).magnitude, 4);
        }
    }
}
