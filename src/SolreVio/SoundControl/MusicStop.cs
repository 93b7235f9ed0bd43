/*
 * Stops whatever plays at its depth with its crossfade setting, on Awake when stopOnAwake is set
 * or whenever StopMusic is called.
 */
namespace SolreVio.SoundControl {
	using UnityEngine;

	public class MusicStop : MonoBehaviour {
		public int depth;
		public MusicCrossFadeTime crossFadeTime;
		public bool stopOnAwake = true;

		private void Awake() {
			if (stopOnAwake) {
				StopMusic();
			}
		}

		public void StopMusic() {
			MusicManager.StopMusic(depth,crossFadeTime);
		}
	}
}
