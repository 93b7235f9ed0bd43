/*
 * Plays its track with its crossfade setting, on Awake when playOnAwake is set or whenever
 * PlayMusic is called.
 */
namespace SolreVio.SoundControl {
	using UnityEngine;

	public class MusicPlay : MonoBehaviour {
		public MusicTrack track;
		public MusicCrossFadeTime crossFadeTime;
		public bool playOnAwake = true;

		private void Awake() {
			if (playOnAwake) {
				PlayMusic();
			}
		}

		public void PlayMusic() {
			track.Play(crossFadeTime);
		}
	}
}
