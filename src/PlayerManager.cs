/*
 * Tracks which Rewired joystick ids are connected and which spawned PlayerController belongs to
 * each id. Connect and disconnect events edit the key list as they arrive. On enable, the list is
 * rebuilt from the current joysticks, and characters whose id is no longer listed are dropped from
 * the dictionary. Spawning instantiates the prefab and binds its input to the id; the overload
 * that takes CharacterData also sets the texture and registers the character.
 */
using System.Collections.Generic;
using UnityEngine;
using SolreVio;
using System;

public class PlayerManager : SingletonBehaviour<PlayerManager> {

    /// <summary>
    /// Keyed by controller id, with one character per id, since registration ignores duplicate
    /// keys.
    /// </summary>
    public Dictionary<int, PlayerController> ActivePlayerCharacters;

    public List<int> ActivePlayerKeys;

    [SerializeField]
    private GameObject PlayerPrefab;

    private void Awake()
    {
        ActivePlayerCharacters = new Dictionary<int, PlayerController>();
        ActivePlayerKeys = new List<int>();
    }

    private void OnEnable() {
        SubToRewireEvents();
        RefreshActivePlayers();

    }

    private void OnDisable() {
        UnsubFromRewireEvents();
    }

    private void SubToRewireEvents() {
        Rewired.ReInput.ControllerConnectedEvent += OnControllerConnected;
        Rewired.ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
    }

    private void UnsubFromRewireEvents() {
        Rewired.ReInput.ControllerConnectedEvent -= OnControllerConnected;
        Rewired.ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
    }

    private void OnControllerDisconnected(Rewired.ControllerStatusChangedEventArgs obj) {
        Debug.LogFormat("controller disconnected with id: {0}", obj.controllerId);
        // Only the key list changes here; the character stays registered until the next refresh
        // finds it missing.
        if (ActivePlayerKeys.Contains(obj.controllerId)) {
            ActivePlayerKeys.Remove(obj.controllerId);
        }
    }

    private void OnControllerConnected(Rewired.ControllerStatusChangedEventArgs obj) {
        Debug.LogFormat("new controller connected with id: {0}", obj.controllerId);
        if (!ActivePlayerKeys.Contains(obj.controllerId)) {
            ActivePlayerKeys.Add(obj.controllerId);
        }
    }

    // will grab all current joysticks from rewire and update our list accordingly
    private void RefreshActivePlayers() {
        // Before Rewired is ready, the key list is left as it was.
        if (!Rewired.ReInput.isReady) {
            return;
        }

        // Rebuilt from scratch so that keys of joysticks removed while disabled are dropped.
        ActivePlayerKeys = new List<int>();
        foreach (var joystick in Rewired.ReInput.controllers.Joysticks) {
            Debug.LogFormat("active player {0}", joystick.id);
            ActivePlayerKeys.Add(joystick.id);
        }

        CheckForDeadCharacters();
    }

    private void CheckForDeadCharacters() {
        // Iterates a copy, because removing from a Dictionary while enumerating it throws.
        foreach (var element in new List<KeyValuePair<int, PlayerController>>(ActivePlayerCharacters)) {
            bool playerCharacterIsActive = false;

            // check whether this character id is still active
            for (int i = 0; i < ActivePlayerKeys.Count; i++) {
                if (ActivePlayerKeys[i] == element.Key) {
                    playerCharacterIsActive = true;
                }
            }

            // Game objects are not destroyed here; only the dictionary entry is removed.
            if (!playerCharacterIsActive) {
                Debug.LogFormat("Dead player character found with key {0}. Removing.", element.Key);
                ActivePlayerCharacters.Remove(element.Key);
            }
        }
    }

    public PlayerController SpawnNewPlayerCharacter(int key, Vector3 pos) {
        // An existing key returns the registered character instead of spawning a second one.
        if (ActivePlayerCharacters.ContainsKey(key)) {
            Debug.LogErrorFormat("Player with given key {0} already exists!", key);
            return ActivePlayerCharacters[key];
        }

        // This overload does not register; callers that need lookup by key must call
        // RegisterPlayerCharacter.
        var playerObject = Instantiate(PlayerPrefab, pos, Quaternion.identity);
        var player = playerObject.GetComponent<PlayerController>();
        player.Input.AssignRewirePlayer(key);

        return player;
    }

    public PlayerController SpawnNewPlayerCharacter(int key, CharacterData character, Vector3 pos) {
        var player = SpawnNewPlayerCharacter(key, pos);

        player.Texture.ChangeCharacterTexture(character);
        RegisterPlayerCharacter(key, player);

        return player;
    }

    public PlayerController GetPlayerWithKey(int key) {
        PlayerController player = null;
        try {
            // A missing key leaves player null, so callers get null rather than an exception.
            ActivePlayerCharacters.TryGetValue(key, out player);
        } catch (Exception) {
            throw;
        }
        return player;
    }

    public void RegisterPlayerCharacter(int key, PlayerController pc)
    {
        if (!ActivePlayerCharacters.ContainsKey(key))
            ActivePlayerCharacters.Add(key, pc);
    }

    public void UnregisterPlayerCharacter(int key)
    {
        if (ActivePlayerCharacters.ContainsKey(key))
            ActivePlayerCharacters.Remove(key);
    }
}
