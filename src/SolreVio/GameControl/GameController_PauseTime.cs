using UnityEngine;

namespace SolreVio.GameControl
{
public class GameController_PauseTime : MonoBehaviour
{
    public float toZeroSpeed;
    public float toNormalSpeed;

    protected float originalTimeScale;

    private void Awake ()
    {
        GameController.onPauseGame += PauseGame;
        // Uses onUnpausedGame, so time resumes only after every unpause confirm.
        GameController.onUnpausedGame += UnpauseGame;
    }

    private void OnDestroy ()
    {
        GameController.onPauseGame -= PauseGame;
        GameController.onUnpausedGame -= UnpauseGame;
    }

    protected void PauseGame ()
    {
        Debug.Log("What the fuck");
        // Stores the scale in effect at pause (the one a running morph heads for), so unpausing
        // restores that value rather than 1.
        originalTimeScale = TimeMorpher.targetScale;
        TimeMorpher.MorphTimeScale(0f, toZeroSpeed);
    }

    protected void UnpauseGame ()
    {
        TimeMorpher.MorphTimeScale(originalTimeScale, toNormalSpeed);
    }
}
}
