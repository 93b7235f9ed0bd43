using UnityEngine;

/// <summary>
/// Puts a character's front and back materials on the player's renderers.
/// </summary>
public class PlayerTextureController : MonoBehaviour {
    public Renderer frontRenderer;
    public Renderer backRenderer;

    public void ChangeCharacterTexture(CharacterData data) {
        frontRenderer.material = data.FrontTexture;
        backRenderer.material = data.BackTexture;
    }
}
