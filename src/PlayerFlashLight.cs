/*
 * Toggles a light with matching on and off sounds, and turns it off whenever the parent carry
 * controller reports a pickup.
 */
using UnityEngine;
using SolreVio.SoundControl;

public class PlayerFlashLight : MonoBehaviour
{
    private PlayerCarryController carryController;

    public Light flashLight;

    public Sound soundFlashOn;
    public Sound soundFlashOff;

    private void Awake()
    {
        carryController = gameObject.GetComponentInParent<PlayerCarryController>();

        carryController.onPickedUp += StopFlashLight;
    }

    private void StopFlashLight(PickupableObject obj)
    {
        // Routed through ToggleFlashLight so the off sound plays; a light that is already off
        // stays off silently.
        if (flashLight.enabled)
        {
            ToggleFlashLight();
        }
    }

    public void ToggleFlashLight()
    {
        flashLight.enabled = !flashLight.enabled;
        if (flashLight.enabled)
        {
            soundFlashOn.Play();
        }
        else
        {
            soundFlashOff.Play();
        }
    }
}
