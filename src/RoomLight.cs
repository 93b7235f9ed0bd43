using System;
using UnityEngine;

/// <summary>
/// Switches all lights of a room together and tells listeners the new state.
/// </summary>
public class RoomLight : MonoBehaviour {
    public event Action<bool> onLightToggle = (bool a) => { };

    public bool lightsOn = true;

    private Light[] lights;

    private void Awake() {
        // Inactive lights are included, so every light of the room follows the state.
        lights = GetComponentsInChildren<Light>(true);
        SetLights();
    }

    public void ToggleLight() {
        lightsOn = !lightsOn;
        SetLights();
        onLightToggle(lightsOn);
    }

    private void SetLights() {
        for (int i = 0; i < lights.Length; i++) {
            lights[i].enabled = lightsOn;
        }
    }
}
