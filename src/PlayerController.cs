/*
 * Turns a player's input calls into actions on the player's own and child components. Every action
 * except TogglePause is ignored unless GameplayController.instance.isPlaying is true. Most buttons
 * depend on whether Carry holds an object: interact drops or interacts, special throws or toggles
 * the flashlight, and utility and dash rotate the held object in opposite directions or else open
 * the map and dash. Awake caches the components, Start registers this character under its input's
 * PlayerKey, and OnDestroy unregisters it.
 */
using UnityEngine;
using SolreVio;
using Rewired;
using SolreVio.GameControl;

public class PlayerController : MonoBehaviour
{
    public PlayerInteractController Interaction
    {
        get; private set;
    }

    public PlayerCarryController Carry
    {
        get; private set;
    }

    public PlayerMovement Movement
    {
        get; private set;
    }

    public PlayerFlashLight Flashlight
    {
        get; private set;
    }

    public PlayerTeamController Team
    {
        get; private set;
    }

    public PlayerInput Input
    {
        get; private set;
    }

    public PlayerTextureController Texture
    {
        get; private set;
    }

    private void Awake()
    {
        Interaction = GetComponent<PlayerInteractController>();
        Carry = GetComponent<PlayerCarryController>();
        Movement = GetComponent<PlayerMovement>();
        Flashlight = GetComponentInChildren<PlayerFlashLight>();
        Team = GetComponentInChildren<PlayerTeamController>();
        Input = GetComponent<PlayerInput>();
        Texture = GetComponent<PlayerTextureController>();

        // Subscribed here and removed in OnDestroy, so the static event does not outlive this object.
        GameController.onEndGame += StopMotions;
    }

    private void Start()
    {
        // By Start, Awake has cached Input, whose PlayerKey is the registration key.
        PlayerManager.instance.RegisterPlayerCharacter(Input.PlayerKey, this);
    }

    private void OnDestroy()
    {
        GameController.onEndGame -= StopMotions;
        // Guarded because Unity does not order destruction at scene unload, so the manager may be
        // gone first.
        if (PlayerManager.instance != null)
        {
            PlayerManager.instance.UnregisterPlayerCharacter(Input.PlayerKey);
        }
    }

    public void InteractInput()
    {
        if (!GameplayController.instance.isPlaying)
        {
            return;
        }

        if (Carry.heldObject == null)
        {
            Interaction.AttemptInteract();
        }
        else
        {
            Carry.DropObject();
        }
    }

    public void SpecialInteract()
    {
        if (!GameplayController.instance.isPlaying)
        {
            return;
        }

        if (Carry.heldObject != null)
        {
            Carry.ThrowObject();
        }
        else
        {
            Flashlight.ToggleFlashLight();
        }
    }

    public void UtilityInteractStart()
    {
        if (!GameplayController.instance.isPlaying)
        {
            return;
        }

        if (Carry.heldObject != null)
        {
            // The held object turns by +1 here and by -1 in Dash, so the two buttons rotate it
            // opposite ways.
            Carry.RotateObject(1f);
        }
        else
        {
            // Movement stays disabled until UtilityInteractEnd re-enables it on release.
            Movement.SetMoveFlag(false);
            ObjectiveManager.instance.OpenMap(this);
        }
    }

    public void UtilityInteractEnd()
    {
        if (!GameplayController.instance.isPlaying)
        {
            return;
        }

        // Runs whichever branch the start took, so releasing after a rotation also re-enables
        // movement and calls CloseMap.
        Movement.SetMoveFlag(true);
        ObjectiveManager.instance.CloseMap(this);
    }

    public void UpdateMovementVector(float x, float z)
    {
        if (!GameplayController.instance.isPlaying)
        {
            return;
        }

        Movement.UpdateMovementVector(x, z);
    }
    
    public void UpdateDirectionVector(Vector3 moveVector)
    {
        if (!GameplayController.instance.isPlaying)
        {
            return;
        }

        Movement.UpdateDirectionVector(moveVector);
    }

    public void Dash()
    {
        if (!GameplayController.instance.isPlaying)
        {
            return;
        }

        if (Carry.heldObject != null)
        {
            Carry.RotateObject(-1f);
        }
        else
        {
            Movement.Dash();
        }
    }

    public void TogglePause()
    {
        // Not gated on isPlaying, so pause can be toggled at any time.
        GameplayController.instance.paused = !GameplayController.instance.paused;
    }

    private void StopMotions()
    {
        // Calls Movement directly, skipping the isPlaying gate, so motion is zeroed and the map
        // closed when the game ends.
        Movement.UpdateMovementVector(0f, 0f);
        ObjectiveManager.instance.CloseMap(this);
    }
}
