/*
 * An asset holding one GameObject reference, creatable from the Assets menu.
 */
using UnityEngine;

[CreateAssetMenu]
public class GameObjectVariable : ScriptableObject
{
    [SerializeField]
    public GameObject PlacableObject;
}
