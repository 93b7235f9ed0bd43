namespace UtilityCollection {
	/// <summary>
	/// A SolreVio.Singleton with a settings asset of type C, read through config, kept across scene
	/// loads.
	/// </summary>
	public abstract class Singleton<T,C> : SolreVio.Singleton<T> where T : Singleton<T,C> where C : SingletonConfig<C> {
		public static C config => SingletonConfig<C>.instance;

		protected override void Setup() {
			DontDestroyOnLoad(gameObject);
			base.Setup();
		}
	}
}
