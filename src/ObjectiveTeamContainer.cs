/*
 * Marks a hierarchy branch with the team its objectives belong to.
 */
using UnityEngine;

public class ObjectiveTeamContainer : MonoBehaviour
{
    public PlayerTeam team;
}
