/*
 * Each frame after movement, points this object's forward axis at the main camera.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {
    private void LateUpdate () {
        transform.rotation = Quaternion.LookRotation(Camera.main.transform.position - transform.position);
    }
}
