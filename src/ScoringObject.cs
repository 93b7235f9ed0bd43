/*
 * Keeps the set of teams claiming this object and registers or unregisters it in each team's score
 * list. Repeat claims and drops for absent teams do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoringObject : MonoBehaviour {
    public int scoreValue = 0;

    // Runtime variables
    public List<PlayerTeam> teams { get; private set; }

    public void ClaimBy (PlayerTeam team) {
        if (teams == null) {
            teams = new List<PlayerTeam>();
        }

        if (!teams.Contains(team)) {
            teams.Add(team);
            team.AddScoreObject(this);
        }
    }

    public void DropClaim(PlayerTeam team) {
        if (teams == null) {
            return;
        }

        if (teams.Contains(team)) {
            teams.Remove(team);
            team.RemoveScoreObject(this);
        }
    }
}
