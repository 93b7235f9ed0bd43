using UnityEngine;
using SolreVio;

/// <summary>
/// A coloured line between two objects that follows them while both exist.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class TargetLine : MonoBehaviour {
    private LineRenderer _line;
    private LineRenderer line { get { return this.GetComponentCached(ref _line); } }

    private Transform from;
    private Transform to;

    public void SetObjects(Transform from, Transform to, Color color) {
        this.from = from;
        this.to = to;

        line.positionCount = 2;
        line.startColor = color;
        line.endColor = color;
        UpdatePositions();
    }

    private void LateUpdate() {
        // Keeps the last positions once either end is gone.
        if (from != null && to != null) {
            UpdatePositions();
        }
    }

    private void UpdatePositions() {
        line.SetPosition(0, from.position);
        line.SetPosition(1, to.position);
    }
}
