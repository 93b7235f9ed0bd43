using UnityEngine;

namespace SolreVio
{
    /// <summary>
    /// A behaviour placed once in a scene and reached through the static instance. It is looked up
    /// in the scene whenever the one remembered is gone, and is null when the scene has none.
    /// </summary>
    public abstract class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
    {
        private static T _instance;

        public static T instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }

                return _instance;
            }
        }
    }
}
