/*
 * Pools MusicPlayer objects under the manager: an inactive one is reactivated and reused,
 * otherwise a new child GameObject with a MusicPlayer is created and kept.
 */
namespace SolreVio.SoundControl {
	using UnityEngine;
	using UtilityCollection;

	public partial class MusicManager {
		public MusicPlayer GetMusicPlayer() {
			for (int i=0;i<musicPlayers.Count;i++) {
				if (!musicPlayers[i].gameObject.activeSelf) {
					musicPlayers[i].gameObject.SetActive(true);
					return musicPlayers[i];
				}
			}
			MusicPlayer player=new GameObject("MusicPlayer") {
				transform = {
					parent=transform
				}
			}.AddComponent<MusicPlayer>();
			musicPlayers.Add(player);
			return player;
		}
	}
}
