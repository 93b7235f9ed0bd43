/*
 * Per-track layer queries and changes, each routed to the MusicTrackPlayer currently holding that
 * track; a track that is not playing reports no active layers.
 */
namespace SolreVio.SoundControl {
	using System.Collections.Generic;
	using UnityEngine;
	using UtilityCollection;

	public partial class MusicManager {
		public static bool GetMusicLayerActive(MusicTrack track,int layer) {
			return instance.GetMusicLayerActiveInternal(track,layer);
		}

		protected bool GetMusicLayerActiveInternal(MusicTrack track,int layer) {
			MusicTrackPlayer player=GetPlayerWithTrack(track);
			if (player==null) { return false; }
			return player.GetMusicLayerActive(layer);
		}

		public static void SetMusicLayer(MusicTrack track,int layer,bool active,MusicCrossFadeTime crossFadeTime = null) {
			instance.SetMusicLayerInternal(track,layer,active,crossFadeTime);
		}

		protected void SetMusicLayerInternal(MusicTrack track,int layer,bool active,MusicCrossFadeTime crossFadeTime = null) {
			MusicTrackPlayer player=GetPlayerWithTrack(track);
			if (player==null) {
				// A track not yet playing is first started with its default layers, and then the
				// requested layer change is applied to that new player.
				player=PlayMusicInternal(track,track.defaultActiveLayers,crossFadeTime);
			}
			player.SetMusicLayer(layer,active,crossFadeTime);
		}

		public static void SetMusicLayerFill(MusicTrack track,int layer,MusicCrossFadeTime crossFadeTime = null) {
			instance.SetMusicLayerFillInternal(track,layer,crossFadeTime);
		}

		protected void SetMusicLayerFillInternal(MusicTrack track,int layer,MusicCrossFadeTime crossFadeTime = null) {
			MusicTrackPlayer player=GetPlayerWithTrack(track);
			if (player==null) {
				List<bool> fillLayers=new List<bool>();
				if (!track.singleLayer) {
					for (int i=0;i<track.musicLayers.Count;i++) {
						// Layers up to and including the given index start active, e.g. layer 1 on
						// a three-layer track gives true, true, false; single-layer tracks get an
						// empty list.
						fillLayers.Add(i<=layer);
					}
				}

				PlayMusicInternal(track,fillLayers,crossFadeTime);
				return;
			}
			player.SetMusicLayerFill(layer,crossFadeTime);
		}
	}
}
