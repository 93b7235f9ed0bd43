namespace SolreVio.SoundControl {
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Audio;
	using UtilityCollection;

	[CreateAssetMenu(menuName="SolreVio/Audio/MusicTrack")]
	public class MusicTrack : ScriptableObject {
		public int depth => _depth;
		public float volume => _volume;
		public AudioMixerGroup output => _output;
		public bool singleLayer => _singleLayer;
		public AudioClip musicClip => _musicClip;
		public List<AudioClip> musicLayers => _musicLayers;
		public List<bool> defaultActiveLayers => _defaultActiveLayers;
		public float defaultLayerCrossFadeTime => _defaultLayerCrossFadeTime;

		/// <summary>
		/// For layered tracks, true if at least one layer clip is assigned.
		/// </summary>
		public bool hasClip {
			get {
				if (_singleLayer) {
					return _musicClip!=null;
				} else {
					if (_musicLayers.Count>0) {
						for (int i=0;i<_musicLayers.Count;i++) {
							if (_musicLayers[i]!=null) {
								return true;
							}
						}
					}
					return false;
				}
			}
		}
		
		/// <summary>
		/// Resizes the default-active list to match the layer list; new entries are true only for
		/// the first, so layer 0 starts on by default.
		/// </summary>
		public void SyncLayers() {
			while (_defaultActiveLayers.Count<_musicLayers.Count) {
				_defaultActiveLayers.Add(_defaultActiveLayers.Count==0);
			}
			while (_defaultActiveLayers.Count>_musicLayers.Count) {
				_defaultActiveLayers.RemoveAt(_defaultActiveLayers.Count-1);
			}
		}
		
		/// <summary>
		/// Passing null layers makes an already playing track a no-op and uses defaults otherwise.
		/// </summary>
		public MusicTrackPlayer Play(MusicCrossFadeTime crossFadeTime = null) {
			return Play(null,crossFadeTime);
		}

		public MusicTrackPlayer Play(List<bool> activeLayers,MusicCrossFadeTime crossFadeTime = null) {
			return MusicManager.PlayMusic(this,activeLayers,crossFadeTime);
		}
		
		public bool GetMusicLayerActive(int layer) {
			return MusicManager.GetMusicLayerActive(this,layer);
		}

		public void SetMusicLayer(int layer,bool active,MusicCrossFadeTime crossFadeTime = null) {
			MusicManager.SetMusicLayer(this,layer,active,crossFadeTime);
		}

		public void ActivateMusicLayer(int layer,MusicCrossFadeTime crossFadeTime = null) {
			MusicManager.SetMusicLayer(this,layer,true,crossFadeTime);
		}

		public void DeactivateMusicLayer(int layer,MusicCrossFadeTime crossFadeTime = null) {
			MusicManager.SetMusicLayer(this,layer,false,crossFadeTime);
		}

		public void SetMusicLayerFill(int layer,MusicCrossFadeTime crossFadeTime = null) {
			MusicManager.SetMusicLayerFill(this,layer,crossFadeTime);
		}

		public void Stop(MusicCrossFadeTime crossFadeTime = null) {
			MusicManager.StopMusic(this,crossFadeTime);
		}

		#region - DATA -

		/// <summary> The depth of this MusicTrack. MusicTracks with the same depth conflict and must crossfade, there can be only one MusicTrack active per depth. </summary>
		[SerializeField]
		[Tooltip("The depth of this MusicTrack. MusicTracks with the same depth conflict and must crossfade, there can be only one MusicTrack active per depth.")]
		protected int _depth;
		/// <summary> Base volume of this music track. </summary>
		[SerializeField]
		[Range(0f,1f)]
		[Tooltip("Base volume of this music track.")]
		protected float _volume = 1f;
		/// <summary> Set whether the music should play through an Audio Mixer first or directly to the Audio Listener. Leave null to use default as set in music configuration! </summary>
		[SerializeField]
		[Tooltip("Set whether the music should play through an Audio Mixer first or directly to the Audio Listener. Leave null to use default as set in music configuration!")]
		protected AudioMixerGroup _output;
		/// <summary> Whether to use a single music layer or multiple. </summary>
		[SerializeField]
		[Tooltip("Whether to use a single music layer or multiple.")]
		protected bool _singleLayer=true;
		/// <summary> The AudioClip to play as this music. Make sure it loops correctly! </summary>
		[SerializeField]
		[Tooltip("The AudioClip to play as this music. Make sure it loops correctly!")]
		protected AudioClip _musicClip;
		/// <summary> All music layers, which are played in sync but can have dynamic volume levels. </summary>
		[SerializeField]
		[Tooltip("All music layers, which are played in sync but can have dynamic volume levels.")]
		protected List<AudioClip> _musicLayers;
		/// <summary> Which layers are running active by default, when the music first starts playing. </summary>
		[SerializeField]
		[Tooltip("Which layers are running active by default, when the music first starts playing.")]
		protected List<bool> _defaultActiveLayers;
		/// <summary> Default time with which layers crossfade. </summary>
		[SerializeField]
		[Tooltip("Default time with which layers crossfade.")]
		protected float _defaultLayerCrossFadeTime=1;

		#endregion
	}
}
