namespace SolreVio.SoundControl {
	using UnityEngine;
	using UnityEngine.Audio;
	using UnityEngine.Events;
	using UtilityCollection;

	/// <summary>
	/// Shared settings asset read through MusicManager.config for fallback fade time and output
	/// group.
	/// </summary>
	public class MusicConfig : SingletonConfig<MusicConfig> {
		/// <summary> Time to complete a crossfade between two music tracks </summary>
		public float defaultCrossfadeTime => _defaultCrossfadeTime;
		/// <summary>
		/// Used only when a track has no output group of its own; null sends audio straight to the
		/// listener.
		/// </summary>
		public AudioMixerGroup musicOutput => _musicOutput;

		#region - DATA -

		[Header("Music Configuration")]
		/// <summary> Time to complete a crossfade between two music tracks </summary>
		[SerializeField]
		[Tooltip("Time to complete a crossfade between two music tracks")]
		protected float _defaultCrossfadeTime = 2;
		/// <summary> Set whether the music should play through an Audio Mixer first or directly to the Audio Listeners. </summary>
		[SerializeField]
		[Tooltip("Set whether the music should play through an Audio Mixer first or directly to the Audio Listeners.")]
		protected AudioMixerGroup _musicOutput;

		#endregion
	}
}
