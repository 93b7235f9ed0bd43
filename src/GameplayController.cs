/*
 * Runs a timed match on top of GameController. During game time, number keys 1–4 spawn test
 * players at fixed spawn points and teams, and the game ends once the clock reaches the limit.
 * PlayerSetupReady spawns the two chosen characters through PlayerManager, puts them on opposing
 * teams, then raises onPlayerSetupReady.
 */
using SolreVio;
using SolreVio.GameControl;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles scoring conditions for a playable level
/// </summary>
public class GameplayController : GameController
{
    /// <summary>
    /// Casts the shared base singleton, so it throws if that instance is another GameController
    /// subclass.
    /// </summary>
    public new static GameplayController instance { get { return (GameplayController)GameController.instance; } }

    // game scores
    public float timeLimit;

    public PlayerTeam leftTeam;
    public PlayerTeam rightTeam;

    public List<CharacterData> characterDatas;

    public List<Transform> playerSpawnPoints; 

    private CharacterData playerOneCharacter;
    private CharacterData playerTwoCharacter;

    private CharacterData playerThreeCharacter;
    private CharacterData playerFourCharacter;

    /// <summary>
    /// Starts with an empty handler so Invoke needs no null check.
    /// </summary>
    public static event Action onPlayerSetupReady = () => { };

    /// <summary>
    /// For example, a limit of 120 with 90 elapsed gives 30.
    /// </summary>
    public float timeLeft { get { return timeLimit - gameTime; } }

    protected override void SetGame() {
        base.SetGame();
    }

    protected override void GameTimeUpdate() {
        // spawn on predetermined keys that correlate to controller ids
        if (Input.GetKeyDown(KeyCode.Alpha1)) {
            // Keys 1 and 3 join the left team and keys 2 and 4 the right; all four use the first
            // character data.
            PlayerManager.instance.SpawnNewPlayerCharacter(0, characterDatas[0], playerSpawnPoints[0].position).Team.SetTeam(leftTeam);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2)) {
            PlayerManager.instance.SpawnNewPlayerCharacter(1, characterDatas[0], playerSpawnPoints[1].position).Team.SetTeam(rightTeam);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3)) {
            PlayerManager.instance.SpawnNewPlayerCharacter(2, characterDatas[0], playerSpawnPoints[2].position).Team.SetTeam(leftTeam);
        }
        if (Input.GetKeyDown(KeyCode.Alpha4)) {
            PlayerManager.instance.SpawnNewPlayerCharacter(3, characterDatas[0], playerSpawnPoints[3].position).Team.SetTeam(rightTeam);
        }

        base.GameTimeUpdate();

        if (currentState == GameState.playing && !paused && gameTime >= timeLimit) {
            // Clamps the time so timeLeft reads exactly zero after an overshooting frame.
            gameTime = timeLimit;
            EndGame();
        }
    }

    public void PlayerSetupReady(int player1, int player2) {
        playerOneCharacter = characterDatas[player1];
        playerTwoCharacter = characterDatas[player2];

        // spawn controllers 0 and 1 with the chosen characters
        PlayerController pc1 = PlayerManager.instance.SpawnNewPlayerCharacter(0, playerOneCharacter, playerSpawnPoints[0].position);
        PlayerController pc2 = PlayerManager.instance.SpawnNewPlayerCharacter(1, playerTwoCharacter, playerSpawnPoints[1].position);

        pc1.Team.SetTeam(leftTeam);
        pc2.Team.SetTeam(rightTeam);

        onPlayerSetupReady.Invoke();
    }
}
