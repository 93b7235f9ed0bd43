namespace SolreVio.SoundControl {
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Audio;

	/// <summary>
	/// A sound effect asset: each play picks one of its clips at random and plays it once on a new
	/// AudioSource object, which is destroyed when the clip ends.
	/// </summary>
	[CreateAssetMenu(menuName="SolreVio/Audio/Sound")]
	public class Sound : ScriptableObject {
		/// <summary>
		/// Plays without position, heard the same everywhere.
		/// </summary>
		public AudioSource Play() {
			return PlayClip(Vector3.zero,false,1,1);
		}

		public AudioSource Play(float volumeMod,float pitchMod) {
			return PlayClip(Vector3.zero,false,volumeMod,pitchMod);
		}

		/// <summary>
		/// Plays fully 3D at the position.
		/// </summary>
		public AudioSource Play(Vector3 position,float volumeMod,float pitchMod) {
			return PlayClip(position,true,volumeMod,pitchMod);
		}

		/// <summary>
		/// Returns the playing source, or null when there is no clip to play.
		/// </summary>
		protected AudioSource PlayClip(Vector3 position,bool spatial,float volumeMod,float pitchMod) {
			AudioClip clip=_clips.Count>0 ? _clips[Random.Range(0,_clips.Count)] : null;
			if (clip==null) {
				Debug.LogWarning("Sound "+name+" has no clip to play!");
				return null;
			}

			GameObject soundObject=new GameObject("Sound "+name);
			soundObject.transform.position=position;

			float pitch=_pitch*pitchMod;
			AudioSource source=soundObject.AddComponent<AudioSource>();
			source.clip=clip;
			source.volume=_volume*volumeMod;
			source.pitch=pitch;
			source.outputAudioMixerGroup=_output;
			source.spatialBlend=spatial ? 1 : 0;
			source.Play();

			// Pitch scales the playback speed, e.g. a 2 second clip at pitch 2 ends after 1 second.
			Destroy(soundObject,clip.length/Mathf.Abs(pitch));
			return source;
		}

		#region - DATA -

		/// <summary> The clips to play; one is picked at random each time. </summary>
		[SerializeField]
		[Tooltip("The clips to play; one is picked at random each time.")]
		protected List<AudioClip> _clips;
		/// <summary> Base volume of this sound. </summary>
		[SerializeField]
		[Range(0f,1f)]
		[Tooltip("Base volume of this sound.")]
		protected float _volume=1f;
		/// <summary> Base pitch of this sound. </summary>
		[SerializeField]
		[Tooltip("Base pitch of this sound.")]
		protected float _pitch=1f;
		/// <summary> Set whether the sound should play through an Audio Mixer first or directly to the Audio Listener. </summary>
		[SerializeField]
		[Tooltip("Set whether the sound should play through an Audio Mixer first or directly to the Audio Listener.")]
		protected AudioMixerGroup _output;

		#endregion
	}
}
