using System.Collections.Generic;
using cakeslice;
using SolreVio;
using SolreVio.GameControl;
using SolreVio.GameEffects;
using SolreVio.ObjectEffects;
using SolreVio.ObjectPooling;
using SolreVio.SoundControl;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "game" scene: a room on a grid where two teams carry objects from the sidewalk to their spots,
/// with the camera, effects, decoration and music around it. Art and clips are blank placeholders.
/// </summary>
public static class GameScene
{
    // The roots in the order they are switched on: the grids before the objectives that snap to them.
    private static List<GameObject> roots;

    // Assets whose runtime state outlives the scene, as project files do: the pools keep their objects
    // and the music keeps playing when the scene is loaded again.
    private static readonly Dictionary<string, ScriptableObject> kept = new Dictionary<string, ScriptableObject>();

    /// <summary>
    /// Builds the objects switched off, sets their fields, then switches the roots on, as a scene load does.
    /// </summary>
    public static void Build()
    {
        roots = new List<GameObject>();

        PlayerTeam leftTeam = Team("LeftTeam", new Color(0.9f, 0.3f, 0.2f), 0);
        PlayerTeam rightTeam = Team("RightTeam", new Color(0.2f, 0.5f, 0.9f), 1);

        BuildCamera();
        BuildGrid();
        BuildGameplay(leftTeam, rightTeam);

        TargetLine line = LinePrefab();
        PoolableBehaviour hitEffect = Pooled("HitEffect", "HitEffectPool", 0.5f);
        ObjectEffectBase style = TargetStyle(Pooled("Sparkle", "SparklePool", 1f));
        TargetHomeObject lamp = TargetPrefab("Lamp", new Vector3(0.6f, 1.2f, 0.6f), new Color(1f, 0.9f, 0.5f),
            line, hitEffect, style);
        TargetHomeObject plant = TargetPrefab("Plant", new Vector3(0.7f, 1f, 0.7f), new Color(0.3f, 0.7f, 0.3f),
            line, hitEffect, style);
        TargetHomeObject crate = TargetPrefab("Crate", new Vector3(1f, 0.8f, 1f), new Color(0.6f, 0.4f, 0.2f),
            line, hitEffect, style);

        // Inside the room, so the room's lights hide the left team's spots. The lamp's spot is two cells
        // ahead of player 1's drop target at its spawn point: a short walk brings it over the spot.
        GameObject room = BuildRoom();
        GameObject left = Off("LeftObjectives", room.transform);
        left.AddComponent<ObjectiveTeamContainer>().team = leftTeam;
        AddObjective("LeftLampObjective", left.transform, new Vector3(-2f, 0f, 3f), lamp);
        AddObjective("LeftCrateObjective", left.transform, new Vector3(-3f, 0f, 6f), crate);

        // In the yard beside the room, always visible. Both teams want a crate: the sidewalk gets one,
        // for whichever team brings it home.
        GameObject right = Off("RightObjectives");
        right.AddComponent<ObjectiveTeamContainer>().team = rightTeam;
        AddObjective("RightPlantObjective", right.transform, new Vector3(6f, 0f, 2f), plant);
        AddObjective("RightCrateObjective", right.transform, new Vector3(6f, 0f, 5f), crate);

        BuildWindow();
        BuildDecoration();
        BuildEffectTriggers();
        BuildMusic();

        foreach (GameObject root in roots)
        {
            root.SetActive(true);
        }
    }

    /// <summary>
    /// The main camera on a rig, with shake, knockback and sway, and the full-screen flash.
    /// </summary>
    private static void BuildCamera()
    {
        GameObject rig = Off("CameraRig");
        rig.transform.position = new Vector3(0f, 11f, -9f);
        rig.transform.rotation = Quaternion.Euler(50f, 0f, 0f);

        GameObject cameraObject = Off("Main Camera", rig.transform);
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>().fieldOfView = 40f;
        ScreenShake shake = cameraObject.AddComponent<ScreenShake>();
        shake.defaultShake = new ScreenShakeData { frequency = 40f, strength = 0.3f, maxTime = 0.25f };
        shake.knockbackEnabled = true;
        shake.knockBackRestoreMove = 0.5f;
        shake.knockBackRestoreLerp = 6f;
        CameraSway sway = cameraObject.AddComponent<CameraSway>();
        sway.sway = new SinusValue { center = 0f, amplitude = 1.5f, frequency = 0.1f };

        GameObject hud = Off("HUD");
        hud.AddComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
        hud.AddComponent<Canvas>();

        GameObject flash = Off("Flash", hud.transform);
        flash.AddComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
        Image image = flash.AddComponent<Image>();
        ScreenFlash screenFlash = flash.AddComponent<ScreenFlash>();
        screenFlash.image = image;
        screenFlash.defaultTime = 0.25f;
    }

    /// <summary>
    /// The room's grid with its goal spawner and a snapped marker, and the sidewalk grid in front of the
    /// room where the objects to carry appear.
    /// </summary>
    private static void BuildGrid()
    {
        GameObject spawnObject = Engine.Prefab("Rug");
        Model("Model", spawnObject.transform, "Rug", new Color(0.7f, 0.2f, 0.3f));
        GameObject goalObject = Engine.Prefab("RugGoal");
        Model("Model", goalObject.transform, "Rug", Color.white);

        GameObject grid = Off("PerspectiveGrid");
        PerspectiveGrid perspectiveGrid = grid.AddComponent<PerspectiveGrid>();
        Engine.Set(perspectiveGrid, "size", 1f);
        Engine.Set(perspectiveGrid, "xDimension", 12);
        Engine.Set(perspectiveGrid, "zDimension", 12);
        ObjectiveSpawner spawner = grid.AddComponent<ObjectiveSpawner>();
        Engine.Set(spawner, "spawnObject", spawnObject);
        Engine.Set(spawner, "goalObject", goalObject);
        Engine.Set(spawner, "perspectiveGrid", perspectiveGrid);
        Engine.Set(spawner, "position", new Vector3(2f, 0f, 6f));

        GameObject marker = Off("SnapMarker");
        marker.transform.position = new Vector3(3.3f, 0f, -0.6f);
        marker.AddComponent<SnapScript>();

        // Cells x -4..3, z -4..-3: in front of the room (z 1 and up), clear of it.
        GameObject sidewalk = Off("Sidewalk");
        SidewalkGridScript sidewalkGrid = sidewalk.AddComponent<SidewalkGridScript>();
        Engine.Set(sidewalkGrid, "size", 1f);
        Engine.Set(sidewalkGrid, "xDimension", 8);
        Engine.Set(sidewalkGrid, "zDimension", 2);
        Engine.Set(sidewalkGrid, "GridPositionOffset", new Vector2(-4f, -4f));
    }

    /// <summary>
    /// The match rules (time, teams, characters, spawn points), the pause that slows time, and the
    /// player manager with the player prefab.
    /// </summary>
    private static void BuildGameplay(PlayerTeam leftTeam, PlayerTeam rightTeam)
    {
        GameObject gameplay = Off("GameplayController");
        // Players 1 and 2 face the room (+z) a cell in front of its wall; 3 and 4 stand behind them.
        Vector3[] spawns =
        {
            new Vector3(-2f, 0f, 0f), new Vector3(2f, 0f, 0f), new Vector3(-1f, 0f, -1f), new Vector3(1f, 0f, -1f)
        };
        List<Transform> spawnPoints = new List<Transform>();
        for (int i = 0; i < spawns.Length; i++)
        {
            GameObject point = Off("SpawnPoint" + (i + 1), gameplay.transform);
            point.transform.position = spawns[i];
            spawnPoints.Add(point.transform);
        }

        GameplayController controller = gameplay.AddComponent<GameplayController>();
        controller.timeLimit = 120f;
        controller.leftTeam = leftTeam;
        controller.rightTeam = rightTeam;
        controller.characterDatas = new List<CharacterData>
        {
            Character("Character-Mover", 0), Character("Character-Lifter", 1)
        };
        controller.playerSpawnPoints = spawnPoints;
        GameController_PauseTime pauseTime = gameplay.AddComponent<GameController_PauseTime>();
        pauseTime.toZeroSpeed = 4f;
        pauseTime.toNormalSpeed = 2f;

        GameObject manager = Off("PlayerManager");
        Engine.Set(manager.AddComponent<PlayerManager>(), "PlayerPrefab", PlayerPrefab());
    }

    /// <summary>
    /// The player: input, movement, reach, carrying with its drop indicator, team, textures and a
    /// flashlight. Facing +z, its drop target is one cell ahead on the ground.
    /// </summary>
    private static GameObject PlayerPrefab()
    {
        GameObject player = Engine.Prefab("Player");
        MeshRenderer front = Model("Front", player.transform, "PlayerQuad", Color.white);
        MeshRenderer back = Model("Back", player.transform, "PlayerQuad", Color.white);
        back.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        Transform pickupTarget = Point("PickupTarget", player.transform, new Vector3(0f, 1.3f, 0.9f));
        Transform dropTarget = Point("DropTarget", player.transform, new Vector3(0f, 0f, 1f));
        Transform tossDirection = Point("TossDirection", player.transform, new Vector3(0f, 1.3f, 0.9f));
        tossDirection.localRotation = Quaternion.Euler(-15f, 0f, 0f);
        GameObject pickupBox = Off("PickupCollisionBox", player.transform);
        pickupBox.transform.localPosition = new Vector3(0f, 0.6f, 0.3f);
        GameObject flashlight = Off("Flashlight", player.transform);
        flashlight.transform.localPosition = new Vector3(0f, 1f, 0.4f);

        player.AddComponent<Rigidbody>();
        player.AddComponent<PlayerController>();
        player.AddComponent<PlayerInput>();
        player.AddComponent<PlayerMovement>();
        SphereCollider reach = player.AddComponent<SphereCollider>();
        reach.isTrigger = true;
        reach.center = new Vector3(0f, 0.8f, 0.6f);
        reach.radius = 1.2f;
        player.AddComponent<PlayerInteractController>();

        PlayerCarryController carry = player.AddComponent<PlayerCarryController>();
        carry.pickupCollisionSpeed = Lerp(4f, 8f);
        carry.pickupSpeed = Lerp(3f, 6f);
        carry.targetRotationOffsetSpeed = Lerp(360f, 10f);
        carry.pickupTarget = pickupTarget;
        carry.dropTarget = dropTarget;
        carry.tossDirection = tossDirection;
        carry.pickupCollisionBox = pickupBox.AddComponent<BoxCollider>();
        carry.prefab = DropIndicatorPrefab();
        carry.dropSpeed = 3f;
        // A default-mode force of 600 gives a 1 kg object 12 m/s in one fixed step.
        carry.tossStrength = 600f;
        carry.pickupSound = Sound("Pickup");
        carry.throwSound = Sound("Throw");
        carry.rotateSound = Sound("Rotate");

        player.AddComponent<PlayerTeamController>();
        PlayerTextureController texture = player.AddComponent<PlayerTextureController>();
        texture.frontRenderer = front;
        texture.backRenderer = back;
        player.AddComponent<PlayerInteractTester>();

        Light light = flashlight.AddComponent<Light>();
        light.range = 6f;
        light.enabled = false;
        PlayerFlashLight flashLight = flashlight.AddComponent<PlayerFlashLight>();
        flashLight.flashLight = light;
        flashLight.soundFlashOn = Sound("FlashlightOn");
        flashLight.soundFlashOff = Sound("FlashlightOff");

        return player;
    }

    /// <summary>
    /// The marker under the cell where a carried object would land.
    /// </summary>
    private static PlayerDropIndicator DropIndicatorPrefab()
    {
        GameObject indicator = Engine.Prefab("PlayerDropIndicator");
        indicator.transform.position = new Vector3(0f, 0.01f, 0f);
        Model("Marker", indicator.transform, "Quad", new Color(1f, 1f, 1f, 0.5f));
        PlayerDropIndicator drop = indicator.AddComponent<PlayerDropIndicator>();
        drop.moveSpeed = Lerp(10f, 15f);
        return drop;
    }

    /// <summary>
    /// The line drawn from a carried object to its spot.
    /// </summary>
    private static TargetLine LinePrefab()
    {
        GameObject line = Engine.Prefab("TargetLine");
        LineRenderer renderer = line.AddComponent<LineRenderer>();
        renderer.startWidth = 0.05f;
        renderer.endWidth = 0.05f;
        return line.AddComponent<TargetLine>();
    }

    /// <summary>
    /// A pooled effect that returns itself after its lifetime, with its pool asset.
    /// </summary>
    private static PoolableBehaviour Pooled(string name, string poolName, float lifetime)
    {
        ObjectPool pool = Kept<ObjectPool>(poolName);
        GameObject effect = Engine.Prefab(name);
        effect.AddComponent<ParticleSystem>();
        PoolableBehaviour poolable = effect.AddComponent<PoolableBehaviour>();
        poolable.pool = pool;
        effect.AddComponent<PoolAttachment_Lifetime>().lifeTime.time = lifetime;
        Engine.Set(pool, "_poolPrefab", poolable);
        return poolable;
    }

    /// <summary>
    /// The style of the objects to carry: a flash, shake, sound and sparkle when claimed, a sound when
    /// grabbed, and a weaker flash, shake and sound when a claim is lost.
    /// </summary>
    private static ObjectEffectBase TargetStyle(PoolableBehaviour sparkle)
    {
        EffectEventType success = EffectEventType.Find("ET-ResultSuccess");
        EffectEventType interact = EffectEventType.Find("ET-PlayerInteract");
        EffectEventType fail = EffectEventType.Find("ET-ResultFail");

        ObjectEffect_ScreenFlash flash = Asset<ObjectEffect_ScreenFlash>("FX-ScreenFlash-Result");
        flash.reactions.Add(new ObjectEffect_ScreenFlashReaction
        {
            eventType = success, color = new Color(1f, 1f, 1f, 0.6f), flashTime = 0.3f
        });
        flash.reactions.Add(new ObjectEffect_ScreenFlashReaction
        {
            eventType = fail, color = new Color(1f, 0.2f, 0.2f, 0.4f), flashTime = -1f
        });

        ObjectEffect_ScreenShake shake = Asset<ObjectEffect_ScreenShake>("FX-ScreenShake-Result");
        shake.reactions.Add(new ObjectEffect_ScreenShakeReaction
        {
            eventType = success, shakeStrength = new RandomFloat { min = 0.15f, max = 0.25f }
        });
        shake.reactions.Add(new ObjectEffect_ScreenShakeReaction
        {
            eventType = fail, shakeStrength = new RandomFloat { min = 0.05f, max = 0.1f }
        });

        ObjectEffect_Sound sound = Asset<ObjectEffect_Sound>("FX-Sound-Target");
        sound.reactions.Add(new ObjectEffect_SoundReaction { eventType = interact, playSound = Sound("Grab") });
        sound.reactions.Add(new ObjectEffect_SoundReaction { eventType = success, playSound = Sound("Claim") });
        sound.reactions.Add(new ObjectEffect_SoundReaction
        {
            eventType = fail, playSound = Sound("Unclaim"), volumeModifier = 0.7f
        });

        ObjectEffect_Spawn spawn = Asset<ObjectEffect_Spawn>("FX-Spawn-Sparkle");
        spawn.reactions.Add(new ObjectEffect_SpawnReaction
        {
            eventType = success, spawnObject = sparkle, offset = new Vector3(0f, 1f, 0f)
        });

        ObjectStyle style = Asset<ObjectStyle>("Style-TargetHome");
        style.effects.AddRange(new ObjectEffectBase[] { flash, shake, sound, spawn });
        return style;
    }

    /// <summary>
    /// An object to carry home: picked up, snapped to the grid, claimed on its spot, outlined when
    /// hovered, with hit effects and its effect style.
    /// </summary>
    private static TargetHomeObject TargetPrefab(string name, Vector3 size, Color color, TargetLine line,
        PoolableBehaviour hitEffect, ObjectEffectBase style)
    {
        GameObject target = Engine.Prefab(name);
        MeshRenderer model = Model("Model", target.transform, name, color);
        model.transform.localPosition = new Vector3(0f, size.y / 2f, 0f);
        model.transform.localScale = size;
        model.gameObject.AddComponent<Outline>();

        target.AddComponent<Rigidbody>().mass = 1f;
        BoxCollider box = target.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, size.y / 2f, 0f);
        box.size = size;
        target.AddComponent<PickupableObject>().pickupCollisionSize = size;
        SnappableObject snap = target.AddComponent<SnappableObject>();
        snap.heightOffset = 0f;
        snap.snapSpeed = Lerp(2f, 8f);
        snap.breakSnapThreshold = 8f;
        snap.snapSound = Sound("Snap");
        target.AddComponent<InteractableObject>();
        TargetHomeObject home = target.AddComponent<TargetHomeObject>();
        home.linePrefab = line;
        target.AddComponent<ScoringObject>().scoreValue = 10;
        target.AddComponent<HighlightObject>();

        CollisionHitController hits = target.AddComponent<CollisionHitController>();
        hits.hitEffects = hitEffect;
        hits.impactThreshold = 2f;
        hits.velocityPerScale = 4f;
        hits.hitSound = Sound("Hit");
        hits.velocityPerVolume = 10f;
        hits.velocityPerPitch = 8f;
        hits.velocityPerScreenShake = 40f;

        target.AddComponent<EffectController>().effects.Add(style);
        return home;
    }

    /// <summary>
    /// A team spot: it snaps itself to the grid and spawns its object on the sidewalk when it wakes.
    /// </summary>
    private static void AddObjective(string name, Transform team, Vector3 position, TargetHomeObject targetObject)
    {
        GameObject spot = Off(name, team);
        spot.transform.position = position;
        Objective objective = spot.AddComponent<Objective>();
        objective.targetObject = targetObject;
        objective.showDelay = new RandomFloat { min = 0f, max = 0.2f };
    }

    /// <summary>
    /// The room: its lights, the light switch and the door by the entrance on its front wall (z 1).
    /// </summary>
    private static GameObject BuildRoom()
    {
        GameObject room = Off("Room");
        GameObject ceilingLight = Off("CeilingLight", room.transform);
        ceilingLight.transform.position = new Vector3(-1f, 3f, 4f);
        ceilingLight.AddComponent<Light>().range = 8f;
        GameObject deskLight = Off("DeskLight", room.transform);
        deskLight.transform.position = new Vector3(2f, 1.5f, 6f);
        deskLight.AddComponent<Light>().range = 3f;
        room.AddComponent<RoomLight>();

        GameObject lightSwitch = Off("LightSwitch", room.transform);
        lightSwitch.transform.position = new Vector3(-1.2f, 1.2f, 1f);
        GameObject pivot = Off("Pivot", lightSwitch.transform);
        GameObject icon = Off("Icon", lightSwitch.transform);
        icon.transform.localPosition = new Vector3(0f, 0.3f, -0.05f);
        BoxCollider switchBox = lightSwitch.AddComponent<BoxCollider>();
        switchBox.size = new Vector3(0.3f, 0.4f, 0.1f);
        lightSwitch.AddComponent<InteractableObject>();
        InteractableLightSwitch switchScript = lightSwitch.AddComponent<InteractableLightSwitch>();
        switchScript.switchAngle = 45f;
        switchScript.soundSwitchOn = Sound("SwitchOn");
        switchScript.soundSwitchOff = Sound("SwitchOff");
        switchScript.pivot = pivot.transform;
        switchScript.pivotSpeed = Lerp(180f, 10f);
        switchScript.iconOn = new Sprite { name = "LightOn" };
        switchScript.iconOff = new Sprite { name = "LightOff" };
        switchScript.iconRender = icon.AddComponent<SpriteRenderer>();

        // Hinged at its left edge; the panel reaches 1 m to the right.
        GameObject door = Off("Door", room.transform);
        door.transform.position = new Vector3(-0.5f, 0f, 1f);
        MeshRenderer panel = Model("Panel", door.transform, "Door", new Color(0.5f, 0.35f, 0.2f));
        panel.transform.localPosition = new Vector3(0.5f, 1f, 0f);
        BoxCollider doorBox = door.AddComponent<BoxCollider>();
        doorBox.center = new Vector3(0.5f, 1f, 0f);
        doorBox.size = new Vector3(1f, 2f, 0.1f);
        door.AddComponent<InteractableObject>();
        InteractableDoor doorScript = door.AddComponent<InteractableDoor>();
        doorScript.doorMaxAngle = 90f;
        doorScript.doorSpeed = Lerp(90f, 4f);
        doorScript.openSound = Sound("DoorOpen");
        doorScript.closeSound = Sound("DoorClose");

        return room;
    }

    /// <summary>
    /// The glass in the room's right wall: a hard enough throw breaks it, with the scene's one slow motion.
    /// </summary>
    private static void BuildWindow()
    {
        GameObject window = Off("Window");
        window.transform.position = new Vector3(4f, 1.2f, 4f);
        window.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        GameObject glass = Off("Glass", window.transform);
        Model("Pane", glass.transform, "Quad", new Color(0.8f, 0.9f, 1f, 0.3f));
        GameObject frame = Off("Frame", window.transform);
        GameObject shards = Off("Shards", window.transform);

        // The trigger is the window's first collider; the solid one only blocks after a weak hit.
        BoxCollider trigger = window.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(1.2f, 1.2f, 0.3f);
        BoxCollider solid = frame.AddComponent<BoxCollider>();
        solid.size = new Vector3(1.2f, 1.2f, 0.1f);
        solid.enabled = false;

        DestructableImpact impact = window.AddComponent<DestructableImpact>();
        impact.glassTrigger = trigger;
        impact.hitCollider = solid;
        impact.hitTime = new TimerValue { time = 0.2f };
        impact.destructionEffect = shards.AddComponent<ParticleSystem>();
        impact.destructionSound = Sound("GlassBreak");
        impact.disableObject = glass;
        impact.slomoScale = 0.2f;
        impact.toSlomoSpeed = 4f;
        // Counted in scaled time: 0.4 s at 0.2 is about two real seconds.
        impact.slomoTime = new TimerValue { time = 0.4f };
        impact.restoreTimeSpeed = 2f;
        impact.powerThreshold = 6f;
    }

    /// <summary>
    /// A sign facing the camera, a pigeon on the sidewalk and a chimney puffing pooled smoke.
    /// </summary>
    private static void BuildDecoration()
    {
        GameObject sign = Off("Sign");
        sign.transform.position = new Vector3(-5f, 1.5f, -2f);
        sign.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "Sign" };
        sign.AddComponent<LookAtCamera>();

        GameObject pigeon = Off("Pigeon");
        pigeon.transform.position = new Vector3(4.5f, 0f, -3.5f);
        SpriteRenderer pigeonRenderer = pigeon.AddComponent<SpriteRenderer>();
        SpriteAnimator animator = pigeon.AddComponent<SpriteAnimator>();
        animator.frameRenderer = pigeonRenderer;
        for (int i = 0; i < 4; i++)
        {
            animator.frames.Add(new Sprite { name = "Pigeon" + i });
        }
        animator.animateOnStart = true;
        animator.loop = true;
        animator.frameInterval = 120f;
        pigeon.AddComponent<SpriteYSorter>();

        ObjectPool puffs = Kept<ObjectPool>("DemoObjPool");
        GameObject puff = Engine.Prefab("DemoObj");
        SpriteRenderer puffRenderer = puff.AddComponent<SpriteRenderer>();
        puffRenderer.sprite = new Sprite { name = "Smoke" };
        puffRenderer.color = new Color(0.8f, 0.8f, 0.8f, 0.7f);
        DemoObj demoObj = puff.AddComponent<DemoObj>();
        demoObj.pool = puffs;
        demoObj.spriteRender = puffRenderer;
        demoObj.velocityMin = new Vector2(-0.3f, 0.5f);
        demoObj.velocityMax = new Vector2(0.3f, 1.2f);
        puff.AddComponent<PoolAttachment_Lifetime>().lifeTime.time = 2.5f;
        Engine.Set(puffs, "_poolPrefab", demoObj);

        GameObject chimney = Off("DemoSpawner");
        chimney.transform.position = new Vector3(-3f, 4f, 7f);
        DemoSpawner spawner = chimney.AddComponent<DemoSpawner>();
        spawner.spawnObject = demoObj;
        spawner.emission = 2f;
        spawner.emit = true;
    }

    /// <summary>
    /// Objects playing a small effect when they appear, at random idle intervals, and when a game event
    /// is raised.
    /// </summary>
    private static void BuildEffectTriggers()
    {
        GameObject streetlight = Off("Streetlight");
        streetlight.transform.position = new Vector3(5f, 0f, -2f);
        EffectController streetlightEffects = streetlight.AddComponent<EffectController>();
        streetlightEffects.effects.Add(SoundEffect("FX-Sound-Appear", "ET-Appear", "Hum"));
        streetlight.AddComponent<EffectTrigger_Appear>();

        GameObject chime = Off("WindChime");
        chime.transform.position = new Vector3(-4f, 2f, 1f);
        EffectController chimeEffects = chime.AddComponent<EffectController>();
        chimeEffects.effects.Add(SoundEffect("FX-Sound-Chime", "ET-IdleHit", "Chime"));
        chime.AddComponent<EffectTrigger_IdleHits>().hitInterval = new RandomFloat { min = 2f, max = 5f };

        // Nothing in the scene raises the event: whoever holds the asset calls its Trigger().
        GameObject doorbell = Off("Doorbell");
        doorbell.transform.position = new Vector3(0.8f, 1.2f, 1f);
        EffectController doorbellEffects = doorbell.AddComponent<EffectController>();
        doorbellEffects.effects.Add(SoundEffect("FX-Sound-Doorbell", "ET-Doorbell", "DingDong"));
        EffectTrigger_GameEvent eventTrigger = doorbell.AddComponent<EffectTrigger_GameEvent>();
        eventTrigger.gameEvent = Asset<GameEvent>("DoorbellRung");
        eventTrigger.triggerEventType = EffectEventType.Find("ET-Doorbell");
    }

    /// <summary>
    /// The match music (depth 0) and street ambience (depth 1), both started on awake; the ambience
    /// object's MusicStop stops depth 1 when called.
    /// </summary>
    private static void BuildMusic()
    {
        GameObject music = Off("Music");
        music.AddComponent<MusicPlay>().track = Track("GameMusic", 0);

        GameObject ambience = Off("Ambience");
        ambience.AddComponent<MusicPlay>().track = Track("StreetAmbience", 1);
        MusicStop stop = ambience.AddComponent<MusicStop>();
        stop.depth = 1;
        stop.stopOnAwake = false;
    }

    private static PlayerTeam Team(string name, Color color, int outlineColorIndex)
    {
        PlayerTeam team = Asset<PlayerTeam>(name);
        team.teamColor = color;
        team.outlineColorIndex = outlineColorIndex;
        team.highlightMaterial = new Material { name = name + "Highlight", color = color.WithA(0.5f) };
        return team;
    }

    private static CharacterData Character(string name, int id)
    {
        CharacterData character = Asset<CharacterData>(name);
        character.Id = id;
        character.FrontTexture = new Material { name = name + "Front" };
        character.BackTexture = new Material { name = name + "Back" };
        return character;
    }

    private static MusicTrack Track(string name, int depth)
    {
        MusicTrack track = Kept<MusicTrack>(name);
        if (track.musicClip == null)
        {
            Engine.Set(track, "_depth", depth);
            Engine.Set(track, "_musicClip", Clip(name, 60f));
        }
        return track;
    }

    private static ObjectEffect_Sound SoundEffect(string name, string eventTypeName, string soundName)
    {
        ObjectEffect_Sound effect = Asset<ObjectEffect_Sound>(name);
        effect.reactions.Add(new ObjectEffect_SoundReaction
        {
            eventType = EffectEventType.Find(eventTypeName), playSound = Sound(soundName)
        });
        return effect;
    }

    /// <summary>
    /// A child drawing a blank mesh in a plain material.
    /// </summary>
    private static MeshRenderer Model(string name, Transform parent, string meshName, Color color)
    {
        GameObject model = Off(name, parent);
        MeshRenderer renderer = model.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material { name = meshName, color = color };
        model.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = meshName };
        return renderer;
    }

    private static Transform Point(string name, Transform parent, Vector3 localPosition)
    {
        Transform point = Off(name, parent).transform;
        point.localPosition = localPosition;
        return point;
    }

    /// <summary>
    /// A root is made switched off and switched on at the end of Build; a child (of the scene or of a
    /// prefab) follows its parent.
    /// </summary>
    private static GameObject Off(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent == null)
        {
            go.SetActive(false);
            roots.Add(go);
        }
        else
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    private static T Asset<T>(string name) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    private static T Kept<T>(string name) where T : ScriptableObject
    {
        ScriptableObject asset;
        if (!kept.TryGetValue(name, out asset))
        {
            asset = Asset<T>(name);
            kept[name] = asset;
        }
        return (T)asset;
    }

    private static Sound Sound(string name)
    {
        Sound sound = Asset<Sound>(name);
        Engine.Set(sound, "_clips", new List<AudioClip> { Clip(name) });
        return sound;
    }

    private static AudioClip Clip(string name, float seconds = 0.5f)
    {
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    private static LerpMoveValue Lerp(float move, float lerp)
    {
        return new LerpMoveValue { moveSpeed = move, lerpSpeed = lerp };
    }
}
