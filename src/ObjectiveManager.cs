/*
 * Singleton registry that links carried target objects to the objectives that want them. Spawned
 * instances are recorded against their prefab, and objectives are matched by prefab and team.
 * Picking up an instance raises a per-prefab highlight count, and that team's objectives stay
 * highlighted while the count is above zero. Grid snap and release events are forwarded to
 * objectives, and per-team map viewer lists switch each objective's map on while the team has at
 * least one viewer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolreVio;

public class ObjectiveManager : Singleton<ObjectiveManager> {

    private List<Objective> objectives;
    /// <summary>
    /// Keyed by spawned instance; the value is the prefab it was recorded with.
    /// </summary>
    private Dictionary<TargetHomeObject, TargetHomeObject> prefabOfInstances;
    /// <summary>
    /// Number of highlighted instances per prefab, shared by all teams.
    /// </summary>
    private Dictionary<TargetHomeObject, int> prefabHighlightCounts;
    /// <summary>
    /// Instances currently highlighted, so repeated Show or Hide calls for one instance count once.
    /// </summary>
    private List<TargetHomeObject> instancesHighlight;

    private Dictionary<PlayerTeam, List<PlayerController>> mapViewers;

    protected override void Setup () {
        objectives = new List<Objective>();
        prefabOfInstances = new Dictionary<TargetHomeObject, TargetHomeObject>();
        prefabHighlightCounts = new Dictionary<TargetHomeObject, int>();
        instancesHighlight = new List<TargetHomeObject>();

        mapViewers = new Dictionary<PlayerTeam, List<PlayerController>>();

        base.Setup();
    }

    public void RegisterObjective (Objective objective) {
        if (!objectives.Contains(objective)) {
            objectives.Add(objective);
        }
    }

    public void UnregisterObjective (Objective objective) {
        if (objectives.Contains(objective)) {
            objectives.Remove(objective);
        }
    }

    public void RecordInstance (TargetHomeObject instance, TargetHomeObject prefab) {
        if (!prefabOfInstances.ContainsKey(instance)) {
            prefabOfInstances.Add(instance, prefab);
        }
    }

    public void RemoveInstance (TargetHomeObject instance) {
        if (prefabOfInstances.ContainsKey(instance)) {
            prefabOfInstances.Remove(instance);
        }
    }

    public TargetHomeObject GetPrefabOfInstance (TargetHomeObject instance) {
        if (prefabOfInstances.ContainsKey(instance)) {
            return prefabOfInstances[instance];
        }
        return null;
    }

    /// <summary>
    /// Compares squared distances, which order the same as real distances without a square root.
    /// Ties keep the first objective in registration order; with no team, prefab and visibility
    /// match it returns null.
    /// </summary>
    public Objective GetClosestObjective (TargetHomeObject instance, PlayerTeam team) {
        float closestObjectiveSqrDist = float.MaxValue;
        Objective closestObjective = null;

        TargetHomeObject prefab = GetPrefabOfInstance(instance);

        for (int i = 0; i < objectives.Count; i++) {
            if (objectives[i].team.team == team && objectives[i].targetObject == prefab && objectives[i].visible) {
                float instanceSqrDist = (objectives[i].transform.position - instance.transform.position).sqrMagnitude;
                if (instanceSqrDist < closestObjectiveSqrDist) {
                    closestObjectiveSqrDist = instanceSqrDist;
                    closestObjective = objectives[i];
                }
            }
        }

        return closestObjective;
    }

    public void ShowHighlights (TargetHomeObject instance, PlayerTeam team) {
        if (!instancesHighlight.Contains(instance)) {
            // The instance is marked even when it has no recorded prefab, so HideHighlights still
            // unmarks it later.
            instancesHighlight.Add(instance);

            TargetHomeObject prefab = GetPrefabOfInstance(instance);
            if (prefab == null) {
                return;
            }

            if (!prefabHighlightCounts.ContainsKey(prefab)) {
                prefabHighlightCounts[prefab] = 0;
            }
            // Example: two carried instances of one prefab give a count of 2; hiding one leaves 1,
            // so the objectives stay highlighted.
            prefabHighlightCounts[prefab] = prefabHighlightCounts[prefab] + 1;

            UpdatePrefabHighlights(prefab, team);
        }
    }

    public void HideHighlights (TargetHomeObject instance, PlayerTeam team) {
        if (instancesHighlight.Contains(instance)) {
            instancesHighlight.Remove(instance);

            TargetHomeObject prefab = GetPrefabOfInstance(instance);
            if (prefab == null) {
                return;
            }

            prefabHighlightCounts[prefab] = prefabHighlightCounts[prefab] - 1;

            UpdatePrefabHighlights(prefab, team);
        }
    }

    private void UpdatePrefabHighlights (TargetHomeObject prefab, PlayerTeam team) {
        for (int i = 0; i < objectives.Count; i++) {
            // Only the given team's objectives are refreshed, though the count covers every team.
            if (objectives[i].team.team == team && objectives[i].targetObject == prefab) {
                objectives[i].SetHighlightByPrefab(prefabHighlightCounts[prefab] > 0);
            }
        }
    }

    public void InstanceSnappedOntoGrid (TargetHomeObject instance) {
        TargetHomeObject prefab = GetPrefabOfInstance(instance);
        for (int i = 0; i < objectives.Count; i++) {
            // An objective of any team that targets this prefab is asked to check the snapped
            // instance.
            if (objectives[i].targetObject == prefab) {
                objectives[i].CheckInstanceSnapped(instance);
            }
        }
    }

    public void InstanceReleasedFromGrid (TargetHomeObject instance) {
        for (int i = 0; i < objectives.Count; i++) {
            // Release goes to every objective, with no prefab or team filter.
            objectives[i].InstanceReleased(instance);
        }
    }

    public void OpenMap (PlayerController player) {
        PlayerTeam team = player.Team.team;
        if (!mapViewers.ContainsKey(team)) {
            mapViewers[team] = new List<PlayerController>();
        }

        // A player already viewing is ignored, so the map state is recomputed only on a change.
        if (!mapViewers[team].Contains(player)) {
            mapViewers[team].Add(player);
            UpdateShowMap(team);
        }
    }

    public void CloseMap (PlayerController player) {
        PlayerTeam team = player.Team.team;
        if (!mapViewers.ContainsKey(team)) {
            // Creating an empty list lets the lookups below index the team without a missing-key
            // exception.
            mapViewers[team] = new List<PlayerController>();
        }

        if (mapViewers[team].Contains(player)) {
            mapViewers[team].Remove(player);
            UpdateShowMap(team);
        }
    }

    private void UpdateShowMap (PlayerTeam team) {
        for (int i = 0; i < objectives.Count; i++) {
            if (objectives[i].team.team == team) {
                objectives[i].UpdateMap(mapViewers[team].Count > 0);
            }
        }
    }
}
