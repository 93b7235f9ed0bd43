/*
 * Starts and stops tracks by routing them to the MusicTrackPlayer slot for their depth.
 */
namespace SolreVio.SoundControl {
	using System.Collections.Generic;
	using UnityEngine;
	using UtilityCollection;

	public partial class MusicManager {
		public static MusicTrackPlayer PlayMusic(MusicTrack track,List<bool> activeLayers,MusicCrossFadeTime crossFadeTime = null) {
			return instance.PlayMusicInternal(track,activeLayers,crossFadeTime);
		}

		protected MusicTrackPlayer PlayMusicInternal(MusicTrack track,List<bool> activeLayers,MusicCrossFadeTime crossFadeTime = null) {
			// Reuses the slot for this depth, or an idle or new one; its PlayMusic then fades out
			// any other track that slot held.
			MusicTrackPlayer player=GetPlayerWithDepth(track.depth);
			player.PlayMusic(track,activeLayers,crossFadeTime);
			return player;
		}

		public static void StopMusic(MusicTrack track,MusicCrossFadeTime crossFadeTime = null) {
			for (int i=0;i<instance.musicTrackPlayers.Count;i++) {
				if (instance.musicTrackPlayers[i].activeTrack==track) {
					instance.musicTrackPlayers[i].StopMusic(crossFadeTime);
				}
			}
		}

		public static void StopMusic(int depth,MusicCrossFadeTime crossFadeTime = null) {
			// With no slot at this depth, an idle or newly created one is returned, and stopping
			// it has nothing to fade.
			GetPlayerWithDepth(depth).StopMusic(crossFadeTime);
		}
	}
}
