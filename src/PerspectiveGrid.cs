using SolreVio;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Take in an object snap position and convert them to distinct grid coordinates in references them on a perspective grid
/// </summary>
public class PerspectiveGrid : SingletonBehaviour<PerspectiveGrid> {
    
    [SerializeField]
    private float size = 1f;
    [SerializeField]
    private int xDimension = 40;
    [SerializeField]
    private int zDimension = 40;

    private bool[,] coordinates;
    private List<SnappableObject> snappedObjects;

    private const float gridOffset = 0.5f;

    /// <summary>
    /// Awake creates the list that the snap methods rely on.
    /// </summary>
    private void Awake() {
        snappedObjects = new List<SnappableObject>();
    }

    /// <summary>
    /// Rounds to the nearest multiple of size relative to the grid origin on all three axes.
    /// Example: size 1, origin 0, x 2.6 gives 3.
    /// </summary>
    public Vector3 GetNearestPointOnGrid(Vector3 position) {
        position -= transform.position;

        int xCount = Mathf.RoundToInt(position.x / size);
        int yCount = Mathf.RoundToInt(position.y / size);
        int zCount = Mathf.RoundToInt(position.z / size);

        return new Vector3(xCount * size, yCount * size, zCount * size) + transform.position;
    }

    private void OnDrawGizmos() {
        // The gizmo draws points shifted by half a cell, showing cell edges rather than centres.
        coordinates = new bool[xDimension - 1, zDimension - 1];

        Gizmos.color = Color.yellow;

        for (float x = 0; x <= xDimension; x += size) {
            for (float z = 0; z <= zDimension; z += size) {
                var point = GetNearestPointOnGrid(new Vector3(x, 0f, z));
                point.x -= gridOffset;
                point.z -= gridOffset;

                Gizmos.DrawSphere(point, 0.1f);
            }
        }
    }

    public Vector3 SnapObjectToGrid(Vector3 snapPoint) {
        return GetNearestPointOnGrid(snapPoint);
    }

    // given an object and a position, check if possible to snap the object onto the grid
    public bool SnapObject(SnappableObject obj, Vector3 pos) {
        // An object already snapped cannot snap again until it is unsnapped.
        if (snappedObjects.Contains(obj)) {
            return false;
        }
        // find the true nearest position
        var nearPos = GetNearestPointOnGrid(pos).WithY(0f);
        for (int i = 0; i < snappedObjects.Count; i++) {
            // One object per grid cell; an occupied cell refuses the snap.
            if (snappedObjects[i].gridPosition == nearPos) {
                return false;
            }
        }
        // no object snapped nearby, so snap
        obj.SnapSmoothTo(nearPos);
        snappedObjects.Add(obj);
        return true;
    }

    public void UnsnapObject(SnappableObject obj) {
        if (snappedObjects.Contains(obj)) {
            snappedObjects.Remove(obj);
        }
    }
}
