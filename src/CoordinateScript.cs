/*
 * Holds whole-number X and Z coordinates for the object, set from its world position on request.
 */
using UnityEngine;

public class CoordinateScript : MonoBehaviour {

    [SerializeField]
    private Coordinates baseCoordinates;
    /// <summary>
    /// Because Coordinates is a struct, this returns a copy, and changing that copy leaves the
    /// stored value alone.
    /// </summary>
    public Coordinates BaseCoordinates {
        get { return baseCoordinates; }
    }

    // stores the current position rounded up to whole coordinates
    public void UpdateCoordinates() {
        baseCoordinates.Xcoordinate = Mathf.CeilToInt(transform.position.x);
        baseCoordinates.Zcoordinate = Mathf.CeilToInt(transform.position.z);
    }

    public struct Coordinates {
        [SerializeField]
        public int Xcoordinate;
        [SerializeField]
        public int Zcoordinate;
    }
}
