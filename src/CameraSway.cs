/*
 * Each frame advances the sway value and applies it as the local Y rotation angle.
 */
using SolreVio;
using UnityEngine;

public class CameraSway : MonoBehaviour {

    public SinusValue sway;

    private void Update() {
        sway.Update();

        Vector3 newRotation = transform.localEulerAngles;
        newRotation.y = sway.value;
        transform.localEulerAngles = newRotation;
    }
}
