using UnityEngine;

namespace SolreVio
{
    /// <summary>
    /// A component of which one copy serves its scene. Reading instance finds the live one, or one
    /// in the scene, or makes a new GameObject named after T.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        private static T _instance;

        public static T instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();

                    if (_instance == null)
                    {
                        // Awake runs inside AddComponent, so the new one records itself and is set up
                        // before it is handed out.
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }

                return _instance;
            }
        }

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = (T)this;
            }

            Setup();
        }

        /// <summary>
        /// Runs once, when this wakes. Subclasses add their parts first and call base.Setup() last,
        /// so every ISingletonComponent on the GameObject is set up, those just added included.
        /// </summary>
        protected virtual void Setup()
        {
            ISingletonComponent[] components = GetComponents<ISingletonComponent>();

            for (int i = 0; i < components.Length; i++)
            {
                components[i].Setup();
            }
        }
    }

    /// <summary>
    /// A part on a Singleton's GameObject that the Singleton sets up when it wakes.
    /// </summary>
    public interface ISingletonComponent
    {
        void Setup();
    }
}
