/*
 * Drives one AudioSource for one layer of a track, at a volume of track fade × layer fade × the
 * track's base volume. Play, SetLayerActive and Stop set targets and fade times, and only apply
 * volumes directly for zero-length fades. Update moves both fades toward their targets using
 * unscaled time. Once a stopped track reaches zero, the player stops the source, reports through
 * the stop callback and deactivates itself so the pool can reuse it.
 */
namespace SolreVio.SoundControl {
	using System;
	using UnityEngine;
	using UtilityCollection;

	public class MusicPlayer : MonoBehaviour {
		public MusicTrack track { get; protected set; }
		public int musicLayer { get; protected set; }
		public AudioSource audioSource { get; protected set; }
		public bool trackActive { get; protected set; }
		public float trackVolume { get; protected set; }
		public float trackFadeTime { get; protected set; }
		public bool layerActive { get; protected set; }
		public float layerVolume { get; protected set; }
		public float layerFadeTime { get; protected set; }
		protected Action<MusicPlayer> stopCallback;

		public void Play(MusicTrack track,int layer,bool layerActive,MusicCrossFadeTime crossFadeTime) {
			SetupSource();

			SetTrackFadeTime(crossFadeTime);

			// Only a different track restarts the clip from silence; replaying the same track
			// keeps playback and current volumes, so a fade in progress just reverses.
			if (this.track!=track) {
				this.track=track;
				trackVolume=0;
				layerVolume=layerActive ? 1 : 0;
				musicLayer=layer;

				audioSource.clip=track.singleLayer ? track.musicClip : track.musicLayers[layer];
				audioSource.outputAudioMixerGroup=track.output!=null ? track.output : MusicManager.config.musicOutput;
				audioSource.Play();
			}

			// Update skips fading when the fade time is not positive, so an instant fade has to
			// set the volume here.
			if (trackFadeTime==0) {
				trackVolume=1;
				UpdateSource();
			}

			this.layerActive=track.singleLayer|layerActive;
			trackActive=true;
			gameObject.SetActive(true);
		}

		protected void SetupSource() {
			if (audioSource==null) {
				audioSource=gameObject.AddComponent<AudioSource>();
				audioSource.panStereo=0;
				audioSource.spatialBlend=0;
				audioSource.volume=0;
				audioSource.pitch=1;
				audioSource.loop=true;
			}
		}

		public void SetLayerActive(bool active,MusicCrossFadeTime crossFadeTime = null) {
			SetLayerFadeTime(crossFadeTime);

			layerActive=active;

			if (layerFadeTime==0) {
				layerVolume=active ? 1 : 0;
				UpdateSource();
			}
		}

		public void Stop(Action<MusicPlayer> callback,MusicCrossFadeTime crossFadeTime) {
			SetTrackFadeTime(crossFadeTime);

			stopCallback=callback;

			trackActive=false;
			layerActive=false;

			if (trackFadeTime==0) {
				trackVolume=0;
				UpdateSource();
				StopCompleted();
			}
		}

		protected void SetTrackFadeTime(MusicCrossFadeTime crossFadeTime) {
			float value=crossFadeTime!=null ? crossFadeTime.value : -1;
			// A null setting or a negative value means the configured default crossfade time.
			trackFadeTime=value>=0 ? value : MusicManager.config.defaultCrossfadeTime;
		}

		protected void SetLayerFadeTime(MusicCrossFadeTime crossFadeTime) {
			float value=crossFadeTime!=null ? crossFadeTime.value : -1;
			layerFadeTime=value>=0 ? value : track.defaultLayerCrossFadeTime;
		}

		protected void StopCompleted() {
			audioSource.Stop();
			stopCallback(this);
			stopCallback=null;

			gameObject.SetActive(false);
			track=null;
		}

		private void Update() {
			bool hasChanged = false;

			float trackDestination = trackActive ? 1 : 0;
			if (trackVolume!=trackDestination && trackFadeTime>0) {
				// The rate covers the full 0–1 range per fade time: with a 2 s fade the volume
				// moves 0.5 per second.
				trackVolume=Mathf.MoveTowards(trackVolume,trackDestination,1/trackFadeTime*Time.unscaledDeltaTime);
				hasChanged=true;
			}
			
			float layerDestination = layerActive ? 1 : 0;
			if (layerVolume!=layerDestination && layerFadeTime>0) {
				layerVolume=Mathf.MoveTowards(layerVolume,layerDestination,1/layerFadeTime*Time.unscaledDeltaTime);
				hasChanged=true;
			}
			
			if (hasChanged) {
				UpdateSource();
			}

			// This also fires on the next frame when Stop came while trackVolume was already 0.
			if (trackVolume<=0 && !trackActive) {
				StopCompleted();
			}
		}

		protected void UpdateSource() {
			audioSource.volume=trackVolume*layerVolume*track.volume;
		}
	}
}
