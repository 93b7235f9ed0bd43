/*
 * Moves the object to the nearest point of the scene's PerspectiveGrid, resets its rotation, then
 * stores the rounded coordinates. The first Update does this automatically, and SnapMe can also be
 * called directly.
 */
using SolreVio;
using UnityEngine;

// Use this attribute to guarantee that CoordinateScript component will always be present 
[RequireComponent(typeof(CoordinateScript))]
public class SnapScript : MonoBehaviour {
    private bool snapPending;
    private PerspectiveGrid myGrid;
    private CoordinateScript coordinateScript;

    private void Awake() {
        snapPending = true;
        myGrid = FindObjectOfType<PerspectiveGrid>();
        coordinateScript = GetComponent<CoordinateScript>();
    }

    private void Update() {
        if (snapPending) {
            SnapMe();
        }
    }

    public void SnapMe() {
        transform.SetPositionAndRotation(myGrid.SnapObjectToGrid(transform.position), Quaternion.identity);
        snapPending = false;

        coordinateScript.UpdateCoordinates();
    }
}
