namespace UtilityCollection {
	using UnityEngine;

	/// <summary>
	/// A settings asset of which the game uses one. The first one to wake records itself; with none
	/// given, reading instance makes one carrying the field defaults.
	/// </summary>
	public abstract class SingletonConfig<T> : ScriptableObject where T : SingletonConfig<T> {
		public static T instance {
			get {
				if (_instance==null) {
					// OnEnable of the new one records it.
					_instance=CreateInstance<T>();
				}
				return _instance;
			}
		}

		protected virtual void OnEnable() {
			if (_instance==null) {
				_instance=(T)this;
			}
		}

		#region - DATA -

		/// <summary>
		/// A destroyed asset compares equal to null, so a new one is found or made after it.
		/// </summary>
		protected static T _instance;

		#endregion
	}
}
