using UnityEngine;

/// <summary>
/// Holds the team a player plays for.
/// </summary>
public class PlayerTeamController : MonoBehaviour {
    public PlayerTeam team;

    public void SetTeam(PlayerTeam team) {
        this.team = team;
    }
}
