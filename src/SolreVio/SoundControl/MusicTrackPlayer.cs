/*
 * Holds one depth slot: the active track and the MusicPlayers it owns, one per layer. Switching
 * tracks starts players for the new track and fades out the rest with the same crossfade. Each
 * fading player removes itself through RemovePlayer when it finishes, so the slot stays in use
 * until all have finished.
 */
namespace SolreVio.SoundControl {
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	[Serializable]
	public class MusicTrackPlayer {
		protected MusicManager musicManager;
		public int depth { get; protected set; }
		public MusicTrack activeTrack { get; protected set; }
		public List<MusicPlayer> players { get; protected set; }
		/// <summary>
		/// A slot still counts as in use while players fade out, so depth lookups won't recycle it
		/// mid-fade.
		/// </summary>
		public bool inUse => activeTrack!=null || players.Count>0;

		public MusicTrackPlayer(int depth,MusicManager musicManager) {
			this.depth=depth;
			this.musicManager=musicManager;
			players=new List<MusicPlayer>();
		}

		public void PlayMusic(MusicTrack track,List<bool> activeLayers,MusicCrossFadeTime crossFadeTime = null) {
			depth=track.depth;

			// Replaying the active track without explicit layers changes nothing; passing a layer
			// list reapplies the layer states.
			if (activeTrack==track && activeLayers==null) { return; }
			
			if (activeLayers==null) {
				activeLayers=track.defaultActiveLayers;
			}

			activeTrack=track;
			// Players still holding this track, e.g. when switching back during a fade-out, are
			// reused so their clips continue instead of restarting.
			List<MusicPlayer> trackPlayers=new List<MusicPlayer>();
			for (int i=0;i<players.Count;i++) {
				if (players[i].track==activeTrack) {
					trackPlayers.Add(players[i]);
				}
			}

			int requiredPlayers = activeTrack.singleLayer ? 1 : activeTrack.musicLayers.Count;
			while (trackPlayers.Count<requiredPlayers) {
				MusicPlayer newPlayer=musicManager.GetMusicPlayer();
				trackPlayers.Add(newPlayer);
				players.Add(newPlayer);
			}

			for (int i=0;i<trackPlayers.Count;i++) {
				// For a multi-layer track, activeLayers needs an entry for every layer.
				bool startActive = activeTrack.singleLayer || activeLayers[i];
				trackPlayers[i].Play(activeTrack,i,startActive,crossFadeTime);
			}

			// The loop runs backwards because an instant stop calls RemovePlayer immediately,
			// which removes entries from players during the loop.
			for (int i=players.Count-1;i>=0;i--) {
				if (players[i].track!=activeTrack) {
					players[i].Stop(RemovePlayer,crossFadeTime);
				}
			}
		}

		public bool GetMusicLayerActive(int layer) {
			// For single-layer tracks every layer index reports whether the player is in use; an idle
			// player has no active layers.
			if (activeTrack==null) { return false; }
			if (activeTrack.singleLayer) {
				return inUse;
			}

			for (int i=0;i<players.Count;i++) {
				if (players[i].track==activeTrack && players[i].musicLayer==layer) {
					return players[i].layerActive;
				}
			}

			return false;
		}

		/// <summary>
		/// Unknown layer indexes, single-layer tracks and an idle player are ignored.
		/// </summary>
		public void SetMusicLayer(int layer,bool active,MusicCrossFadeTime crossFadeTime = null) {
			if (activeTrack==null || activeTrack.singleLayer) {
				return;
			}

			for (int i=0;i<players.Count;i++) {
				if (players[i].track==activeTrack && players[i].musicLayer==layer) {
					players[i].SetLayerActive(active,crossFadeTime);
					return;
				}
			}
		}

		public void SetMusicLayerFill(int layer,MusicCrossFadeTime crossFadeTime = null) {
			if (activeTrack==null || activeTrack.singleLayer) {
				return;
			}

			for (int i=0;i<players.Count;i++) {
				if (players[i].track==activeTrack) {
					players[i].SetLayerActive(players[i].musicLayer<=layer,crossFadeTime);
				}
			}
		}

		public void StopMusic(MusicCrossFadeTime crossFadeTime = null) {
			activeTrack=null;
			for (int i=players.Count-1;i>=0;i--) {
				players[i].Stop(RemovePlayer,crossFadeTime);
			}
		}

		protected void RemovePlayer(MusicPlayer player) {
			players.Remove(player);
		}
	}
}
