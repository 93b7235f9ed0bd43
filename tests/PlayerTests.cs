/*
 * Exercises the players in a GameWorldTest world: spawning and teams, joystick tracking, stick
 * movement, dash and pause, hovering and interacting, carrying and dropping onto a grid, the team
 * map and the flashlight. Each test starts the game or first advances a frame, then feeds Rewired
 * axes and buttons or touches colliders and checks velocities, positions, outlines, events and
 * played sounds after a counted number of frames. The frame counts match steps of 1/60 s, since 30
 * frames of walking at 5 per second end near x 2.5.
 */
using System;
using System.Linq;
using System.Reflection;
using cakeslice;
using Rewired;
using SolreVio.GameControl;
using UnityEngine;
using Xunit;

namespace SolreVio.Tests
{
    /// <summary>The players: match, controllers, control, interaction, carrying, team map, flashlight.</summary>
    public class PlayerTests : GameWorldTest
    {
        /// <summary>
        /// Compares by the length of the difference vector, so the tolerance limits the total 3D
        /// error and not each axis separately.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
        {
            Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
        }

        [Fact]
        public void MatchEndsAtTheTimeLimitAndNumberKeysSpawnOnePlayerPerKeyIntoTeams()
        {
            // A half-second limit ends the match within the 30 frames stepped below.
            Game.timeLimit = 0.5f;
            StartGame();
            // Keys 1 to 4 map to player keys 0 to 3, and even keys join Left while odd keys join
            // Right; for example Alpha3 gives key 2 on Left, at spawn point 2.
            foreach (KeyCode key in new[] { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4 }) { Engine.PressKey(key); }
            Frames(1);
            for (int i = 0; i < 4; i++)
            {
                PlayerController player = Manager.GetPlayerWithKey(i);
                Assert.Same(i % 2 == 0 ? Left : Right, player.Team.team);
                Assert.Equal(Game.playerSpawnPoints[i].position, player.transform.position);
            }
            PlayerController first = Manager.GetPlayerWithKey(0);
            // Pressing 1 again must not add a player: key 0 keeps the same object and only four
            // clones exist.
            Engine.PressKey(KeyCode.Alpha1);
            Frames(1);
            Assert.Same(first, Manager.GetPlayerWithKey(0));
            Assert.Equal(4, Engine.Roots().Count(g => g.name == "Player(Clone)"));
            // A destroyed player checks that no end-of-match listener is left on a dead object.
            UnityEngine.Object.Destroy(Manager.GetPlayerWithKey(3).gameObject);

            Frames(30);
            Assert.Equal(GameController.GameState.ended, Game.currentState);
            Assert.Equal(0f, Game.timeLeft);
            // Reads the private static onEndGame delegate by reflection. A PlayerController target
            // that compares equal to null is a destroyed one, because Unity overloads ==.
            Delegate ended = (Delegate)typeof(GameController).GetField("onEndGame", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.DoesNotContain(ended.GetInvocationList(), d => d.Target is PlayerController p && p == null);
        }

        [Fact]
        public void PlayerSetupReadySpawnsTheTwoChosenCharactersThenTellsListeners()
        {
            Frames(1);
            string seen = null;
            // Reads the teams while the event fires, so "LeftRight" proves that both players exist
            // with their teams before listeners are told.
            Action listener = () => seen = Manager.GetPlayerWithKey(0).Team.team.name + Manager.GetPlayerWithKey(1).Team.team.name;
            GameplayController.onPlayerSetupReady += listener;
            // 2 and 1 are the character indices for player keys 0 and 1, as the texture checks
            // show. The finally removes the static listener so it cannot reach other tests.
            try { Game.PlayerSetupReady(2, 1); }
            finally { GameplayController.onPlayerSetupReady -= listener; }

            Assert.Equal("LeftRight", seen);
            Assert.Same(Characters[2].FrontTexture, Manager.GetPlayerWithKey(0).Texture.frontRenderer.sharedMaterial);
            Assert.Same(Characters[2].BackTexture, Manager.GetPlayerWithKey(0).Texture.backRenderer.sharedMaterial);
            Assert.Same(Characters[1].FrontTexture, Manager.GetPlayerWithKey(1).Texture.frontRenderer.sharedMaterial);
        }

        [Fact]
        public void JoysticksComeAndGoAndDeadCharactersAreDroppedOnRefresh()
        {
            Frames(1);
            ReInput.ConnectJoystick(3);
            ReInput.ConnectJoystick(5);
            // Connected joystick ids become active player keys in the order they were connected.
            Assert.Equal(new[] { 3, 5 }, Manager.ActivePlayerKeys);

            PlayerController player = Manager.SpawnNewPlayerCharacter(5, Characters[1], new Vector3(1f, 0f, 2f));
            // Spawning returns a clone, not the prefab itself, with the given key and character
            // textures, and records it under key 5.
            Assert.NotSame(PlayerPrefab, player.gameObject);
            Assert.Equal(5, player.Input.PlayerKey);
            Assert.Same(Characters[1].FrontTexture, player.Texture.frontRenderer.sharedMaterial);
            Assert.Same(player, Manager.ActivePlayerCharacters[5]);

            // Disconnecting drops key 5 from the active keys, but its character stays until a
            // refresh.
            ReInput.DisconnectJoystick(5);
            Assert.Equal(new[] { 3 }, Manager.ActivePlayerKeys);
            Assert.Same(player, Manager.GetPlayerWithKey(5));
            // While the manager is disabled, a new joystick is not picked up. Enabling it again
            // adds key 7 and drops the character of disconnected key 5.
            Manager.enabled = false;
            ReInput.ConnectJoystick(7);
            Assert.DoesNotContain(7, Manager.ActivePlayerKeys);
            Manager.enabled = true;
            Assert.Equal(new[] { 3, 7 }, Manager.ActivePlayerKeys);
            Assert.Null(Manager.GetPlayerWithKey(5));
        }

        [Fact]
        public void StickMovesAndTurnsThePlayerDashBurstsAndPauseToggles()
        {
            StartGame();
            PlayerController player = Spawn(2, Left);
            Rigidbody body = player.GetComponent<Rigidbody>();
            Frames(1);
            // A full right stick gives a velocity of (5,0,0). Thirty frames at 5 per second make
            // at most 2.5, hence the range, and a yaw of 90 faces +x.
            ReInput.SetAxis(2, "MoveHorizontal", 1f);
            Frames(30);
            Near(new Vector3(5f, 0f, 0f), body.velocity);
            Assert.InRange(player.transform.position.x, 2.2f, 2.5f);
            Assert.Equal(90f, player.transform.eulerAngles.y, 2);

            // With the stick released, a dash bursts to 15 along the facing and is back to rest 12
            // frames later, without turning the player.
            ReInput.SetAxis(2, "MoveHorizontal", 0f);
            Press(2, "Dash");
            Near(new Vector3(15f, 0f, 0f), body.velocity);
            Frames(12);
            Near(Vector3.zero, body.velocity);
            Assert.Equal(90f, player.transform.eulerAngles.y, 2);

            // While paused, stick and dash are ignored: the velocity stays zero and the facing
            // stays at 90.
            Press(2, "Pause");
            Assert.True(Game.paused);
            ReInput.SetAxis(2, "MoveVertical", 1f);
            Press(2, "Dash");
            Frames(5);
            Near(Vector3.zero, body.velocity);
            Assert.Equal(90f, player.transform.eulerAngles.y, 2);
            // After unpausing, the held vertical stick moves the player at 5 along +z within three
            // frames.
            Press(2, "Pause");
            Assert.False(Game.paused);
            Frames(3);
            Near(new Vector3(0f, 0f, 5f), body.velocity);
        }

        [Fact]
        public void TouchingPlayerHoversTheNearestInItsTeamOutlineAndInteractsWithIt()
        {
            StartGame();
            PlayerController player = Spawn(1, Right);
            PickupableObject first = Target("First", new Vector3(0f, 0f, 3f), false, true, "ET-PlayerInteract");
            PickupableObject second = Target("Second", new Vector3(0f, 0f, 1f), outline: true);
            Outline firstOutline = first.GetComponentInChildren<Outline>(), secondOutline = second.GetComponentInChildren<Outline>();
            Frames(1);
            // With both touched, the nearer object (z 1 against z 3) is hovered and outlined, and
            // only one is.
            Touch(player, first.collision);
            Touch(player, second.collision);
            Assert.True(secondOutline.enabled);
            Assert.False(firstOutline.enabled);
            // Moving second to z 5 makes first the nearest, and the hover switches on the next
            // frame.
            second.transform.position = new Vector3(0f, 0f, 5f);
            Frames(1);
            Assert.False(secondOutline.enabled);
            Assert.True(firstOutline.enabled);
            // The outline colour comes from the player's team.
            Assert.Equal(Right.outlineColorIndex, firstOutline.color);

            InteractableObject interacted = null;
            player.Interaction.onInteract += target => interacted = target;
            // Interact acts on the hovered object, raising onInteract with its InteractableObject
            // and playing its sound once.
            Press(1, "Interact");
            Assert.Same(first.GetComponent<InteractableObject>(), interacted);
            Assert.Equal(1, Played("ET-PlayerInteract"));
        }

        [Fact]
        public void LockedInteractableRefusesAndDropsOutOfTheHover()
        {
            StartGame();
            PlayerController player = Spawn(0, Left);
            PickupableObject box = Target("Box", new Vector3(0f, 0f, 1f), false, false, "ET-PlayerInteract");
            InteractableObject interactable = box.GetComponent<InteractableObject>();
            int hovers = 0, interacts = 0, offs = 0;
            interactable.onHoverOn += p => hovers++;
            interactable.onHoverOff += p => offs++;
            interactable.onInteract += p => interacts++;
            Frames(1);
            Touch(player, box.collision);
            Assert.Equal(1, hovers);

            // Locking an object that is being hovered drops the hover at once.
            interactable.locked = true;
            Assert.Equal(1, offs);
            // Neither a direct Interact call nor a button press does anything while locked: no
            // event, no sound, nothing carried. Unlocking while still touching does not hover it
            // again, so hovers stays 1.
            interactable.Interact(player.Interaction);
            Press(0, "Interact");
            interactable.locked = false;
            Frames(2);
            Assert.Equal(1, hovers);
            Assert.Equal(0, interacts);
            Assert.Equal(0, Played("ET-PlayerInteract"));
            Assert.Null(player.Carry.heldObject);
            // A touch while locked does not hover. The hover comes only on the frame after
            // unlocking.
            interactable.locked = true;
            Touch(player, box.collision);
            Assert.Equal(1, hovers);
            interactable.locked = false;
            Frames(1);
            Assert.Equal(2, hovers);
        }

        [Fact]
        public void CarriedObjectTurnsByQuarterTurnsAndDropsOntoTheGridCellUnderTheIndicator()
        {
            StartGame();
            // The player and the box sit 0.2 off the grid, so the drop below shows the snapping to
            // a cell.
            PlayerController player = Spawn(0, Left, new Vector3(0.2f, 0f, 0.2f));
            PickupableObject box = Target("Box", new Vector3(0.2f, 0f, 1.2f));
            Frames(1);
            Touch(player, box.collision);
            // Picking up makes the box kinematic and disables its collider. The drop indicator
            // shows in the team colour at half alpha.
            Press(0, "Interact");
            Assert.Same(box, player.Carry.heldObject);
            Assert.True(box.body.isKinematic);
            Assert.False(box.collision.enabled);
            MeshRenderer indicator = player.Carry.indicator.GetComponent<MeshRenderer>();
            Assert.True(indicator.enabled);
            Assert.Equal(Left.teamColor.WithA(0.5f), indicator.material.color);

            // UtilityInteract turns the carried box +90 and Dash turns it -90, so the yaw goes 90,
            // then 0, then wraps to 270. Between turns the box follows the pickup target.
            Press(0, "UtilityInteract");
            Frames(30);
            Near(player.Carry.pickupTarget.position, box.transform.position);
            Assert.Equal(90f, box.transform.eulerAngles.y, 1);
            Press(0, "Dash");
            Frames(30);
            Assert.Equal(0f, box.transform.eulerAngles.y, 1);
            Press(0, "Dash");
            Frames(30);
            Assert.Equal(270f, box.transform.eulerAngles.y, 1);
            // The indicator marks the cell (0,0,2) whatever the 0.2 offsets.
            Near(new Vector3(0f, 0f, 2f), indicator.transform.position.WithY(0f));

            // Dropping hides the indicator and snaps the box while it stays kinematic. After 60
            // frames it rests on the cell at height 0.5 with its turn kept, and the player has not
            // moved.
            Press(0, "Interact");
            Assert.False(indicator.enabled);
            Assert.True(box.snapping.snapped);
            Assert.True(box.body.isKinematic);
            Frames(60);
            Near(new Vector3(0f, 0.5f, 2f), box.transform.position);
            Assert.Equal(270f, box.transform.eulerAngles.y, 1);
            Near(new Vector3(0.2f, 0f, 0.2f), player.transform.position);
        }

        [Fact]
        public void TesterTossThrowsAlongTossDirectionAndADropOnATakenCellIsPushedForward()
        {
            StartGame();
            PlayerController player = Spawn(0, Left, new Vector3(0.2f, 0f, 0.2f));
            PlayerInteractTester tester = player.GetComponent<PlayerInteractTester>();
            PickupableObject thrown = Target("Thrown", new Vector3(0f, 0f, 1f));
            PickupableObject pushed = Target("Pushed", new Vector3(0f, 0f, 1f));
            PickupableObject taken = Target("Taken", new Vector3(5f, 0f, 0f));
            Frames(1);
            // Taken fills cell (0,0,2) first, the cell the later drop of pushed would use.
            Assert.True(taken.snapping.AttemptSnap(new Vector3(0f, 0f, 2f)));

            Touch(player, thrown.collision);
            // The tester picks up and then tosses: the box gets its collider and physics back and
            // flies at 10 along tossDirection.
            tester.Interact();
            // Added after the pickup, so the check runs on the toss release and requires a
            // non-null released object.
            player.Carry.onReleased += o => Assert.NotNull(o);
            tester.Toss();
            Assert.Null(player.Carry.heldObject);
            Assert.False(thrown.body.isKinematic);
            Assert.True(thrown.collision.enabled);
            Near(player.Carry.tossDirection.forward * 10f, thrown.body.velocity);

            // Reports that the thrown box left the trigger, so the next Interact picks up pushed,
            // which sits in the same place.
            player.gameObject.SendMessage("OnTriggerExit", thrown.collision);
            Touch(player, pushed.collision);
            tester.Interact();
            Assert.Same(pushed, player.Carry.heldObject);
            // The drop cell is taken, so pushed is not snapped. It is released dynamic at 3 along
            // the normalised (0,1,1), up and forward.
            tester.Interact();
            Assert.False(pushed.snapping.snapped);
            Assert.False(pushed.body.isKinematic);
            Near(new Vector3(0f, 1f, 1f).normalized * 3f, pushed.body.velocity);
        }

        [Fact]
        public void OnlyOneOfTwoPlayersPressingAtOnceGetsTheObject()
        {
            StartGame();
            PlayerController first = Spawn(0, Left), second = Spawn(1, Right, new Vector3(0f, 0f, 2f));
            PickupableObject box = Target("Box", new Vector3(0f, 0f, 1f));
            Frames(1);
            Touch(first, box.collision);
            Touch(second, box.collision);
            // Both press in the same frame. Player 0 gets the box, and player 1 holds nothing but
            // can still interact.
            ReInput.PressButton(0, "Interact");
            ReInput.PressButton(1, "Interact");
            Frames(1);
            Assert.Same(first.Carry, box.carryingPlayer);
            Assert.Same(box, first.Carry.heldObject);
            Assert.Null(second.Carry.heldObject);
            Assert.True(second.Interaction.canInteract);
        }

        [Fact]
        public void HoldingUtilityShowsTheTeamMapWhileAnyTeammateHoldsItAndHoldsThePlayerStill()
        {
            StartGame();
            Objective mine = AddObjective(LeftObjectives, HomePrefab("Chair"), new Vector3(3f, 0f, 3f));
            Objective theirs = AddObjective(RightObjectives, HomePrefab("Lamp"), new Vector3(6f, 0f, 3f));
            PlayerController player = Spawn(0, Left), mate = Spawn(2, Left, new Vector3(3f, 0f, 0f));
            Rigidbody body = player.GetComponent<Rigidbody>();
            Frames(1);
            // Holding utility for 30 frames scales the team's own objective to about 1 and shows
            // its mesh. The other team's objective stays at zero scale, and the stick is ignored,
            // so the player stays at rest at the origin.
            ReInput.PressButton(0, "UtilityInteract");
            ReInput.SetAxis(0, "MoveVertical", 1f);
            Frames(30);
            Assert.InRange(mine.transform.localScale.x, 0.9f, 1.2f);
            Assert.True(mine.GetComponentInChildren<MeshRenderer>().enabled);
            Assert.Equal(Vector3.zero, theirs.transform.localScale);
            Near(Vector3.zero, body.velocity);
            Near(Vector3.zero, player.transform.position);

            // A teammate holding utility keeps the map shown after player 0 lets go, and player 0
            // walks again at 5.
            ReInput.PressButton(2, "UtilityInteract");
            Frames(1);
            ReInput.ReleaseButton(0, "UtilityInteract");
            Frames(30);
            Assert.InRange(mine.transform.localScale.x, 0.9f, 1.2f);
            Near(new Vector3(0f, 0f, 5f), body.velocity);

            // When no teammate holds utility any more, the map shrinks to zero and its mesh is
            // hidden.
            ReInput.ReleaseButton(2, "UtilityInteract");
            Frames(30);
            Assert.Equal(Vector3.zero, mine.transform.localScale);
            Assert.False(mine.GetComponentInChildren<MeshRenderer>().enabled);
        }

        [Fact]
        public void SpecialWithNothingCarriedTogglesTheFlashlightAndAPickupSwitchesItOff()
        {
            StartGame();
            PlayerController player = Spawn(0, Left);
            PickupableObject box = Target("Box", new Vector3(0f, 0f, 1f));
            Light light = player.Flashlight.flashLight;
            Frames(1);
            // With nothing carried, SpecialInteract toggles the light and plays FlashOn and
            // FlashOff once each.
            Press(0, "SpecialInteract");
            Assert.True(light.enabled);
            Assert.Equal(1, Played("FlashOn"));
            Press(0, "SpecialInteract");
            Assert.False(light.enabled);
            Assert.Equal(1, Played("FlashOff"));

            // The light is switched on and then the box is picked up. The pickup turns it off and
            // plays FlashOff a second time.
            Press(0, "SpecialInteract");
            Touch(player, box.collision);
            Press(0, "Interact");
            Assert.False(light.enabled);
            Assert.Equal(2, Played("FlashOff"));
            // The press while carrying leaves the light off, and afterwards nothing is held.
            Press(0, "SpecialInteract");
            Assert.False(light.enabled);
            Assert.Null(player.Carry.heldObject);
        }
    }
}
