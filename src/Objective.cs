using SolreVio;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A goal spot for one team: snaps to the room grid, spawns its matching object on the sidewalk,
/// and grows a highlight copy of that object while it is wanted, visible and unfilled.
/// </summary>
public class Objective : MonoBehaviour {
    
    public ObjectiveTeamContainer team { get; private set; }

    private RoomLight roomLight;

    public bool visible { get; private set; }

    public TargetHomeObject targetObject;

    public RandomFloat showDelay;
    private TimerValue showTimer;

    public OverGrowValue grow;
    private float size;

    private bool highlightByPrefab;
    private bool highlightByTeam;

    private TargetHomeObject snappedObject;

    private Vector2 gridPos;

    private List<MeshRenderer> childRenderers;

    private bool showingRenders;

    private void Awake() {
        // assign references
        team = gameObject.GetComponentInParent<ObjectiveTeamContainer>();
        // The manager instance must already exist when this Awake runs.
        ObjectiveManager.instance.RegisterObjective(this);
        if (targetObject == null) {
            Debug.LogWarning("Objective " + gameObject.name + " has no target object set!");
        }

        // find out if we're inside a room, and if so follow its lights for visibility
        roomLight = gameObject.GetComponentInParent<RoomLight>();
        // Without a parent room the objective is always visible and never toggled.
        if (roomLight != null) {
            // subscribe to room for lights on/off changes
            roomLight.onLightToggle += VisibilityToggle;
            visible = roomLight.lightsOn;
        } else {
            // always visible
            visible = true;
        }
        // snap me to a grid position
        SnapMe();

        // create child renderer objects
        CreateChildren();

        // spawn a target home object
        SpawnTargetObject();

        // setup grow
        transform.localScale = Vector3.zero;
        size = 0f;
        // Starts at scale zero and not growing, so the first CheckGrow decides whether it appears.
        grow.grow = false;
        showTimer = new TimerValue();
    }

    private void OnDestroy() {
        // unregister from the manager
        ObjectiveManager.instance.UnregisterObjective(this);
        // and stop following the room's lights
        if (roomLight != null) {
            roomLight.onLightToggle -= VisibilityToggle;
        }
    }

    // event for light switching on/off
    private void VisibilityToggle(bool visible) {
        this.visible = visible;
        CheckGrow();
    }



    // ROOM PLACEMENT

    // snaps this objective to the nearest grid position
    private void SnapMe() {
        // get nearest point on grid
        gridPos = PerspectiveGrid.instance.GetNearestPointOnGrid(transform.position).XZ();
        // apply that, include any y axis position offset for this particular type (with no rotation)
        transform.position = new Vector3(gridPos.x, targetObject.snap.heightOffset, gridPos.y);
    }


    // rendering

    // instantiates child renderers so this can grow from miniature size
    private void CreateChildren() {
        // Each copy takes the child's local transform and mesh but uses the team highlight
        // material with no shadows, and starts disabled until CheckGrow shows it.
        childRenderers = new List<MeshRenderer>();
        foreach (MeshRenderer childRenderer in targetObject.GetComponentsInChildren<MeshRenderer>()) {
            GameObject newObj = new GameObject();
            newObj.transform.SetParent(transform);
            newObj.transform.localPosition = childRenderer.transform.localPosition;
            newObj.transform.localRotation = childRenderer.transform.localRotation;
            newObj.transform.localScale = childRenderer.transform.localScale;

            MeshRenderer newRenderer = newObj.AddComponent<MeshRenderer>();
            newRenderer.material = team.team.highlightMaterial;
            newRenderer.receiveShadows = false;
            newRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            newRenderer.enabled = false;
            childRenderers.Add(newRenderer);

            newObj.AddComponent<MeshFilter>().mesh = childRenderer.GetComponent<MeshFilter>().sharedMesh;
        }
    }


    // spawn an instance of the target home object on the sidewalk grid
    private void SpawnTargetObject() {
        SidewalkGridScript.instance.SpawnTargetObject(targetObject, team.team);
    }


    // sets whether to highlight by prefab
    public void SetHighlightByPrefab(bool show) {
        highlightByPrefab = show;
        CheckGrow();
    }

    // sets whether to highlight by team
    public void UpdateMap(bool show) {
        highlightByTeam = show;
        CheckGrow();
    }

    // check whether should be currently displayed
    private void CheckGrow() {
        // tell the grow to either grow or shrink
        grow.grow = (highlightByTeam || highlightByPrefab) && snappedObject == null && visible;
        // The delay and enabling of renderers happen only from the hidden state, so repeated calls
        // while shown do not restart the timer.
        if (grow.grow && !showingRenders) {
            // add a small delay before starting to grow, but only from a hide position
            showTimer.Run(showDelay.value);
            // show the renders from now
            for (int i = 0; i < childRenderers.Count; i++) {
                childRenderers[i].enabled = true;
            }
            showingRenders = true;
        }
    }

    /// <summary>
    /// Renderers are disabled only after shrinking fully, so the shrink animation stays visible.
    /// </summary>
    private void HideRenders() {
        if (showingRenders) {
            showingRenders = false;
            for (int i = 0; i < childRenderers.Count; i++) {
                childRenderers[i].enabled = false;
            }
        }
    }

    private void Update() {
        showTimer.Update();
        // While growing, the grow value is held until the show delay ends; shrinking is never
        // delayed.
        if (!grow.grow || !showTimer.isRunning)
            grow.Update();
        // update scale
        float newSize = grow.value;
        // Scale is written only when the value changes.
        if (size != newSize) {
            size = newSize;
            transform.localScale = Vector3.one * size;
        }
        if (!grow.grow && grow.value <= 0f) {
            HideRenders();
        }
    }


    // instances call on interaction with the target object to tell the objective it's been hidden, if this is the owner
    public void CheckInstanceSnapped(TargetHomeObject instance) {
        // Only the first matching instance claims this spot; others are ignored until it is
        // released.
        if (snappedObject != null) {
            return;
        }
        // Matches on exact X/Z equality, so both sides must use the same snapped grid values.
        if (instance.snap.gridPosition.XZ() == gridPos) {
            snappedObject = instance;
            snappedObject.ClaimBy(team.team);
            snappedObject.RotateToMatch(transform.rotation);
            CheckGrow();
        }
    }

    // called when an object has been removed off us
    public void InstanceReleased(TargetHomeObject instance) {
        // Only the instance that claimed the spot can release it.
        if (snappedObject != null && snappedObject == instance) {
            snappedObject.DropClaim(team.team);
            snappedObject = null;
        }
        CheckGrow();
    }
}
