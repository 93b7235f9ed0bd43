/*
 * Serializable fade-duration choice: the default option gives -1, which players treat as "use my
 * configured default"; instant gives 0, custom gives the stored seconds.
 */
namespace SolreVio.SoundControl {
	using System;
	using UnityEngine;

	[Serializable]
	public class MusicCrossFadeTime {
		public MusicCrossFadeTimeType type;
		public float value => type==MusicCrossFadeTimeType.defaultValue ? -1 : type==MusicCrossFadeTimeType.customValue ? _value : type==MusicCrossFadeTimeType.instant ? 0 : -1;

		#region - DATA -

		[SerializeField]
		protected float _value = 1;

		#endregion
	}

	public enum MusicCrossFadeTimeType {
		defaultValue,
		customValue,
		instant
	}
}
