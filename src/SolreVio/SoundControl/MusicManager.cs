/*
 * Singleton holding the shared lists of depth slots and pooled audio players; Setup creates both
 * lists before the base setup runs, so lookups can use them.
 */
namespace SolreVio.SoundControl {
	using System.Collections.Generic;
	using UnityEngine;
	using UtilityCollection;

	public partial class MusicManager : Singleton<MusicManager,MusicConfig> {
		#region Setup

		protected override void Setup() {
			musicTrackPlayers=new List<MusicTrackPlayer>();
			musicPlayers=new List<MusicPlayer>();

			base.Setup();
		}

		#endregion

		#region - DATA -

		protected List<MusicTrackPlayer> musicTrackPlayers;
		protected List<MusicPlayer> musicPlayers;

		#endregion
	}
}
