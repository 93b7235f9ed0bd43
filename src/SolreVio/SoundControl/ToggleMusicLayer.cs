namespace SolreVio.SoundControl {
	using UnityEngine;

	public class ToggleMusicLayer : MonoBehaviour {
		public MusicTrack track;
		public MusicCrossFadeTime crossFadeTime;
		public int depth;

		public void ToggleMusic() {
			if (track!=null) {
				// With a track set, the depth field is ignored and only layer 1 is toggled; that
				// call starts the track first if it is not playing.
				track.SetMusicLayer(1,!track.GetMusicLayerActive(1),crossFadeTime);
				return;
			}

			// Looking up by depth may hand back an idle or newly created player with no active track,
			// which has no layers to toggle.
			MusicTrackPlayer player=MusicManager.GetPlayerWithDepth(depth);
			if (player.activeTrack!=null) {
				player.SetMusicLayer(1,!player.GetMusicLayerActive(1),crossFadeTime);
			}
		}
	}
}
