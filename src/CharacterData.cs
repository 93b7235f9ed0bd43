/*
 * Editor-created asset pairing an integer id with two materials and four sprites for one
 * character's visuals.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CharacterData", menuName = "Data/Character", order = 1)]
public class CharacterData : ScriptableObject
{
    public int Id;
    public Material FrontTexture;
    public Material BackTexture;
    public Sprite SelectionSprite;
    public Sprite HUDIcon;
    public Sprite lossSprite;
    public Sprite winSprite;
}
