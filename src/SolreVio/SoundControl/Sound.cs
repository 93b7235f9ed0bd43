namespace SolreVio.SoundControl {
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// A sound effect asset: each play picks one of its clips at random and plays it once on a new
	/// AudioSource object, which is destroyed when the clip ends.
	/// </summary>
	[CreateAssetMenu(menuName="SolreVio/Audio/Sound")]
	public class Sound : ScriptableObject {
		/// <summary>
		/// Plays without position, heard the same everywhere.
		/// </summary>
		public void Play() {
			PlayClip(Vector3.zero,false,1,1);
		}

		public void Play(float volumeMod,float pitchMod) {
			PlayClip(Vector3.zero,false,volumeMod,pitchMod);
		}

		/// <summary>
		/// Plays fully 3D at the position.
		/// </summary>
		public void Play(Vector3 position,float volumeMod,float pitchMod) {
			PlayClip(position,true,volumeMod,pitchMod);
		}

		/// <summary>
		/// With no clip to play, only a warning is logged.
		/// </summary>
		protected void PlayClip(Vector3 position,bool spatial,float volumeMod,float pitchMod) {
			AudioClip clip=_clips.Count>0 ? _clips[Random.Range(0,_clips.Count)] : null;
			if (clip==null) {
				Debug.LogWarning("Sound "+name+" has no clip to play!");
				return;
			}

			GameObject soundObject=new GameObject("Sound "+name);
			soundObject.transform.position=position;

			float pitch=_pitch*pitchMod;
			AudioSource source=soundObject.AddComponent<AudioSource>();
			source.clip=clip;
			source.volume=_volume*volumeMod;
			source.pitch=pitch;
			source.spatialBlend=spatial ? 1 : 0;
			source.Play();

			// Pitch scales the playback speed, e.g. a 2 second clip at pitch 2 ends after 1 second.
			Destroy(soundObject,clip.length/Mathf.Abs(pitch));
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

		#endregion
	}
}
