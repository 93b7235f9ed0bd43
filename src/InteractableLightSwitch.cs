using SolreVio;
using SolreVio.SoundControl;
using UnityEngine;

/// <summary>
/// A switch that toggles the lights of the room containing it and tilts to show the state.
/// </summary>
public class InteractableLightSwitch : InteractableListener {

    // on parent room, we will connect a light instance. when switching this switch, toggle the lights in that instance
    private RoomLight switchLight;
    public float switchAngle = 45f;

    public Sound soundSwitchOn;
    public Sound soundSwitchOff;

    public Transform pivot;
    public LerpMoveValue pivotSpeed;

    public Sprite iconOn;
    public Sprite iconOff;
    public SpriteRenderer iconRender;

    protected override void Awake() {
        base.Awake();
        // get our reference
        switchLight = gameObject.GetComponentInParent<RoomLight>();
    }

    private void Start() {
        iconRender.sprite = switchLight.lightsOn ? iconOn : iconOff;
    }

    // when interacted with, toggle the parent room's light for on or off
    protected override void Interact(PlayerInteractController player) {
        switchLight.ToggleLight();

        // Reads the state after toggling, so the sound matches the new state.
        if (switchLight.lightsOn) {
            soundSwitchOn.Play();
        } else {
            soundSwitchOff.Play();
        }

        // update the sign thingy
        iconRender.sprite = switchLight.lightsOn ? iconOn : iconOff;
    }

    private void Update() {
        // Lights on tilts to negative switchAngle and lights off to positive.
        Quaternion targetRotation = Quaternion.Euler(switchLight.lightsOn ? -switchAngle : switchAngle, 0, 0);
        pivot.localRotation = pivotSpeed.Move(pivot.localRotation, targetRotation);
    }
}
