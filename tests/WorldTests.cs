/*
 * Tests the game scene world on top of GameWorldTest's grid, teams, objectives and players.
 * Helpers stand in for physics and input: Hit sends a collision message, Use sends a trigger touch
 * and then presses and releases Interact with a frame after each, Chair builds a target prefab
 * with a line and result sounds, and Room builds a lit or dark room for the Left team. Snapping,
 * claiming objectives, highlights and lines, the goal spawner, doors and light switches are each
 * checked through positions, scales, sounds played and team score lists.
 */
using System.Linq;
using Rewired;
using UnityEngine;
using Xunit;

namespace SolreVio.Tests
{
    /// <summary>The world of the game scene: grid snapping, objectives and scoring, the goal spawner, doors and room lights.</summary>
    public class WorldTests : GameWorldTest
    {
        /// <summary>
        /// Uses the types' own == operator, which in UnityEngine allows for small float error, and
        /// prints both values when it fails.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) { Assert.True(expected == actual, $"expected {expected}, got {actual}"); }

        static void Near(Quaternion expected, Quaternion actual) { Assert.True(expected == actual, $"expected {expected}, got {actual}"); }

        /// <summary>A hit at a speed from a 2 kg body, or from a wall (no body).</summary>
        static void Hit(Component snapped, float speed, bool body = true)
        {
            GameObject other = new GameObject("Other");
            // A wall hit has no Rigidbody, so the collision carries a null body.
            Rigidbody rb = body ? other.AddComponent<Rigidbody>() : null;
            if (body) { rb.mass = 2f; }
            // The relative velocity is the speed along x, with no contact points.
            Collision hit = new Collision(rb, new Vector3(speed, 0f, 0f), new ContactPoint[0]);
            snapped.gameObject.SendMessage("OnCollisionEnter", hit);
        }

        /// <summary>The player's trigger touches the object, then the player presses Interact.</summary>
        static void Use(PlayerController player, Component target)
        {
            // The trigger puts the target within the player's reach, then the button is pressed
            // for one frame so the input is read, and released for one frame.
            player.gameObject.SendMessage("OnTriggerEnter", target.GetComponent<Collider>());
            ReInput.PressButton(player.Input.PlayerKey, "Interact");
            Frames(1);
            ReInput.ReleaseButton(player.Input.PlayerKey, "Interact");
            Frames(1);
        }

        /// <summary>A target prefab with a target line and sounds for the claim effects.</summary>
        static TargetHomeObject Chair()
        {
            TargetHomeObject chair = HomePrefab("Chair");
            // The line is a separate prefab, which the tests later find in the world while a
            // target is carried.
            chair.linePrefab = Engine.Prefab("Line").AddComponent<TargetLine>();
            SoundEffects(chair.gameObject, "ET-ResultSuccess", "ET-ResultFail");
            return chair;
        }

        /// <summary>
        /// Root objects that have a TargetHomeObject, in root order; tests index into them as the
        /// first and second copy.
        /// </summary>
        static TargetHomeObject[] Spawned() { return Engine.Roots().Select(g => g.GetComponent<TargetHomeObject>()).Where(t => t != null).ToArray(); }

        static TargetLine Line() { return Object.FindObjectOfType<TargetLine>(); }

        /// <summary>A room of a team: a RoomLight with one light, and its own objectives container.</summary>
        ObjectiveTeamContainer Room(bool lightsOn)
        {
            // The room stays off until its light, RoomLight and container are set, and then wakes
            // with them.
            GameObject room = Off("Room");
            Child("Lamp", room.transform).AddComponent<Light>();
            room.AddComponent<RoomLight>().lightsOn = lightsOn;
            ObjectiveTeamContainer container = room.AddComponent<ObjectiveTeamContainer>();
            container.team = Left;
            room.SetActive(true);
            return container;
        }

        [Fact]
        public void DroppedObjectSlidesOntoTheNearestFreeCellTurnedToAQuarterUntilAHardHitKnocksItOff()
        {
            // a starts above the grid and off-cell, and turned 100° about y.
            SnappableObject a = Target("A", new Vector3(2.3f, 2f, 0.8f)).GetComponent<SnappableObject>();
            SnappableObject b = Target("B", new Vector3(6f, 0f, 6f)).GetComponent<SnappableObject>();
            a.transform.rotation = Quaternion.Euler(0f, 100f, 0f);

            // A snap makes the body kinematic and then moves it over frames; after one frame it is
            // still on its way down.
            Assert.True(a.AttemptSnap(a.transform.position));
            Assert.True(a.snapped && a.body.isKinematic);
            Frames(1);
            Assert.True(a.transform.position.y < 2f && a.transform.position.y > 0.5f);
            Frames(30);
            // Traced: (2.3, 0.8) goes to the nearest cell (2, 1) at height 0.5, and 100° turns to
            // the nearest quarter turn, 90°.
            Near(new Vector3(2f, 0.5f, 1f), a.transform.position);
            Near(Quaternion.Euler(0f, 90f, 0f), a.transform.rotation);

            // (1.6, 1.4) is nearest to the cell that a now holds, so b is refused.
            Assert.False(b.AttemptSnap(new Vector3(1.6f, 0f, 1.4f)));
            Assert.False(b.snapped);

            // Two hits at 4 from a 2 kg body knock a loose, and it takes on the hit velocity; its
            // cell is then free for b.
            Hit(a, 4f);
            Hit(a, 4f);
            Assert.False(a.snapped || a.body.isKinematic);
            Near(new Vector3(4f, 0f, 0f), a.body.velocity);
            Assert.True(b.AttemptSnap(new Vector3(1.6f, 0f, 1.4f)));

            // With cells of 0.5, the marker at (2.6, -1.4) snaps to (2.5, -1.5) and at 30° turns
            // back to 0°.
            Engine.Set(Grid, "size", 0.5f);
            GameObject marker = Off("Marker");
            marker.transform.SetPositionAndRotation(new Vector3(2.6f, 0.1f, -1.4f), Quaternion.Euler(0f, 30f, 0f));
            marker.AddComponent<SnapScript>();
            marker.SetActive(true);
            Frames(1);
            Near(new Vector3(2.5f, 0f, -1.5f), marker.transform.position);
            Near(Quaternion.identity, marker.transform.rotation);
            CoordinateScript.Coordinates at = marker.GetComponent<CoordinateScript>().BaseCoordinates;
            Assert.Equal((3, -1), (at.Xcoordinate, at.Zcoordinate));
            // A move after the snap stays unsnapped after a further frame.
            marker.transform.position = new Vector3(7.3f, 0f, 7.3f);
            Frames(1);
            Near(new Vector3(7.3f, 0f, 7.3f), marker.transform.position);
        }

        [Fact]
        public void ASnappedObjectHoldsItsCellAgainstSoftHitsWallsAndSecondSnaps()
        {
            SnappableObject a = Target("A", new Vector3(1f, 0f, 1f)).GetComponent<SnappableObject>();
            Assert.True(a.AttemptSnap(a.transform.position));
            // A snapped object refuses a second snap, and its grid position stays at its first
            // cell.
            Assert.False(a.AttemptSnap(new Vector3(4f, 0f, 4f)));
            Near(new Vector3(1f, 0f, 1f), a.gridPosition);

            // A hit at 2 from a body and a wall hit at 100 both leave it snapped.
            Hit(a, 2f);
            Hit(a, 100f, body: false);
            Assert.True(a.snapped && a.body.isKinematic);
        }

        [Fact]
        public void CarriedTargetHighlightsItsTeamsObjectivesAndScoresOnTheirCell()
        {
            TargetHomeObject chair = Chair();
            Objective near = AddObjective(LeftObjectives, chair, new Vector3(3f, 0f, 4f));
            Objective far = AddObjective(LeftObjectives, chair, new Vector3(8f, 0f, 8f));
            Objective theirs = AddObjective(RightObjectives, chair, new Vector3(3f, 0f, 2f));
            TargetHomeObject[] spawned = Spawned();
            // Three objectives use the chair, and two targets are spawned for them.
            Assert.Equal(2, spawned.Length);
            TargetHomeObject target = spawned[0];
            // Spawned targets start far out at x below -10.
            Assert.True(target.transform.position.x < -10f);
            // A fixed half-second delay before near starts to grow.
            near.showDelay = new RandomFloat { min = 0.5f, max = 0.5f };

            StartGame();
            PlayerController player = Spawn(0, Left, new Vector3(3f, 0f, 2.5f));
            Frames(1);
            Use(player, target);
            Assert.Same(target.pickup, player.Carry.heldObject);
            // Picking up the target highlights the carrier team's objectives for that prefab only.
            Assert.True(near.grow.grow && far.grow.grow && !theirs.grow.grow);
            Assert.True(near.GetComponentInChildren<MeshRenderer>().enabled);
            // 20 frames, a third of a second, are still inside the 0.5 s delay, so the scale is 0;
            // after 70 frames it is full size.
            Frames(20);
            Assert.Equal(0f, near.transform.localScale.x);
            Frames(50);
            Near(Vector3.one, near.transform.localScale);
            Near(Vector3.zero, theirs.transform.localScale);

            // The line runs from the near objective to the carried target, in the carrier's team
            // colour.
            LineRenderer line = Line().GetComponent<LineRenderer>();
            Near(near.transform.position, line.GetPosition(0));
            Near(target.transform.position, line.GetPosition(1));
            Assert.Equal(Left.teamColor, line.startColor);

            // Putting the target down scores it for Left, plays the success sound, removes the
            // line and ends the highlights.
            Use(player, target);
            Assert.Null(player.Carry.heldObject);
            Assert.Equal(new[] { Left }, target.scoring.teams);
            Assert.Equal(new[] { target.scoring }, Left.scoreObjects);
            Assert.Equal(1, Played("ET-ResultSuccess"));
            Assert.Null(Line());
            Assert.False(near.grow.grow || far.grow.grow);

            // Picking it up again takes back the score and plays the fail sound.
            Use(player, target);
            Assert.Same(target.pickup, player.Carry.heldObject);
            Assert.Empty(target.scoring.teams);
            Assert.Empty(Left.scoreObjects);
            Assert.Equal(1, Played("ET-ResultFail"));
        }

        [Fact]
        public void OnlyTheClaimingInstanceReleasesAClaimAndKnockingItOffDropsIt()
        {
            TargetHomeObject chair = Chair();
            Objective spot = AddObjective(LeftObjectives, chair, new Vector3(3f, 0f, 4f));
            AddObjective(LeftObjectives, chair, new Vector3(8f, 0f, 8f));
            TargetHomeObject a = Spawned()[0], b = Spawned()[1];
            // Turns the highlight on by hand, with no player carrying anything.
            spot.UpdateMap(true);

            // (3.2, 3.9) lands on the spot's cell at (3, 4), so a claims it and the highlight
            // ends.
            Assert.True(a.snap.AttemptSnap(new Vector3(3.2f, 0f, 3.9f)));
            Assert.False(spot.grow.grow);
            Assert.True(b.snap.AttemptSnap(new Vector3(5f, 0f, 5f)));
            // b's snap ends, but b never claimed the spot, so a's claim stays and no fail sound is
            // played.
            b.snap.EndSnap();
            Assert.Equal(new[] { a.scoring }, Left.scoreObjects);
            Assert.Equal(0, Played("ET-ResultFail"));

            // Knocking a off drops its claim with the fail sound, and frees the spot for b.
            Hit(a, 4f);
            Assert.Empty(Left.scoreObjects);
            Assert.Equal(1, Played("ET-ResultFail"));
            Assert.True(b.snap.AttemptSnap(new Vector3(3f, 0f, 4f)));
            Assert.Equal(new[] { b.scoring }, Left.scoreObjects);
        }

        [Fact]
        public void TwoCarriedCopiesOfOnePrefabKeepTheHighlightUntilBothArePutDown()
        {
            TargetHomeObject chair = Chair();
            Objective first = AddObjective(LeftObjectives, chair, new Vector3(3f, 0f, 9f));
            AddObjective(LeftObjectives, chair, new Vector3(8f, 0f, 9f));
            StartGame();
            PlayerController one = Spawn(0, Left, new Vector3(0f, 0f, 0f)), two = Spawn(1, Left, new Vector3(4f, 0f, 0f));
            Frames(1);
            Use(one, Spawned()[0]);
            Use(two, Spawned()[1]);

            // One copy put down keeps the highlight while the other is still carried; it ends only
            // when both are down.
            Use(one, Spawned()[0]);
            Assert.True(first.grow.grow);
            Use(two, Spawned()[1]);
            Assert.False(first.grow.grow);
            // After 60 frames the objective has shrunk to nothing and its renderer is off.
            Frames(60);
            Near(Vector3.zero, first.transform.localScale);
            Assert.False(first.GetComponentInChildren<MeshRenderer>().enabled);
            Assert.Null(Left.scoreObjects);
        }

        [Fact]
        public void ObjectivesInADarkRoomAreNeitherHighlightedNorLinedTo()
        {
            TargetHomeObject chair = Chair();
            Objective dark = AddObjective(Room(false), chair, new Vector3(3f, 0f, 4f));
            Objective lit = AddObjective(LeftObjectives, chair, new Vector3(9f, 0f, 9f));
            // An objective in a room with its lights off is not visible from the start.
            Assert.False(dark.visible);
            Assert.True(lit.visible);

            StartGame();
            PlayerController player = Spawn(0, Left, new Vector3(3f, 0f, 2.5f));
            Frames(1);
            Use(player, Spawned()[0]);
            Frames(30);
            Assert.False(dark.grow.grow);
            Near(Vector3.zero, dark.transform.localScale);
            // The dark objective never grows, and the line goes to the lit one instead.
            Near(lit.transform.position, Line().GetComponent<LineRenderer>().GetPosition(0));
        }

        [Fact]
        public void ObjectiveOfACarriedTargetHidesAndShowsWithItsRoomsLights()
        {
            ObjectiveTeamContainer room = Room(true);
            Objective objective = AddObjective(room, Chair(), new Vector3(3f, 0f, 4f));
            StartGame();
            PlayerController player = Spawn(0, Left, new Vector3(3f, 0f, 2.5f));
            Frames(1);
            Use(player, Spawned()[0]);
            Assert.True(objective.grow.grow);

            // Switching the room's lights off ends the highlight of its objective while the target
            // is still carried, and switching them on brings it back.
            room.GetComponent<RoomLight>().ToggleLight();
            Assert.False(objective.grow.grow);
            room.GetComponent<RoomLight>().ToggleLight();
            Assert.True(objective.grow.grow);
        }

        [Fact]
        public void GoalSpawnerDressesTheGoalInTheSpawnObjectsMaterialsAndPlacesItUnderTheGrid()
        {
            Material wood = new Material { name = "Wood" }, cloth = new Material { name = "Cloth" };
            GameObject spawn = Engine.Prefab("Sofa"), goal = Engine.Prefab("Goal");
            Child("Seat", spawn.transform).AddComponent<MeshRenderer>().sharedMaterials = new[] { wood, cloth };
            Child("Legs", spawn.transform).AddComponent<MeshRenderer>().sharedMaterial = wood;
            Child("Seat", goal.transform).AddComponent<MeshRenderer>();
            Child("Legs", goal.transform).AddComponent<MeshRenderer>();
            // The spawner sits on the grid object, so its copy of the goal is made under the grid.
            ObjectiveSpawner spawner = Grid.gameObject.AddComponent<ObjectiveSpawner>();
            spawner.SpawnObject = spawn;
            Engine.Set(spawner, "goalObject", goal);
            Engine.Set(spawner, "position", new Vector3(2f, 0f, 3f));

            Frames(1);
            Assert.Equal(1, Grid.transform.childCount);
            Transform copy = Grid.transform.GetChild(0);
            Near(new Vector3(2f, 0f, 3f), copy.position);
            // Materials are copied child by child by index: the seat gets both of the sofa seat's,
            // and the legs get the single one.
            Assert.Equal(new[] { wood, cloth }, copy.GetChild(0).GetComponent<Renderer>().sharedMaterials);
            Assert.Equal(new[] { wood }, copy.GetChild(1).GetComponent<Renderer>().sharedMaterials);
            // A further frame makes no second copy.
            Frames(1);
            Assert.Equal(1, Grid.transform.childCount);
        }

        [Fact]
        public void DoorSwingsAwayFromItsOpenerAndSoundsOnOpeningAndOnceClosed()
        {
            GameObject go = Off("Door");
            go.AddComponent<InteractableObject>();
            go.AddComponent<BoxCollider>();
            InteractableDoor door = go.AddComponent<InteractableDoor>();
            door.doorMaxAngle = 90f;
            // At 360° a second, 30 frames, half a second, give 180°, more than enough to reach the
            // 90° limit.
            door.doorSpeed = new LerpMoveValue { moveSpeed = 360f };
            door.openSound = Snd("Open");
            door.closeSound = Snd("Close");
            go.SetActive(true);
            StartGame();
            PlayerController front = Spawn(0, Left, new Vector3(0f, 0f, 2f)), back = Spawn(1, Right, new Vector3(0f, 0f, -2f));
            Frames(1);

            // The front player at z = 2 opens it to +90°, with the open sound played as it starts.
            Use(front, door);
            Assert.Equal(1, Played("Open"));
            Frames(30);
            Near(Quaternion.Euler(0f, 90f, 0f), go.transform.localRotation);
            Assert.Equal(0, Played("Close"));

            // The close sound plays once the door is shut, and not again on later frames.
            Use(front, door);
            Frames(30);
            Near(Quaternion.identity, go.transform.localRotation);
            Assert.Equal(1, Played("Close"));
            Frames(10);
            Assert.Equal(1, Played("Close"));

            // The back player at z = -2 makes it swing the other way, to -90°.
            Use(back, door);
            Frames(30);
            Near(Quaternion.Euler(0f, -90f, 0f), go.transform.localRotation);
        }

        [Fact]
        public void LightSwitchTogglesTheRoomsLightsIconAndTiltAndItsObjectivesFollow()
        {
            ObjectiveTeamContainer room = Room(true);
            Objective objective = AddObjective(room, Chair(), new Vector3(3f, 0f, 4f));
            // The switch is a child of the room, which makes this room's lights the ones it
            // toggles.
            GameObject go = Off("Switch", room.transform);
            go.AddComponent<InteractableObject>();
            go.AddComponent<BoxCollider>();
            InteractableLightSwitch light = go.AddComponent<InteractableLightSwitch>();
            light.pivot = Child("Pivot", go.transform).transform;
            light.pivotSpeed = new LerpMoveValue { moveSpeed = 360f };
            light.iconRender = Child("Icon", go.transform).AddComponent<SpriteRenderer>();
            light.iconOn = new Sprite();
            light.iconOff = new Sprite();
            light.soundSwitchOn = Snd("On");
            light.soundSwitchOff = Snd("Off");
            go.SetActive(true);
            StartGame();
            PlayerController player = Spawn(0, Left);
            Frames(1);
            Light lamp = room.GetComponentInChildren<Light>();
            Assert.Same(light.iconOn, light.iconRender.sprite);

            // Switching off turns off the lamp, the room's flag and the objective's visibility,
            // shows the off icon, and tilts the pivot to 45°.
            Use(player, light);
            Frames(30);
            Assert.False(lamp.enabled || room.GetComponent<RoomLight>().lightsOn || objective.visible);
            Assert.Same(light.iconOff, light.iconRender.sprite);
            Near(Quaternion.Euler(45f, 0f, 0f), light.pivot.localRotation);
            Assert.Equal(1, Played("Off"));

            // Switching on reverses all of them, tilting to -45°, with the on sound played once.
            Use(player, light);
            Frames(30);
            Assert.True(lamp.enabled && objective.visible);
            Assert.Same(light.iconOn, light.iconRender.sprite);
            Near(Quaternion.Euler(-45f, 0f, 0f), light.pivot.localRotation);
            Assert.Equal(1, Played("On"));
        }
    }
}
