using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A team's colours and highlight material, and the objects it has claimed during play.
/// </summary>
[CreateAssetMenu(fileName = "PlayerTeam", menuName = "Data/Player Team", order = 2)]
public class PlayerTeam : ScriptableObject {
    public Color teamColor = Color.white;
    // Index into the outline renderer's colours.
    public int outlineColorIndex;
    public Material highlightMaterial;

    // Runtime variables
    public List<ScoringObject> scoreObjects { get; private set; }

    public void AddScoreObject(ScoringObject scoreObject) {
        if (scoreObjects == null) {
            scoreObjects = new List<ScoringObject>();
        }

        if (!scoreObjects.Contains(scoreObject)) {
            scoreObjects.Add(scoreObject);
        }
    }

    public void RemoveScoreObject(ScoringObject scoreObject) {
        if (scoreObjects == null) {
            return;
        }

        scoreObjects.Remove(scoreObject);
    }
}
