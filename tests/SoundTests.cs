/*
 * Tests music and sound effects through their assets, running frames of 1/60 s. Track builds a
 * MusicTrack by writing its private fields, Player looks up the MusicPlayer that the MusicManager
 * made for a track layer, and Volume reads that player's AudioSource, so fades can be followed
 * frame by frame. The manager does not exist until the first track plays. Each depth holds one
 * track at a time, and a new track at the same depth crossfades out the old one. Sound tests check
 * the volume, pitch and 3D blend of the source made for each play, and that the source is
 * destroyed when its clip ends.
 */
using System.Collections.Generic;
using System.Linq;
using SolreVio.SoundControl;
using UnityEngine;
using Xunit;

namespace SolreVio.Tests
{
    /// <summary>Jobs 31-32: music through the MusicManager, and sound effects.</summary>
    public class SoundTests : WorldTest
    {
        const MusicCrossFadeTimeType Instant = MusicCrossFadeTimeType.instant;

        // Single-layer, or with the given number of layers (layer 0 on by default).
        static MusicTrack Track(string name, int depth, float volume = 1f, int layers = 0)
        {
            // The asset is built by writing its serialized private fields by name, since the tests
            // set them directly.
            var track = Asset<MusicTrack>(name);
            Engine.Set(track, "_depth", depth);
            Engine.Set(track, "_volume", volume);
            Engine.Set(track, "_musicClip", Clip(name, 10f));
            if (layers > 0)
            {
                Engine.Set(track, "_singleLayer", false);
                // A layered track gets one 10 s clip for each layer, named after the track and the
                // layer index.
                Engine.Set(track, "_musicLayers", Enumerable.Range(0, layers).Select(i => Clip(name + i, 10f)).ToList());
                // Only layer 0 starts out on.
                Engine.Set(track, "_defaultActiveLayers", Enumerable.Range(0, layers).Select(i => i == 0).ToList());
            }
            return track;
        }

        static MusicCrossFadeTime Fade(MusicCrossFadeTimeType type, float value = 1f)
        {
            var fade = new MusicCrossFadeTime { type = type };
            Engine.Set(fade, "_value", value);
            return fade;
        }

        static MusicPlayer Player(MusicTrack track, int layer = 0)
        {
            // Also searches inactive children, because a stopped player is switched off rather
            // than removed.
            return MusicManager.instance.GetComponentsInChildren<MusicPlayer>(true).First(p => p.track == track && p.musicLayer == layer);
        }

        static float Volume(MusicTrack track, int layer = 0) { return Player(track, layer).audioSource.volume; }

        static float[] Volumes(MusicTrack track)
        {
            return Enumerable.Range(0, track.musicLayers.Count).Select(i => Volume(track, i)).ToArray();
        }

        [Fact]
        public void TrackPlaysAtItsDepthAndTheNextTrackThereCrossfadesItOut()
        {
            MusicTrack calm = Track("Calm", 0), chase = Track("Chase", 0, 0.8f);
            // No manager exists before the first Play, which creates one.
            Assert.Null(Object.FindObjectOfType<MusicManager>());

            calm.Play();
            var calmPlayer = Player(calm);
            Assert.NotNull(Object.FindObjectOfType<MusicManager>());
            Assert.Same(calm, MusicManager.GetPlayerWithDepth(0).activeTrack);
            Assert.Same(calm.musicClip, calmPlayer.audioSource.clip);
            Assert.True(calmPlayer.audioSource.isPlaying && calmPlayer.audioSource.loop);
            Frames(60);
            // 60 frames, one second, reach half of the track volume 1, so the default fade from
            // silence lasts two seconds here.
            Assert.Equal(0.5f, calmPlayer.audioSource.volume, 3);
            Frames(60);

            chase.Play();
            Assert.Same(chase, MusicManager.GetPlayerWithDepth(0).activeTrack);
            Frames(60);
            // Traced: calm reached full volume at 120 frames, and one second into chase's
            // crossfade it is down to 0.5, while chase is at 0.4, half of its own volume of 0.8.
            Assert.Equal(0.5f, calmPlayer.audioSource.volume, 3);
            Assert.Equal(0.4f, Volume(chase), 3);
            // Once the fade completes, the old player is stopped and switched off, and only
            // chase's player is left at depth 0.
            Frames(61);
            Assert.False(calmPlayer.gameObject.activeSelf);
            Assert.False(calmPlayer.audioSource.isPlaying);
            Assert.Equal(0.8f, Volume(chase), 3);
            Assert.Single(MusicManager.GetPlayerWithDepth(0).players);
        }

        [Fact]
        public void LayeredTrackStartsWithItsDefaultLayersAndLayersTurnOnOffAndFill()
        {
            MusicTrack track = Track("Layers", 0, 1f, 3), other = Track("Other", 1, 1f, 3);
            track.Play(Fade(Instant));
            // An instant fade starts only the default layer, layer 0.
            Assert.Equal(new[] { 1f, 0f, 0f }, Volumes(track));
            Assert.True(track.GetMusicLayerActive(0));
            Assert.False(track.GetMusicLayerActive(1));

            track.SetMusicLayer(1, true);
            Frames(30);
            // 30 frames, half a second, reach half volume, so turning a layer on fades over one
            // second here.
            Assert.Equal(0.5f, Volume(track, 1), 3);
            Frames(31);
            Assert.Equal(new[] { 1f, 1f, 0f }, Volumes(track));

            track.SetMusicLayer(0, false, Fade(Instant));
            Assert.Equal(new[] { 0f, 1f, 0f }, Volumes(track));
            // Fill turns on every layer up to and including the given index and turns off the
            // rest.
            track.SetMusicLayerFill(2, Fade(Instant));
            Assert.Equal(new[] { 1f, 1f, 1f }, Volumes(track));
            track.SetMusicLayerFill(0, Fade(Instant));
            Assert.Equal(new[] { 1f, 0f, 0f }, Volumes(track));

            // other was never played, yet after the fill it has players with layers 0 and 1 on.
            other.SetMusicLayerFill(1, Fade(Instant));
            Assert.Equal(new[] { 1f, 1f, 0f }, Volumes(other));
        }

        [Fact]
        public void MusicPlayAndMusicStopActOnAwakeAndStopsGoByTrackOrDepth()
        {
            MusicTrack menu = Track("Menu", 0), ambience = Track("Ambience", 1);
            var scene = Off("Music");
            // Added while its object is off; switching the object on plays menu at once, because
            // playOnAwake is left as set.
            var play = scene.AddComponent<MusicPlay>();
            play.track = menu;
            play.crossFadeTime.type = Instant;
            var later = scene.AddComponent<MusicPlay>();
            later.track = ambience;
            later.crossFadeTime.type = Instant;
            // ambience does not start on wake and only plays when PlayMusic is called.
            later.playOnAwake = false;
            scene.SetActive(true);
            Assert.Equal(1f, Volume(menu));
            Assert.Null(MusicManager.GetPlayerWithTrack(ambience));
            later.PlayMusic();
            Assert.Equal(1f, Volume(ambience));

            var menuPlayer = Player(menu);
            menu.Stop(Fade(Instant));
            Assert.False(menuPlayer.gameObject.activeSelf);

            var ambiencePlayer = Player(ambience);
            var next = Off("NextScene");
            // On wake it stops whatever is playing at depth 1, with the default fade, here two
            // seconds.
            next.AddComponent<MusicStop>().depth = 1;
            next.SetActive(true);
            Frames(60);
            Assert.Equal(0.5f, ambiencePlayer.audioSource.volume, 3);
            Frames(61);
            Assert.False(ambiencePlayer.gameObject.activeSelf);
            // After the fade the depth is free again.
            Assert.False(MusicManager.GetPlayerWithDepth(1).inUse);
        }

        [Fact]
        public void ToggleMusicLayerTogglesLayerOneByTrackOrDepthAndSkipsAnEmptyDepth()
        {
            var track = Track("Menu", 2, 1f, 2);
            var byTrack = new GameObject("ByTrack").AddComponent<ToggleMusicLayer>();
            byTrack.track = track;
            byTrack.crossFadeTime.type = Instant;
            // With only a track set, the toggle flips that track's layer 1.
            byTrack.ToggleMusic();
            Assert.Equal(new[] { 1f, 1f }, Volumes(track));
            byTrack.ToggleMusic();
            Assert.Equal(new[] { 1f, 0f }, Volumes(track));

            var byDepth = new GameObject("ByDepth").AddComponent<ToggleMusicLayer>();
            byDepth.depth = 2;
            byDepth.crossFadeTime.type = Instant;
            // With a depth set and no track, it flips layer 1 of whatever is playing at depth 2.
            byDepth.ToggleMusic();
            Assert.Equal(new[] { 1f, 1f }, Volumes(track));

            // Nothing plays at depth 5: the toggle does nothing and the playing track keeps its
            // layers.
            byDepth.depth = 5;
            byDepth.ToggleMusic();
            Assert.False(MusicManager.GetPlayerWithDepth(5).inUse);
            Assert.Equal(new[] { 1f, 1f }, Volumes(track));
            Assert.False(MusicManager.GetPlayerWithDepth(5).GetMusicLayerActive(1));
            // Filling an unused depth must not throw; the test has no other check here.
            MusicManager.GetPlayerWithDepth(5).SetMusicLayerFill(1);
        }

        [Fact]
        public void CrossFadeTimeIsInstantTheConfigDefaultOrItsCustomValue()
        {
            MusicTrack instant = Track("Instant", 0), byDefault = Track("Default", 1), custom = Track("Custom", 2);
            instant.Play(Fade(Instant));
            // Traced: after 15 frames, 0.25 s, the default fade is at 0.125, a two-second fade, so
            // the 0.5 value is ignored for defaultValue.
            byDefault.Play(Fade(MusicCrossFadeTimeType.defaultValue, 0.5f));
            custom.Play(Fade(MusicCrossFadeTimeType.customValue, 0.5f));
            Assert.Equal(1f, Volume(instant));
            Frames(15);
            Assert.Equal(0.125f, Volume(byDefault), 3);
            // The custom 0.5 s fade is halfway after 0.25 s.
            Assert.Equal(0.5f, Volume(custom), 3);
        }

        [Fact]
        public void SoundPlaysAClipScaledByTheModifiersAndIsFreedWhenItEnds()
        {
            var knock = Asset<Sound>("Knock");
            var clip = Clip("Knock", 0.5f);
            Engine.Set(knock, "_clips", new List<AudioClip> { clip });
            Engine.Set(knock, "_volume", 0.8f);

            // A flat play: the first factor scales the asset volume, 0.5 × 0.8 = 0.4, and the
            // source is fully 2D.
            knock.Play(0.5f, 1f);
            // Each play makes a new root object, which is the last of the roots.
            var flat = Engine.Roots().Last().GetComponent<AudioSource>();
            Assert.Same(clip, flat.clip);
            Assert.Equal(0.4f, flat.volume, 5);
            Assert.Equal(0f, flat.spatialBlend);

            // A play at a point: the source is moved there and fully 3D, with volume factor 1 and
            // pitch 2.
            knock.Play(new Vector3(1, 2, 3), 1f, 2f);
            var placed = Engine.Roots().Last().GetComponent<AudioSource>();
            Assert.Equal(new Vector3(1, 2, 3), placed.transform.position);
            Assert.Equal(0.8f, placed.volume, 5);
            Assert.Equal(2f, placed.pitch);
            Assert.Equal(1f, placed.spatialBlend);

            // Traced: the 0.5 s clip at pitch 2 lasts 0.25 s, 15 frames, so it still plays after
            // 12 frames and has been destroyed after 18.
            Frames(12);
            Assert.True(placed != null && placed.isPlaying);
            Frames(6);
            Assert.True(placed == null);
            Assert.True(flat != null && flat.isPlaying);
            // At pitch 1 the flat clip lasts 30 frames, so after 33 it has been destroyed too; a
            // destroyed UnityEngine object compares equal to null.
            Frames(15);
            Assert.True(flat == null);
        }
    }
}
