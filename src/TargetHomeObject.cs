/*
 * Connects a carryable, snappable target object to the ObjectiveManager. Pickup and release show
 * and hide objective highlights for the carrier's team, grid snap and release are forwarded, and
 * while carried the object draws a line to the closest matching objective. Claims by a team go to
 * its ScoringObject and trigger success or fail effects.
 */
using UnityEngine;
using SolreVio;
using SolreVio.ObjectEffects;

public class TargetHomeObject : MonoBehaviour {
    private PickupableObject _pickup;
    public PickupableObject pickup { get { return this.GetComponentCached(ref _pickup); } }

    private SnappableObject _snap;
    public SnappableObject snap { get { return this.GetComponentCached(ref _snap); } }

    private ScoringObject _scoring;
    public ScoringObject scoring { get { return this.GetComponentCached(ref _scoring); } }

    public TargetLine linePrefab; 
    private TargetLine lineInstance;

    private EffectController effects;

    /// <summary>
    /// Team of the last carrier, captured at pickup and used for highlights and the line until the
    /// next pickup.
    /// </summary>
    private PlayerTeam lastTeam;

    private void Awake () {
        // Requires PickupableObject and SnappableObject on this object, since the subscriptions
        // have no null checks.
        pickup.onPickup += PickedUp;
        pickup.onRelease += Released;

        snap.onSnap += SnappedToGrid;
        snap.onRelease += ReleasedFromGrid;

        effects = gameObject.GetComponentInParent<EffectController>();
    }

    private void OnDestroy () {
        ObjectiveManager.instance.RemoveInstance(this);
    }

    private void PickedUp (PlayerCarryController player) {
        lastTeam = pickup.carryingPlayer.player.Team.team;
        ObjectiveManager.instance.ShowHighlights(this, lastTeam);
    }

    private void Released () {
        ObjectiveManager.instance.HideHighlights(this, lastTeam);
        EndDrawLine();
    }

    private void SnappedToGrid (Vector2 gridPos) {
        ObjectiveManager.instance.InstanceSnappedOntoGrid(this);
    }

    private void ReleasedFromGrid () {
        ObjectiveManager.instance.InstanceReleasedFromGrid(this);
    }

    private void Update () {
        // The closest objective is looked up every frame while carried, so the line follows the
        // nearest match as the player moves.
        if (pickup.carryingPlayer != null && linePrefab != null) {
            Objective closestObjective = ObjectiveManager.instance.GetClosestObjective(this, lastTeam);
            if (closestObjective != null) {
                DrawLine(closestObjective);
            } else if (lineInstance != null) {
                EndDrawLine();
            }
        }
    }

    private void DrawLine (Objective other) {
        if (lineInstance == null) {
            lineInstance = Instantiate(linePrefab);
        }

        // A single line instance is reused and retargeted on each call.
        lineInstance.SetObjects(other.transform, transform, lastTeam.teamColor);
    }

    private void EndDrawLine () {
        if (lineInstance != null) {
            Destroy(lineInstance.gameObject);
            lineInstance = null;
        }
    }

    public void ClaimBy(PlayerTeam team) {
        scoring.ClaimBy(team);

        effects?.TriggerEffects("ET-ResultSuccess");
    }

    public void DropClaim(PlayerTeam team) {
        scoring.DropClaim(team);

        effects?.TriggerEffects("ET-ResultFail");
    }

    public void RotateToMatch (Quaternion rotation) {
        snap.SetRotation(rotation);
    }
}
