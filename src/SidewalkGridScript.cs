using SolreVio;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// handles spawning objective objects on the sidewalk for each team
/// </summary>
public class SidewalkGridScript : SingletonBehaviour<SidewalkGridScript> {

    [SerializeField]
    private float size = 1f;
    [SerializeField]
    private int xDimension = 10;
    [SerializeField]
    private int zDimension = 10;

    private const float gridOffset = 0.5f;
    [SerializeField]
    private Vector2 GridPositionOffset;

    /// <summary>
    /// list of all grid position on the sidewalk
    /// </summary>
    private List<Vector2> sidewalkPositions;

    /// <summary>
    /// store the prefabs spawned for each team so we don't duplicate
    /// </summary>
    private Dictionary<PlayerTeam, Dictionary<TargetHomeObject, int>> spawnedObjects;
    /// <summary>
    /// Built once on first use; positions are whole-number steps shifted by GridPositionOffset, 100
    /// for a 10 by 10 grid.
    /// </summary>
    private void InitGrid() {
        if (sidewalkPositions == null) {
            // generate a list of all spawn points
            sidewalkPositions = new List<Vector2>();
            for (int x = 0; x < xDimension; x++) {
                for (int z = 0; z < zDimension; z++) {
                    sidewalkPositions.Add(new Vector2(x + GridPositionOffset.x, z + GridPositionOffset.y));
                }
            }
        }
    }

    // creates a new instance of the target home object for this team
    public void SpawnTargetObject(TargetHomeObject targetObject, PlayerTeam spawnTeam) {
        InitGrid();
        // init the spawn map
        if (spawnedObjects == null) {
            spawnedObjects = new Dictionary<PlayerTeam, Dictionary<TargetHomeObject, int>>();
        }
        if (!spawnedObjects.ContainsKey(spawnTeam)) {
            spawnedObjects[spawnTeam] = new Dictionary<TargetHomeObject, int>();
        }
        if (!spawnedObjects[spawnTeam].ContainsKey(targetObject)) {
            spawnedObjects[spawnTeam][targetObject] = 0;
        }

        int spawnCount = spawnedObjects[spawnTeam][targetObject];

        // now loop through all teams and check if any teams have this objects spawned more than us
        bool disableSpawning = false;
        foreach (PlayerTeam team in spawnedObjects.Keys) {
            // If another team has already counted more of this type, an existing copy covers this
            // request and no new one is made.
            if (team != spawnTeam && spawnedObjects[team].ContainsKey(targetObject) && spawnedObjects[team][targetObject] > spawnCount) {
                disableSpawning = true;
                break;
            }
        }

        if (!disableSpawning) {
            // spawns a random position of the spawn lists
            CreateTargetObject(targetObject);
        }

        // increment our spawn counter, regardless if spawned or not
        spawnedObjects[spawnTeam][targetObject]++;
    }

    private void CreateTargetObject(TargetHomeObject targetObject) {
        // Each position is taken out of the list, so two objects never share one; the grid can run
        // out.
        var newPos = sidewalkPositions.RemoveRandom();
        var position = new Vector3(newPos.x, targetObject.snap.heightOffset, newPos.y);

        var newObj = Instantiate(targetObject, position, Quaternion.identity);

        ObjectiveManager.instance.RecordInstance(newObj, targetObject);
    }
}
