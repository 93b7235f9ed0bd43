/*
 * Finds MusicTrackPlayer slots either by depth or by the track they currently play.
 */
namespace SolreVio.SoundControl {
	using UnityEngine;
	using UtilityCollection;

	public partial class MusicManager {
		public static MusicTrackPlayer GetPlayerWithDepth(int depth) {
			return instance.GetPlayerWithDepthInternal(depth);
		}

		protected MusicTrackPlayer GetPlayerWithDepthInternal(int depth) {
			MusicTrackPlayer unusedPlayer=null;
			for (int i=0;i<musicTrackPlayers.Count;i++) {
				if (musicTrackPlayers[i].depth==depth) {
					return musicTrackPlayers[i];
				} else if (!musicTrackPlayers[i].inUse) {
					unusedPlayer=musicTrackPlayers[i];
				}
			}

			if (unusedPlayer==null) {
				// The new slot is stored so later lookups by depth find it.
				unusedPlayer=new MusicTrackPlayer(depth,this);
				musicTrackPlayers.Add(unusedPlayer);
			}

			return unusedPlayer;
		}

		public static MusicTrackPlayer GetPlayerWithTrack(MusicTrack track) {
			return instance.GetPlayerWithTrackInternal(track);
		}

		protected MusicTrackPlayer GetPlayerWithTrackInternal(MusicTrack track) {
			for (int i=0;i<musicTrackPlayers.Count;i++) {
				if (musicTrackPlayers[i].activeTrack==track) {
					return musicTrackPlayers[i];
				}
			}
			return null;
		}
	}
}
