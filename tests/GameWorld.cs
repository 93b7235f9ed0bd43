/*
 * Builds in code the match scene that derived tests run in: two team assets, three characters, a
 * player prefab carrying every player part, the two grids, a PlayerManager and a
 * GameplayController with four spawn points, plus one objective container per team. The
 * constructor configures each object while it is switched off and activates the controller last,
 * so the first frame runs setup. Helpers then feed Rewired input and trigger contacts, spawn
 * players, place pickup targets and objectives, attach per-event sounds, and count the sound
 * objects playing. Snd and SoundEffects build the assets and effect lists that the prefab and
 * targets reference.
 */
using System.Collections.Generic;
using System.Linq;
using cakeslice;
using SolreVio;
using SolreVio.ObjectEffects;
using SolreVio.SoundControl;
using UnityEngine;

namespace SolreVio.Tests
{
    /// <summary>The game scene, as the game's scene file holds it: teams, GameplayController, PlayerManager with the player prefab,
    /// both grids, two objective containers. Built switched off, then activated; frame 1 runs Start (setup).</summary>
    public abstract class GameWorldTest : WorldTest
    {
        /// <summary>
        /// Set once in the constructor; xUnit creates a new instance for each test, so every test
        /// method gets its own scene.
        /// </summary>
        protected readonly PlayerTeam Left, Right;
        protected readonly CharacterData[] Characters;
        protected readonly GameplayController Game;
        protected readonly PlayerManager Manager;
        protected readonly GameObject PlayerPrefab;
        protected readonly PerspectiveGrid Grid;
        protected readonly SidewalkGridScript Sidewalk;
        protected readonly ObjectiveTeamContainer LeftObjectives, RightObjectives;

        protected GameWorldTest()
        {
            // Distinct outline indices, 1 and 2, one per team.
            Left = Team("Left", new Color(1f, 0f, 0f), 1);
            Right = Team("Right", new Color(0f, 0f, 1f), 2);
            Characters = new[] { Character("A"), Character("B"), Character("C") };
            PlayerPrefab = BuildPlayerPrefab();

            // All four objects start switched off and are filled in before the activation loop
            // below.
            GameObject grid = Off("Grid"), sidewalk = Off("Sidewalk"), players = Off("PlayerManager"), game = Off("Game");
            Grid = grid.AddComponent<PerspectiveGrid>();
            Sidewalk = sidewalk.AddComponent<SidewalkGridScript>();
            Engine.Set(Sidewalk, "GridPositionOffset", new Vector2(-20f, 0f));
            Manager = players.AddComponent<PlayerManager>();
            Engine.Set(Manager, "PlayerPrefab", PlayerPrefab);
            Game = game.AddComponent<GameplayController>();
            Game.timeLimit = 60f; Game.leftTeam = Left; Game.rightTeam = Right;
            Game.characterDatas = Characters.ToList();
            // Spawn points at x 0, 3, 6 and 9 with z -5, children of the controller's object so
            // they become active together with it.
            for (int i = 0; i < 4; i++)
            {
                Transform spawn = Child("Spawn" + i, game.transform).transform;
                spawn.position = new Vector3(i * 3f, 0f, -5f);
                Game.playerSpawnPoints.Add(spawn);
            }
            LeftObjectives = Container(Left);
            RightObjectives = Container(Right);

            // The controller comes last, so the grids, player manager and containers are already
            // active when it activates.
            foreach (GameObject go in new[] { grid, sidewalk, players, LeftObjectives.gameObject, RightObjectives.gameObject, game }) { go.SetActive(true); }
        }

        static PlayerTeam Team(string name, Color color, int outline)
        {
            PlayerTeam team = Asset<PlayerTeam>(name);
            team.teamColor = color; team.outlineColorIndex = outline; team.highlightMaterial = new Material();
            return team;
        }

        static CharacterData Character(string name)
        {
            CharacterData data = Asset<CharacterData>(name);
            data.FrontTexture = new Material(); data.BackTexture = new Material();
            return data;
        }

        static ObjectiveTeamContainer Container(PlayerTeam team)
        {
            // Named after the team, for example LeftObjectives, and left off until the
            // constructor's activation loop.
            ObjectiveTeamContainer container = Off(team.name + "Objectives").AddComponent<ObjectiveTeamContainer>();
            container.team = team;
            return container;
        }

        /// <summary>The player prefab with every part, as the game scene's PlayerManager holds it.</summary>
        static GameObject BuildPlayerPrefab()
        {
            // Pickup holds carried items 1.5 up and 1 ahead; Drop sits 1.5 ahead at ground height;
            // Toss is pitched -30 degrees about x, which tilts its forward upward.
            GameObject p = Engine.Prefab("Player");
            Transform pickup = Child("Pickup", p.transform).transform, drop = Child("Drop", p.transform).transform;
            Transform toss = Child("Toss", p.transform).transform;
            pickup.localPosition = new Vector3(0f, 1.5f, 1f); drop.localPosition = new Vector3(0f, 0f, 1.5f);
            toss.localRotation = Quaternion.Euler(-30f, 0f, 0f);
            BoxCollider box = Child("PickupBox", p.transform).AddComponent<BoxCollider>();
            MeshRenderer front = Child("Front", p.transform).AddComponent<MeshRenderer>();
            MeshRenderer back = Child("Back", p.transform).AddComponent<MeshRenderer>();
            GameObject lamp = Child("FlashLight", p.transform);
            PlayerFlashLight flash = lamp.AddComponent<PlayerFlashLight>();
            flash.flashLight = lamp.AddComponent<Light>();
            // The light starts off; the flashlight component owns it and the on/off sounds.
            flash.flashLight.enabled = false;
            flash.soundFlashOn = Snd("FlashOn"); flash.soundFlashOff = Snd("FlashOff");

            p.AddComponent<PlayerController>();
            p.AddComponent<PlayerInput>();
            p.AddComponent<PlayerMovement>();
            p.AddComponent<SphereCollider>().isTrigger = true;
            p.AddComponent<PlayerInteractController>();
            PlayerCarryController carry = p.AddComponent<PlayerCarryController>();
            carry.pickupTarget = pickup; carry.dropTarget = drop; carry.tossDirection = toss; carry.pickupCollisionBox = box;
            carry.pickupSpeed = new LerpMoveValue { moveSpeed = 5f }; carry.pickupCollisionSpeed = carry.pickupSpeed;
            carry.targetRotationOffsetSpeed = new LerpMoveValue { moveSpeed = 720f };
            carry.dropSpeed = 3f; carry.tossStrength = 500f;
            // The drop indicator is a prefab of its own, with a half-transparent white material,
            // referenced through carry.prefab.
            GameObject indicator = Engine.Prefab("DropIndicator");
            indicator.AddComponent<MeshRenderer>().material = new Material { color = new Color(1f, 1f, 1f, 0.5f) };
            carry.prefab = indicator.AddComponent<PlayerDropIndicator>();
            carry.prefab.moveSpeed = new LerpMoveValue { moveSpeed = 20f, lerpSpeed = 10f };
            p.AddComponent<PlayerTeamController>();
            PlayerTextureController texture = p.AddComponent<PlayerTextureController>();
            texture.frontRenderer = front; texture.backRenderer = back;
            p.AddComponent<PlayerInteractTester>();
            return p;
        }

        /// <summary>Runs the setup frame (GameplayController.Start), then starts the match.</summary>
        protected void StartGame() { Frames(1); Game.StartGame(); }

        /// <summary>A Rewired button pressed for one frame, then released for one.</summary>
        protected static void Press(int player, string action)
        {
            // Each press takes two frames, one with the button down and one with it up.
            Rewired.ReInput.PressButton(player, action); Frames(1);
            Rewired.ReInput.ReleaseButton(player, action); Frames(1);
        }

        /// <summary>The collider enters the player's interact trigger.</summary>
        protected static void Touch(PlayerController player, Collider other) { player.gameObject.SendMessage("OnTriggerEnter", other); }

        /// <summary>Spawns (or returns) the player of a Rewired id on a team; its Start runs next frame.</summary>
        protected PlayerController Spawn(int key, PlayerTeam team, Vector3 at = default(Vector3))
        {
            // Every spawned player uses the first character; the team is assigned right away,
            // before the player's Start runs.
            PlayerController player = Manager.SpawnNewPlayerCharacter(key, Characters[0], at);
            player.Team.SetTeam(team);
            return player;
        }

        /// <summary>Makes go (prefab root or switched off) a pickupable, snappable target with a mesh child; home adds
        /// ScoringObject and TargetHomeObject, outline a HighlightObject with an Outline on the mesh.</summary>
        protected static PickupableObject MakeTarget(GameObject go, bool home = false, bool outline = false)
        {
            // The mesh child gets an empty Mesh; with outline, the Outline goes on this child and
            // the HighlightObject on the root.
            GameObject mesh = Child("Mesh", go.transform);
            mesh.AddComponent<MeshFilter>().mesh = new Mesh();
            mesh.AddComponent<MeshRenderer>();
            if (outline) { mesh.AddComponent<Outline>(); }
            go.AddComponent<InteractableObject>();
            go.AddComponent<BoxCollider>();
            PickupableObject pickup = go.AddComponent<PickupableObject>();
            // A one-unit pickup box; snapping breaks beyond 5 and sits 0.5 above its target.
            pickup.pickupCollisionSize = Vector3.one;
            SnappableObject snap = go.AddComponent<SnappableObject>();
            snap.snapSpeed = new LerpMoveValue { moveSpeed = 5f };
            snap.breakSnapThreshold = 5f; snap.heightOffset = 0.5f;
            // Home targets score and return home; HomePrefab relies on this to fetch the
            // TargetHomeObject.
            if (home) { go.AddComponent<ScoringObject>(); go.AddComponent<TargetHomeObject>(); }
            if (outline) { go.AddComponent<HighlightObject>(); }
            return pickup;
        }

        /// <summary>A target in the scene (with SoundEffects for the event types given), activated.</summary>
        protected static PickupableObject Target(string name, Vector3 at, bool home = false, bool outline = false, params string[] effects)
        {
            GameObject go = Off(name);
            go.transform.position = at;
            // Sound effects are added before the target parts and while the object is still off,
            // so both are present when it activates.
            if (effects.Length > 0) { SoundEffects(go, effects); }
            PickupableObject pickup = MakeTarget(go, home, outline);
            go.SetActive(true);
            return pickup;
        }

        /// <summary>A target prefab for objectives.</summary>
        protected static TargetHomeObject HomePrefab(string name) { return MakeTarget(Engine.Prefab(name), true).GetComponent<TargetHomeObject>(); }

        /// <summary>An objective for a prefab in a team's container, activated.</summary>
        protected static Objective AddObjective(ObjectiveTeamContainer container, TargetHomeObject prefab, Vector3 at)
        {
            // Created under the team container, so the objective belongs to that team's container.
            GameObject go = Off("Objective", container.transform);
            go.transform.position = at;
            Objective objective = go.AddComponent<Objective>();
            objective.targetObject = prefab;
            // A 0-to-0 delay, so the objective shows with no random wait.
            objective.showDelay = new RandomFloat { min = 0f, max = 0f };
            go.SetActive(true);
            return objective;
        }

        /// <summary>Adds to go (switched off) an EffectController playing a Sound named after each event type.</summary>
        protected static EffectController SoundEffects(GameObject go, params string[] eventTypes)
        {
            ObjectEffect_Sound effect = ScriptableObject.CreateInstance<ObjectEffect_Sound>();
            foreach (string type in eventTypes)
            {
                // Each reaction plays a Sound named after its event type, which is the name that
                // Played looks for.
                effect.reactions.Add(new ObjectEffect_SoundReaction { eventType = EffectEventType.Find(type), playSound = Snd(type) });
            }
            EffectController controller = go.AddComponent<EffectController>();
            controller.effects.Add(effect);
            return controller;
        }

        /// <summary>A Sound asset with one blank one-second clip.</summary>
        protected static Sound Snd(string name)
        {
            Sound sound = Asset<Sound>(name);
            // The clip list is written by field name through Engine.Set.
            Engine.Set(sound, "_clips", new List<AudioClip> { Clip(name) });
            return sound;
        }

        /// <summary>How many copies of the named Sound are playing now.</summary>
        protected static int Played(string soundName) { return Engine.Roots().Count(g => g.name == "Sound " + soundName); }
    }
}
