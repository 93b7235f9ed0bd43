/*
 * Builds the menu scene from code in two stages: MakeAssets fills the static fields with
 * project-level assets and two prefabs, made once and reused by later loads, and Build then lays
 * out the scene. Build creates its top-level objects switched off through Root, wires a world
 * camera, a separate interface camera carrying the canvas, five screens on two layers with their
 * buttons, menu input and layered music, and switches every root on only at the end. UI, Label,
 * MakeScreen, Button and NavigationButton stack RectTransform objects under a parent, so only
 * roots need activating.
 */
using System.Collections.Generic;
using SolreVio;
using SolreVio.ObjectEffects;
using SolreVio.SceneControl;
using SolreVio.ScreenControl;
using SolreVio.SoundControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the menu scene in code: what the scene file and its prefabs would hold, with blank
/// placeholder art and clips.
/// </summary>
public static class MenuScene
{
    // Assets belong to the project, not the scene: made once and shared by every load.
    static Sprite placeholderSprite;
    static Material blurMaterial;
    static IntVariable menuMode;
    static ScreenWorldPointAsset worldPointAsset;
    static MusicTrack menuTheme;
    static ObjectEffect_Sound clickEffect;
    /// <summary>
    /// The two prefabs also act as the made-once flag: MakeAssets checks scoreEntryPrefab and, when
    /// it is null, rebuilds every static asset together.
    /// </summary>
    static GameObject scoreEntryPrefab;
    static GameObject dropDownOptionPrefab;

    /// <summary>
    /// Filled by Root during one Build and replaced at the start of the next; children are never
    /// added, since they follow their root's active state.
    /// </summary>
    static List<GameObject> roots;

    public static void Build()
    {
        // Must run first: the builders below read menuTheme, clickEffect, blurMaterial and both
        // prefabs.
        MakeAssets();
        roots = new List<GameObject>();

        Root("EventSystem").AddComponent<EventSystem>();

        GameObject mainCamera = Root("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.transform.position = new Vector3(0f, 1f, -10f);
        mainCamera.AddComponent<Camera>();

        // The interface camera sits apart from the world; the canvas is in front of it.
        GameObject uiCamera = Root("UI Camera");
        uiCamera.transform.position = new Vector3(100f, 0f, 0f);
        Camera uiCameraComponent = uiCamera.AddComponent<Camera>();
        // An orthographic size of 5 is half the view height, so the interface camera shows 10
        // world units vertically.
        uiCameraComponent.orthographic = true;
        uiCameraComponent.orthographicSize = 5f;

        GameObject canvas = UI("Canvas", uiCamera.transform, 1920f, 1080f);
        // Ten units ahead along the camera's local z, between the default near and far clip
        // planes.
        canvas.transform.localPosition = new Vector3(0f, 0f, 10f);
        canvas.AddComponent<Canvas>().worldCamera = uiCameraComponent;
        canvas.AddComponent<GraphicRaycaster>();
        canvas.AddComponent<CanvasController>();
        canvas.AddComponent<ScreenEditorOrganisor>().organise = true;

        // Layer 0: main, options and credits are consecutive siblings for the next buttons.
        ScreenBase main = MakeScreen("MainScreen", canvas.transform, 0);
        ScreenBase options = MakeScreen("OptionsScreen", canvas.transform, 0);
        ScreenBase credits = MakeScreen("CreditsScreen", canvas.transform, 0);
        // The locked screen gets only a label; its lockedOpening flag is set at the end of Build.
        ScreenBase locked = MakeScreen("LockedScreen", canvas.transform, 0);
        // The only layer 1 screen; BuildPopup links it to layer 0.
        ScreenBase popup = MakeScreen("PopupScreen", canvas.transform, 1);
        canvas.AddComponent<ScreenOpenOnStart>().openScreens.Add(main);

        // All five screens exist before any button is wired, because main's buttons target
        // options, popup and locked, and credits' buttons target main and popup.
        BuildMain(main, options, popup, locked);
        BuildOptions(options);
        BuildCredits(credits, main, popup);
        Label("LockedText", locked.transform, "Locked");
        BuildPopup(popup);

        Root("MenuInput").AddComponent<MenuInputController>();

        MusicPlay music = Root("MenuMusic").AddComponent<MusicPlay>();
        music.track = menuTheme;
        // FadeTime wraps a custom value, so the theme starts with a 0.5 s crossfade and the layer
        // toggle below uses 0.25 s.
        music.crossFadeTime = FadeTime(0.5f);

        ToggleMusicLayer toggle = Root("MusicToggle").AddComponent<ToggleMusicLayer>();
        toggle.track = menuTheme;
        toggle.crossFadeTime = FadeTime(0.25f);
        // Copied from the track, which MakeAssets gave depth 0 through its _depth field.
        toggle.depth = menuTheme.depth;

        // Switched on as the scene load wakes them, after their fields are in.
        foreach (GameObject root in roots)
        {
            // Children wake with their root: the canvas and all screens come on with "UI Camera",
            // before MenuInput and the music roots later in the list.
            root.SetActive(true);
        }

        // Not a serialized setting: set at run time.
        locked.lockedOpening = true;
    }

    static void BuildMain(ScreenBase main, ScreenBase options, ScreenBase popup, ScreenBase locked)
    {
        NavigationButton("MainOptionsButton", main, NavigationType.openTarget, options);
        // No target: next moves by sibling order among main, options and credits.
        NavigationButton("MainNextButton", main, NavigationType.next, null);
        NavigationButton("MainPopupButton", main, NavigationType.toggleTarget, popup);
        NavigationButton("MainLockedButton", main, NavigationType.openTarget, locked);
        // Opens a fixed web address when used.
        Button<ScreenInteraction_URL>("MainUrlButton", main).url = "https://example.com/couch-party/news";

        ScreenInteraction_SceneSwap play = Button<ScreenInteraction_SceneSwap>("MainPlayButton", main);
        play.targetScene = "game";
        // clickEffect has one reaction, the click sound on ET-InputRelease, so this controller
        // plays only that.
        play.gameObject.AddComponent<EffectController>().effects.Add(clickEffect);
        // A zero-size child carrying the trigger that passes the button's interactions to the
        // controller above.
        UI("MainPlayEffects", play.transform, 0f, 0f).AddComponent<EffectTrigger_ScreenInteractable>();

        Button<ScreenInteraction_Quit>("MainQuitButton", main);
    }

    /// <summary>
    /// The popup on layer 1 closes with any switch on layer 0; its buttons run left to right.
    /// </summary>
    static void BuildPopup(ScreenBase popup)
    {
        // Overrides the vertical direction MakeScreen set, so the popup's two buttons are stepped
        // through sideways.
        popup.GetComponent<UIControllerList>().inputDirection = UIControllerList.VerHor.horizontal;
        ScreenLinker linker = popup.gameObject.AddComponent<ScreenLinker>();
        linker.linkToLayer = 0;
        linker.linkType = ScreenLinkType.linkedToAny;

        NavigationButton("PopupCloseButton", popup, NavigationType.close, null);
        ScreenInteraction_Navigation back = NavigationButton("PopupBackButton", popup, NavigationType.previous, null);
        // Back goes to the previous screen on layer 0, not simply the last screen opened.
        back.previousNavigation = PreviousNavigationType.targetLayer;
        back.backTargetLayer = 0;
    }

    static void BuildOptions(ScreenBase options)
    {
        // Options uses regular back navigation, credits global, and the popup targetLayer, giving
        // the three modes one button each.
        NavigationButton("OptionsBackButton", options, NavigationType.previous, null).previousNavigation = PreviousNavigationType.regular;
        NavigationButton("OptionsNextButton", options, NavigationType.next, null);

        GameObject blur = UI("OptionsBlur", options.transform, 1920f, 1080f);
        // Full-screen image using the shared blur material; BlurMatchCanvasGroup is capped at a
        // blur of 2.
        blur.AddComponent<Image>().material = blurMaterial;
        blur.AddComponent<BlurMatchCanvasGroup>().maxBlur = 2f;

        ModeSetter mode = UI("OptionsMode", options.transform, 0f, 0f).AddComponent<ModeSetter>();
        // Pairs the shared MenuMode asset with the value 2.
        mode.modeAsset = menuMode;
        mode.modeValue = 2;

        GameObject dropDown = UI("OptionsDropDown", options.transform, 300f, 0f);
        // The drop-down and its body start zero high; only the content has a height of 120, and
        // the panel is given that rect with 10 units of padding.
        GameObject body = UI("OptionsDropDownBody", dropDown.transform, 300f, 0f);
        body.AddComponent<CanvasGroup>();
        GameObject content = UI("OptionsDropDownContent", body.transform, 300f, 120f);
        DropDownPanel panel = dropDown.AddComponent<DropDownPanel>();
        panel.content = (RectTransform)content.transform;
        panel.contentPadding = 10f;
        panel.heightMatchSpeed = new LerpMoveValue { moveSpeed = 400f, lerpSpeed = 10f };
        panel.alphaSpeed = new LerpMoveValue { moveSpeed = 3f, lerpSpeed = 10f };
        // Available only because MakeAssets already built the option prefab with a
        // DropDownPanelButton.
        panel.buttonPrefab = dropDownOptionPrefab.GetComponent<DropDownPanelButton>();

        GameObject progress = UI("OptionsProgress", options.transform, 200f, 200f);
        Image bar = UI("OptionsProgressBar", progress.transform, 200f, 200f).AddComponent<Image>();
        bar.sprite = placeholderSprite;
        // Radial fill from twelve o'clock going clockwise, empty at fillAmount 0.
        bar.fillOrigin = (int)Image.Origin360.Top;
        bar.fillClockwise = true;
        bar.fillAmount = 0f;
        ProgressBar_Circle circle = progress.AddComponent<ProgressBar_Circle>();
        circle.barImage = bar;
        circle.maxValue = 100f;
        circle.barMatchSpeed = new LerpMoveValue { moveSpeed = 20f, lerpSpeed = 5f };
        circle.startPointPivot = UI("OptionsProgressStart", progress.transform, 0f, 0f).transform;
        // Two zero-size pivots under the bar for the circle's start and end points.
        circle.endPointPivot = UI("OptionsProgressEnd", progress.transform, 0f, 0f).transform;
    }

    static void BuildCredits(ScreenBase credits, ScreenBase main, ScreenBase popup)
    {
        NavigationButton("CreditsPreviousButton", credits, NavigationType.previous, null).previousNavigation = PreviousNavigationType.global;
        NavigationButton("CreditsHomeButton", credits, NavigationType.openTarget, main);
        NavigationButton("CreditsPopupButton", credits, NavigationType.openTarget, popup);

        // The credit lines, laid out top to bottom; the fourth waits outside the list.
        GameObject lines = UI("CreditsLines", credits.transform, 400f, 300f);
        GameObject linesContent = UI("CreditsLinesContent", lines.transform, 400f, 0f);
        ScreenList list = lines.AddComponent<ScreenList>();
        list.scrollViewContents = (RectTransform)linesContent.transform;
        list.direction = ScreenList.ListDirection.down;
        // Each line is 400 wide with its own height: 40, 60 and 30 for the three listed items, 50
        // for the fourth.
        list.items.Add((RectTransform)Label("CreditsLine1", linesContent.transform, "Design", 40f).transform);
        list.items.Add((RectTransform)Label("CreditsLine2", linesContent.transform, "Code", 60f).transform);
        list.items.Add((RectTransform)Label("CreditsLine3", linesContent.transform, "Music", 30f).transform);
        Label("CreditsLine4", lines.transform, "Thanks", 50f);

        GameObject point = UI("CreditsWorldPoint", credits.transform, 0f, 0f);
        // Local position, so the point moves with the credits screen.
        point.transform.localPosition = new Vector3(2f, 1f, 0f);
        point.AddComponent<ScreenWorldPoint>().asset = worldPointAsset;

        GameObject scores = UI("ScoreList", credits.transform, 400f, 300f);
        GameObject scoresContent = UI("ScoreListContent", scores.transform, 400f, 300f);
        GameObject empty = Label("ScoreListEmpty", scores.transform, "No scores yet").gameObject;
        // The empty-list label starts hidden; the controller is handed it as noItemsIndicator.
        empty.SetActive(false);
        DemoListController scoreList = scores.AddComponent<DemoListController>();
        scoreList.elementPrefab = scoreEntryPrefab.GetComponent<DemoListElement>();
        scoreList.targetContainer = scoresContent.transform;
        scoreList.noItemsIndicator = empty;
        scoreList.selectionType = SelectionType.single;
        scoreList.dataItems.Add(new DemoListItem { icon = placeholderSprite, name = "Ada", score = 120 });
        scoreList.dataItems.Add(new DemoListItem { icon = placeholderSprite, name = "Bo", score = 95 });
        scoreList.dataItems.Add(new DemoListItem { icon = placeholderSprite, name = "Cy", score = 60 });
        // A fourth entry kept apart from the three starting items, alongside doAt set to 1.
        scoreList.addItem = new DemoListItem { icon = placeholderSprite, name = "Dee", score = 80 };
        scoreList.doAt = 1;
    }

    static void MakeAssets()
    {
        // A prefab is gone once the world is reset; then everything is made again.
        if (scoreEntryPrefab != null)
        {
            return;
        }

        placeholderSprite = new Sprite { name = "Placeholder" };
        blurMaterial = new Material { name = "BlurMaterial" };

        menuMode = ScriptableObject.CreateInstance<IntVariable>();
        menuMode.name = "MenuMode";

        worldPointAsset = ScriptableObject.CreateInstance<ScreenWorldPointAsset>();
        worldPointAsset.name = "MenuWorldPoint";

        // Two layers for ToggleMusicLayer: the base on, the second off at the start.
        menuTheme = ScriptableObject.CreateInstance<MusicTrack>();
        menuTheme.name = "MenuTheme";
        // Private serialized fields have no public setters, so Engine.Set writes them by name.
        Engine.Set(menuTheme, "_depth", 0);
        Engine.Set(menuTheme, "_volume", 0.8f);
        Engine.Set(menuTheme, "_singleLayer", false);
        // Two 8 s mono clips of 352800 samples each; the second list gives layer on or off, base
        // on and drums off.
        Engine.Set(menuTheme, "_musicLayers", new List<AudioClip> { Clip("MenuThemeBase", 8f), Clip("MenuThemeDrums", 8f) });
        Engine.Set(menuTheme, "_defaultActiveLayers", new List<bool> { true, false });
        Engine.Set(menuTheme, "_defaultLayerCrossFadeTime", 0.5f);

        Sound click = ScriptableObject.CreateInstance<Sound>();
        click.name = "ClickSound";
        Engine.Set(click, "_clips", new List<AudioClip> { Clip("Click", 0.1f) });
        // Click clip is 0.1 s, 4410 samples, played at volume 0.6.
        Engine.Set(click, "_volume", 0.6f);

        clickEffect = ScriptableObject.CreateInstance<ObjectEffect_Sound>();
        clickEffect.name = "FX-Click";
        // EffectEventType.Find looks the event type up by name, so the reaction fires on input
        // release.
        clickEffect.reactions.Add(new ObjectEffect_SoundReaction { eventType = EffectEventType.Find("ET-InputRelease"), playSound = click });

        // The list element: a selectable row with an icon, a name and a score.
        scoreEntryPrefab = Engine.Prefab("ScoreEntry");
        Image icon = UI("ScoreEntryIcon", scoreEntryPrefab.transform, 40f, 40f).AddComponent<Image>();
        icon.sprite = placeholderSprite;
        Text entryName = Label("ScoreEntryName", scoreEntryPrefab.transform, "");
        Text entryScore = Label("ScoreEntryScore", scoreEntryPrefab.transform, "");
        // The root rect is added after the children: a 400 by 40 row holding icon, name and score.
        AddRect(scoreEntryPrefab, 400f, 40f);
        // Selectable so the list can pick a single row, as BuildCredits sets with
        // SelectionType.single.
        scoreEntryPrefab.AddComponent<ScreenInteractable>().canBeSelected = true;
        DemoListElement element = scoreEntryPrefab.AddComponent<DemoListElement>();
        element.iconImage = icon;
        element.nameText = entryName;
        element.scoreText = entryScore;

        dropDownOptionPrefab = Engine.Prefab("DropDownOption");
        Label("DropDownOptionText", dropDownOptionPrefab.transform, "");
        // Option rows are 300 by 40, matching the 300 wide drop-down.
        AddRect(dropDownOptionPrefab, 300f, 40f);
        dropDownOptionPrefab.AddComponent<ScreenInteractable>().canBeSelected = true;
        dropDownOptionPrefab.AddComponent<DropDownPanelButton>();
    }

    /// <summary>
    /// A scene root, switched off until the whole scene is built.
    /// </summary>
    static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    /// <summary>
    /// A UI object of the given size under the parent.
    /// </summary>
    static GameObject UI(string name, Transform parent, float width, float height)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false the new object keeps local zero position, rotation and
        // unit scale under the parent.
        go.transform.SetParent(parent, false);
        AddRect(go, width, height);
        return go;
    }

    static void AddRect(GameObject go, float width, float height)
    {
        // A new RectTransform has both anchors at the centre, so sizeDelta here equals the rect's
        // width and height.
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height);
    }

    static Text Label(string name, Transform parent, string text, float height = 40f)
    {
        // Labels are always 400 wide; only the height varies, 40 by default.
        Text label = UI(name, parent, 400f, height).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A screen with its fade, which opens or closes in a few frames, and a gamepad list over its
    /// interactables.
    /// </summary>
    static ScreenBase MakeScreen(string name, Transform canvas, int layer)
    {
        GameObject go = UI(name, canvas, 1920f, 1080f);
        ScreenBase screen = go.AddComponent<ScreenBase>();
        screen.layer = layer;
        ScreenA_Fade fade = go.AddComponent<ScreenA_Fade>();
        fade.moveSpeed = 3f;
        fade.lerpSpeed = 6f;
        // The fade settings come from fields set here: move 3, lerp 6, and the screen counts as
        // closed once alpha reaches 0.25.
        fade.completeCloseAtAlpha = 0.25f;
        // Every screen starts with vertical gamepad order; BuildPopup changes the popup to
        // horizontal.
        go.AddComponent<UIControllerList>().inputDirection = UIControllerList.VerHor.vertical;
        return screen;
    }

    static T Button<T>(string name, ScreenBase screen) where T : ScreenInteraction
    {
        GameObject go = UI(name, screen.transform, 300f, 60f);
        // Each button is a 300 by 60 selectable interactable carrying the requested interaction.
        go.AddComponent<ScreenInteractable>().canBeSelected = true;
        return go.AddComponent<T>();
    }

    static ScreenInteraction_Navigation NavigationButton(string name, ScreenBase screen, NavigationType type, ScreenBase target)
    {
        ScreenInteraction_Navigation navigation = Button<ScreenInteraction_Navigation>(name, screen);
        navigation.navigation = type;
        // A null target is used with next, previous and close, which need no screen.
        navigation.target = target;
        return navigation;
    }

    static MusicCrossFadeTime FadeTime(float seconds)
    {
        MusicCrossFadeTime time = new MusicCrossFadeTime { type = MusicCrossFadeTimeType.customValue };
        // The seconds go into the private _value field, read because the type is customValue.
        Engine.Set(time, "_value", seconds);
        return time;
    }

    static AudioClip Clip(string name, float seconds)
    {
        // Sample count is seconds times 44100, truncated: 0.1 s gives 4410 and 8 s gives 352800;
        // mono and not streamed.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }
}
