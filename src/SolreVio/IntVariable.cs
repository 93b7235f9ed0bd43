using UnityEngine;

namespace SolreVio
{
    /// <summary>
    /// Asset holding one int, shared by whatever references it (a mode setting, for example).
    /// </summary>
    [CreateAssetMenu(menuName = "SolreVio/IntVariable", fileName = "Int-New")]
    public class IntVariable : ScriptableObject
    {
        public int value;
    }
}
