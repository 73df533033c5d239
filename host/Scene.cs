// The game's one scene and the prefabs that the code loads by path, built in code as the scene and
// prefab files would hold them: only the objects, components and inspector fields that src/ reads.
// Art stays blank.
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Builds the game's single scene, registers the prefabs that are loaded by path, and holds the
/// small builders that the other screen classes share. RegisterPrefabs registers the message, main
/// menu, hide-menus and click-sound prefabs, then calls each screen class's Register. Build reads
/// prefabs from EngineHost.prefabs by key, so RegisterPrefabs has to run first. Build creates the
/// cameras, transition screen, player, managers, story drawer, EventChanger and hidden-object
/// registry, then passes these pieces to the other screen classes' builders. Several of its steps
/// depend on order, because a later builder reads components or objects that an earlier step added.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Set when Build runs, and null before that.
    /// </summary>
    public static GameObject clickBlocker;
    /// <summary>The four elements, in the order the screens lay them out.</summary>
    internal static readonly string[] Elements = { "FIRE", "WATER", "EARTH", "AIR" };
    /// <summary>
    /// Build hands this to ChecksumXML as expectedChecksum. Per the note there, it is the checksum
    /// of the shipped data files, so changing those files means changing this constant too.
    /// </summary>
    public const string DataChecksum = "6a5e843eff15f03a3a567d41ae457d5d";

    internal static GameObject Make(string name, Transform parent = null, string tag = null)
    {
        // SetParent with worldPositionStays false leaves the local transform at zero, so a new
        // child starts at its parent's origin; the tag is set only when one is given.
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (tag != null) go.tag = tag;
        return go;
    }

    /// <summary>An object holding one script, as most effect prefabs are.</summary>
    internal static GameObject WithScript(string name, System.Type script)
    {
        // MenusScreens uses this for MuteAudio and StopParallax, each object named after the one
        // script it holds.
        GameObject go = Make(name);
        go.AddComponent(script);
        return go;
    }

    /// <summary>
    /// The RectTransform is added before the TextMeshPro, and the text defaults to empty.
    /// </summary>
    internal static TextMeshPro Text(string name, Transform parent, string text = "")
    {
        GameObject go = Make(name, parent);
        go.AddComponent<RectTransform>();
        TextMeshPro tmp = go.AddComponent<TextMeshPro>();
        tmp.text = text;
        return tmp;
    }

    /// <summary>
    /// A rise, hold and fall: 0 at the start, 1 from 40% to 60% of the length, and 0 at the end.
    /// For a length of 1.5 the keys fall at 0, 0.6, 0.9 and 1.5.
    /// </summary>
    internal static AnimationCurve Curve(float length)
    {
        return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(length * 0.4f, 1f), new Keyframe(length * 0.6f, 1f), new Keyframe(length, 0f));
    }

    /// <summary>A button: a collider, a UI_Button whose click runs the given call, and a label.</summary>
    internal static UI_Button Button(string name, Transform parent, string label, Vector3 position)
    {
        // The collider is a 3D BoxCollider, 3 by 0.6 by 0.1, the type that PauseUI collects from
        // the settings menu in MenusScreens.Build. The label sits under a "Visual" child, where
        // GetComponentInChildren finds it, and callers add their own OnClick calls.
        GameObject go = Make(name, parent);
        go.transform.localPosition = position;
        go.AddComponent<BoxCollider>().size = new Vector3(3f, 0.6f, 0.1f);
        UI_Button button = go.AddComponent<UI_Button>();
        GameObject visual = Make("Visual", go.transform);
        visual.AddComponent<SpriteRenderer>();
        Text("Label", visual.transform, label);
        return button;
    }

    /// <summary>
    /// Registers every prefab from one place: this class's own four first, then each screen class
    /// in turn.
    /// </summary>
    public static void RegisterPrefabs()
    {
        EngineHost.RegisterPrefab("UI/UI_Message", BuildMessage);
        EngineHost.RegisterPrefab("MainMenu", BuildMainMenu);
        EngineHost.RegisterPrefab("Effects/HideMenus", () => {
            GameObject go = Make("HideMenus");
            go.AddComponent<HideMenu>();
            return go;
        });
        EngineHost.RegisterPrefab("Effects/Audio/UI_Click", () => {
            // The name "UI_Click" is also the sound that Build adds to MessageManager's upSounds;
            // DestroyAfterSeconds is set to 1 second with destroy_after_seconds on and
            // prevent_transition off.
            GameObject go = Make("UI_Click");
            go.AddComponent<FMODUnity.StudioEventEmitter>();
            DestroyAfterSeconds destroy = go.AddComponent<DestroyAfterSeconds>();
            destroy.destroy_after_seconds = true;
            destroy.prevent_transition = false;
            destroy.seconds = 1f;
            return go;
        });
        DevToolsScreens.Register();
        MenusScreens.Register();
        EffectsScreens.Register();
        LairScreens.Register();
        MapScreens.Register();
        LabyrinthScreens.Register();
        GalleryScreens.Register();
        AfterScreens.Register();
        StoryScreens.Register();
        PreyScreens.Register();
        HuntScreens.Register();
        ChaseScreens.Register();
        CombatScreens.Register();
        TutorialScreens.Register();
        AudioEffectScreens.Register();
        VisualEffectScreens.Register();
    }

    /// <summary>UI/UI_Message: one message of the story drawer, as src/Message.cs reads it.</summary>
    internal static GameObject BuildMessage()
    {
        GameObject root = Make("UI_Message");
        root.AddComponent<BoxCollider2D>();
        root.AddComponent<UI_Button>();
        Message message = root.AddComponent<Message>();
        GameObject visuals = Make("Visuals", root.transform);
        AnimationQueue queue = visuals.AddComponent<AnimationQueue>();
        UIMessageFade fade = visuals.AddComponent<UIMessageFade>();
        TextMeshPro text = Text("Text", visuals.transform);
        text.gameObject.AddComponent<TextParser>();
        text.gameObject.AddComponent<TextAnimator>();
        GameObject image = Make("Image", visuals.transform);
        // The image's renderer starts disabled.
        image.AddComponent<SpriteRenderer>().enabled = false;
        GameObject highlight = Make("Highlight", visuals.transform);
        highlight.AddComponent<SpriteRenderer>();
        highlight.AddComponent<UI_Element>();
        highlight.AddComponent<UI_Object>();
        GameObject background = Make("Background", visuals.transform);
        background.AddComponent<SpriteRenderer>();
        message.text_object = text.gameObject;
        message.image_object = image;
        message.highlight_object = highlight;
        message.background_object = background;
        message.visuals_container_object = visuals;
        message.left_arrow = Make("LeftArrow", visuals.transform);
        message.right_arrow = Make("RightArrow", visuals.transform);
        message.messageAnimator = queue;
        message.text_padding = new Vector2(0.1f, 0.1f);
        message.text_highlight_gradient = new Gradient();
        message.image_highlight_gradient = new Gradient();
        fade.text = text;
        fade.background = background;
        fade.image = image.GetComponent<SpriteRenderer>();
        fade.highlight = highlight.GetComponent<SpriteRenderer>();
        fade.col = root.GetComponent<BoxCollider2D>();
        // Each update of the visuals' AnimationQueue runs SetOpacity on the fade, which holds the
        // text, image, highlight, background and root collider set just above.
        queue.on_update.AddPersistentCall(fade, "SetOpacity");
        return root;
    }

    /// <summary>A button whose click loads the event through its EventUIOptionSelect.</summary>
    internal static EventUIOptionSelect LeadsTo(UI_Button button, string destination)
    {
        // Gives the button one destination with the "fade" transition, not stored in a player
        // attribute, and makes its click run OnInvoke; the main menu uses this for Load Game and
        // Gallery.
        EventUIOptionSelect select = button.gameObject.AddComponent<EventUIOptionSelect>();
        select.storeInPlayerAttribute = false;
        select.event_option = new EventOption();
        select.event_option.option_destinations = new[] { new EventDestination(destination, "fade") };
        button.OnClick.AddPersistentCall(select, "OnInvoke");
        return select;
    }

    /// <summary>A new game's starting value of a stat.</summary>
    internal static EventOptionStatInfluence StartingStat(string stat)
    {
        // Every influence made here sets its stat to 1, and callers change stat_influence for a
        // different start, as BuildMainMenu does for LIVES (3) and TEMP_MAIN_MENU (0).
        EventOptionStatInfluence influence = new EventOptionStatInfluence();
        influence.stat = stat;
        influence.stat_behavior = EventOptionStatInfluence.InfluenceType.Set;
        influence.stat_influence = 1f;
        return influence;
    }

    /// <summary>The main menu event: GlobalLoader with its buttons.</summary>
    static GameObject BuildMainMenu()
    {
        GameObject root = Make("MainMenu");
        GlobalLoader loader = root.AddComponent<GlobalLoader>();
        Text("Title", root.transform, "Main Menu");

        UI_Button newGame = Button("NewGame", root.transform, "New Game", new Vector3(0f, 1f, 0f));
        EventUIOptionSelect start = newGame.gameObject.AddComponent<EventUIOptionSelect>();
        start.storeInPlayerAttribute = false;
        start.event_option = new EventOption();
        // New Game leads to "intro" and on the way sets FIRE and EARTH to 1, LIVES to 3 and
        // TEMP_MAIN_MENU to 0.
        EventDestination first = new EventDestination("intro", "fade");
        EventOptionStatInfluence lives = StartingStat("LIVES");
        lives.stat_influence = 3f;
        EventOptionStatInfluence inGame = StartingStat("TEMP_MAIN_MENU");
        inGame.stat_influence = 0f;
        first.influences = new[] { StartingStat("FIRE"), StartingStat("EARTH"), lives, inGame };
        start.event_option.option_destinations = new[] { first };
        newGame.OnClick.AddPersistentCall(start, "OnInvoke");
        // The confirmation sits on the same object as the button and its option select.
        RequiresConfirmation confirm = newGame.gameObject.AddComponent<RequiresConfirmation>();
        confirm.barrierText = "Starting a new game will overwrite your saved game. Are you sure?";

        UI_Button loadGame = Button("LoadGame", root.transform, "Load Game", new Vector3(0f, 0f, 0f));
        LeadsTo(loadGame, "loadfromsave");

        UI_Button gallery = Button("Gallery", root.transform, "Gallery", new Vector3(0f, -1f, 0f));
        LeadsTo(gallery, "Gallery");

        UI_Button settings = Button("Settings", root.transform, "Settings", new Vector3(0f, -2f, 0f));
        OpenSettingsMenu openSettings = settings.gameObject.AddComponent<OpenSettingsMenu>();
        settings.OnClick.AddPersistentCall(openSettings, "OpenSettings");

        UI_Button quit = Button("Quit", root.transform, "Quit", new Vector3(0f, -3f, 0f));
        QuitButton quitButton = quit.gameObject.AddComponent<QuitButton>();
        quit.OnClick.AddPersistentCall(quitButton, "ExitGame");

        UI_Button website = Button("Website", root.transform, "Website", new Vector3(0f, -4f, 0f));
        website.gameObject.AddComponent<GoToWebsite>();
        Text("Version", root.transform).gameObject.AddComponent<VersionToText>();
        root.AddComponent<MainMenuMusicHandler>();
        // One pair of arrows slides to the entry under the mouse; the labels turn bold there.
        GameObject arrowLeft = Make("ArrowLeft", root.transform), arrowRight = Make("ArrowRight", root.transform);
        // Only New Game has start_here set, so the shared arrows begin beside it; the loop covers
        // all six buttons, Website included.
        foreach (UI_Button entry in new[] { newGame, loadGame, gallery, settings, quit, website })
        {
            UI_Menu_Arrow arrows = entry.gameObject.AddComponent<UI_Menu_Arrow>();
            arrows.arrowLeft = arrowLeft;
            arrows.arrowRight = arrowRight;
            arrows.speed = 2f;
            arrows.start_here = entry == newGame;
            // BoldText goes on the label under the button's Visual child, and hover enter and exit
            // pass true and false to SetBold.
            BoldText bold = entry.GetComponentInChildren<TextMeshPro>().gameObject.AddComponent<BoldText>();
            entry.OnHoverEnter.AddPersistentCall(bold, "SetBold", true);
            entry.OnHoverExit.AddPersistentCall(bold, "SetBold", false);
        }

        loader.newGameButton = newGame.gameObject;
        loader.loadGameButton = loadGame.gameObject;
        loader.galleryButton = gallery.gameObject;
        // The loader keeps the New Game, Load Game and Gallery objects, with a dark grey of 0.3 as
        // the locked colour.
        loader.lockedSelectionColor = new Color(0.3f, 0.3f, 0.3f, 1f);
        loader.hideGallery = false;
        // The main menu says so, for the in-game menu's button.
        SetPlayerAttributes onMainMenu = root.AddComponent<SetPlayerAttributes>();
        // TEMP_MAIN_MENU is set to 1 when this prefab loads, and New Game's influences set it back
        // to 0.
        onMainMenu.playerAttributesToSet = new[] { "TEMP_MAIN_MENU" };
        onMainMenu.valueToSetTo = 1f;
        onMainMenu.setOnLoad = true;
        return root;
    }

    public static void Build()
    {
        GameObject camera = Make("Main Camera", null, "MainCamera");
        Camera cam = camera.AddComponent<Camera>();
        cam.orthographic = true;
        // An orthographic size of 5 shows 10 world units of height; the camera sits at z -10, in
        // front of objects at z 0.
        cam.orthographicSize = 5f;
        camera.transform.position = new Vector3(0f, 0f, -10f);
        // SettingsManager lives on the camera, where Build later fetches it for BuildSettingsMenu
        // and MenusScreens.Build.
        camera.AddComponent<SettingsManager>();
        camera.AddComponent<RadialBlur>();
        camera.AddComponent<UnityStandardAssets.ImageEffects.SunShafts>().enabled = false;
        camera.AddComponent<CursorSprite>().cursor = Resources.Load<Texture2D>("UI/Cursor");

        clickBlocker = Make("ClickBlocker", null, "ClickBlocker");
        // The camera that draws what lies above the scroll; the hue shift colours it.
        Make("AboveScrollCamera", null, "AboveScrollCamera").AddComponent<Camera>();

        // The camera whose bloom the intro sigils adjust.
        GameObject bloomCamera = Make("BloomCamera", null, "BloomCamera");
        bloomCamera.AddComponent<Camera>();
        // The bloom camera starts with a new, empty post-processing profile.
        bloomCamera.AddComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().profile = new UnityEngine.PostProcessing.PostProcessingProfile();

        GameObject transition = Make("TransitionScreen");
        transition.AddComponent<MeshRenderer>();
        TransitionScreen screen = transition.AddComponent<TransitionScreen>();
        // Each transition curve is a Curve of the given length, from 1 for linear and vignette to
        // 3 for slow, so every one peaks across its middle fifth.
        screen.fade_curve = Curve(1.5f);
        screen.linear_curve = Curve(1f);
        screen.burst_curve = Curve(1.5f);
        screen.blur_curve = Curve(1.5f);
        screen.slow_curve = Curve(3f);
        screen.whiteout_curve = Curve(2f);
        screen.vignette_curve = Curve(1f);
        // The bounds span -100 to 100 on both axes.
        screen.upperBounds = new Vector2(100f, 100f);
        screen.lowerBounds = new Vector2(-100f, -100f);

        GameObject player = Make("Player");
        // The poison's effect plays while the player is poisoned.
        player.AddComponent<StatusEffectsManager>().effectFX = new[] { new StatusEffectsManager.ActiveEffectFX { effectId = "POISONED", effect = (GameObject)Resources.Load("Effects/StatusEffects/Poisoned") } };
        // The slashes of the blows the player takes, scattered over the screen.
        HealthManager playerHealth = player.AddComponent<HealthManager>();
        player.AddComponent<ParticleRandomSpawner>().y_range = new Vector2(-1f, 1f);
        // The spawner's y range is -1 to 1, and the slash areas are two spans from x -3 to 3, one
        // at y 2 and one at y -2.
        playerHealth.areasToSpawnSlashes = new[] { new ParticleRandomSpawner.AreaDefinition(new Vector3(-3f, 2f, 0f), new Vector3(3f, 2f, 0f)), new ParticleRandomSpawner.AreaDefinition(new Vector3(-3f, -2f, 0f), new Vector3(3f, -2f, 0f)) };
        playerHealth.slash = (GameObject)Resources.Load("Effects/slash_particle_kill");
        player.AddComponent<AttributeHardCap>();
        player.AddComponent<PlayerAttributes>();
        player.AddComponent<PlayerTemporaryEffectsManager>();

        // All managers share one object, so the components added here are found with GetComponent
        // on managers.
        GameObject managers = Make("Managers");
        managers.AddComponent<GlobalAttributes>();
        managers.AddComponent<GameVersion>();
        managers.AddComponent<FXManager>();
        managers.AddComponent<TreasureManager>();
        managers.AddComponent<AbilityManager>();
        managers.AddComponent<TarotManager>();
        managers.AddComponent<PreyEnvironmentManager>();
        managers.AddComponent<PreyMasteryManager>();
        // The checksum of the shipped data files, as ChecksumXML's "Generate checksum" gives it.
        managers.AddComponent<ChecksumXML>().expectedChecksum = DataChecksum;
        managers.AddComponent<EventHolder>();
        managers.AddComponent<PreyDataHolder>();
        managers.AddComponent<HuntingGroundDataHolder>();
        managers.AddComponent<LabyrinthDataHolder>();
        managers.AddComponent<GalleryDataHolder>();
        managers.AddComponent<CombatActionHolder>();
        managers.AddComponent<TimedEventHolder>();
        managers.AddComponent<SunDialData>();
        // Runs after TimedEventHolder is added, since GetComponent would otherwise find none to
        // hand over.
        MapScreens.Build(managers.GetComponent<TimedEventHolder>());

        // The event UI: the drawer with the story's messages.
        GameObject eventUI = Make("EventUI", null, "EventUI");
        GameObject drawer = Make("Drawer", eventUI.transform, "DrawerBase");
        drawer.AddComponent<AnimationQueue>();
        GameObject messages = Make("Messages", drawer.transform);
        // The message column starts at y 4, with the top mask just above at 4.2 and the bottom
        // mask far below at -40; both masks are 10 wide and 0.4 high.
        messages.transform.localPosition = new Vector3(0f, 4f, 0f);
        messages.AddComponent<BoxCollider>();
        MessageManager mm = messages.AddComponent<MessageManager>();
        mm.panel_width = 8f;
        // "UI_Click" names the click-sound prefab registered in RegisterPrefabs.
        mm.upSounds.Add("UI_Click");
        mm.mask_top = Make("MaskTop", drawer.transform);
        mm.mask_top.transform.localPosition = new Vector3(0f, 4.2f, 0f);
        mm.mask_top.transform.localScale = new Vector3(10f, 0.4f, 1f);
        mm.mask_bottom = Make("MaskBottom", drawer.transform);
        mm.mask_bottom.transform.localPosition = new Vector3(0f, -40f, 0f);
        mm.mask_bottom.transform.localScale = new Vector3(10f, 0.4f, 1f);
        mm.there_is_more_instance = Make("ThereIsMore", drawer.transform);
        // The indicator's effect is a child object, and the ParticleSystem is added to it through
        // the component's effect field.
        mm.there_is_more_instance.AddComponent<AdditionalTextIndicatorEffect>().effect = Make("Effect", mm.there_is_more_instance.transform);
        mm.there_is_more_instance.GetComponent<AdditionalTextIndicatorEffect>().effect.AddComponent<ParticleSystem>();
        mm.scrollbar_instance = Make("Scrollbar", drawer.transform);
        mm.scrollbar_instance.AddComponent<SpriteRenderer>();
        mm.scrollbar_instance.AddComponent<UI_Element>();
        mm.scrollbar_bubble_instance = Make("ScrollbarBubble", mm.scrollbar_instance.transform);
        mm.scrollbar_bubble_instance.AddComponent<SpriteRenderer>();
        mm.scrollbar_bubble_instance.AddComponent<BoxCollider2D>();
        // Two continue buttons, one centred at y -4.5 and one 3 units to its right, both run
        // DoContinue on this MessageManager.
        mm.continue_button = ContinueButton("Continue", drawer.transform, new Vector3(0f, -4.5f, 0f), mm);
        mm.continue_button_2 = ContinueButton("Continue2", drawer.transform, new Vector3(3f, -4.5f, 0f), mm);
        // UI_message is the prefab built by BuildMessage.
        mm.UI_message = EngineHost.prefabs["UI/UI_Message"];
        mm.UI_input = EngineHost.prefabs["UI/UI_Input"];

        GameObject changer = Make("EventChanger", null, "EventBase");
        TransitionManager tm = changer.AddComponent<TransitionManager>();
        EventChanger ec = changer.AddComponent<EventChanger>();
        // EventChanger gets the MainMenu prefab from BuildMainMenu as prefab_to_load.
        ec.prefab_to_load = EngineHost.prefabs["MainMenu"];
        ec.top_line = "<img : UI/line : 6 : 0.2>";
        ec.bottom_line = "<img : UI/line : 6 : 0.2>";
        // A save at the day's end would pass the day again when loaded.
        ec.ignored_save_events = new[] { "SceneLoader", "DayTransition", "MainMenu", "LoadStoneWalls", "LoadLastEvent" };
        // Some of these names are prefab keys registered by the screen classes, such as "Map" and
        // "HuntingGroundGenerator" from MapScreens.
        ec.prefab_events = new[] { "LairUI", "Map", "HuntingGroundGenerator", "heartbonevalley", "Results", "MasteryDisplay", "HuntingBase", "HuntingBaseCombat" };
        // The HUD, where EventChanger finds it for the options' energy previews.
        CombatScreens.BuildHud(changer.transform);

        GameObject registry = Make("HiddenObjectRegistry");
        // The registry gathers the event UI, the stat-gain and lair text managers on its own
        // object, the barrier built inactive, the menu music and the settings menu.
        HiddenObjectRegistry hidden = registry.AddComponent<HiddenObjectRegistry>();
        hidden.eventUI = eventUI;
        hidden.StatGainManager = registry.AddComponent<StatGainTextManager>();
        hidden.PriorityBarrier = BuildBarrier(registry.transform);
        hidden.LairMessages = registry.AddComponent<PriorityTextManager>();
        // The title music: the main menu turns it on while it is up.
        hidden.MenuMusic = Make("MenuMusic", registry.transform);
        hidden.MenuMusic.AddComponent<FMODUnity.StudioEventEmitter>();
        // The music object starts inactive.
        hidden.MenuMusic.SetActive(false);
        // The AudioManager exists before the settings menu because the volume slider's OnSlide
        // names it. The settings menu in turn must exist before MenusScreens.Build, which adds
        // PauseUI to it and reads its first bg_element.
        AudioManager audio = Make("AudioManager").AddComponent<AudioManager>();
        hidden.SettingsMenu = BuildSettingsMenu(camera.GetComponent<SettingsManager>(), audio);
        MenusScreens.Build(hidden.SettingsMenu, camera.GetComponent<SettingsManager>());

        // The button that hides and shows the event UI; the ambush hides it while the ring runs.
        Make("HideShowButton", eventUI.transform, "Hide/ShowButton");

        // These last builders receive the registry, managers, stat-gain manager and drawer already
        // filled in above.
        DevToolsScreens.Build(hidden);
        AfterScreens.BuildSceneParts(hidden.StatGainManager, managers.GetComponent<PreyMasteryManager>(), managers.GetComponent<TarotManager>(), eventUI.transform);
        LairScreens.Build(ec, hidden);
        StoryScreens.AddToScene(mm, managers);
    }

    /// <summary>
    /// Returns the outer object holding the AnimationQueue. The clickable child's collider starts
    /// disabled, its click runs DoContinue, and the queue's enter and exit show and hide the label.
    /// </summary>
    static GameObject ContinueButton(string name, Transform parent, Vector3 position, MessageManager mm)
    {
        GameObject go = Make(name, parent);
        go.transform.localPosition = position;
        go.AddComponent<AnimationQueue>();
        GameObject clickable = Make("Button", go.transform);
        BoxCollider2D collider = clickable.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(2f, 0.6f);
        collider.enabled = false;
        UI_Button button = clickable.AddComponent<UI_Button>();
        button.OnClick.AddPersistentCall(mm, "DoContinue");
        GameObject label = Text("Label", clickable.transform, "Continue").gameObject;
        AnimationQueue queue = go.GetComponent<AnimationQueue>();
        queue.on_enter.AddPersistentCall(label, "SetActive", true);
        queue.on_exit.AddPersistentCall(label, "SetActive", false);
        return go;
    }

    static PriorityBarrier BuildBarrier(Transform parent)
    {
        GameObject go = Make("PriorityBarrier", parent);
        go.AddComponent<UI_Element>();
        PriorityBarrier barrier = go.AddComponent<PriorityBarrier>();
        barrier.textBox = Text("Text", go.transform);
        // The question trembles a little now and then while the barrier is up.
        UI_Shake shake = barrier.textBox.gameObject.AddComponent<UI_Shake>();
        // The text shakes within ±0.03 on x and y and ±1 in angle, with durations of 0.2 to 0.4,
        // delays of 2 to 5 and rates of 10 to 20.
        shake.xPositionRange = shake.yPositionRange = new Vector2(-0.03f, 0.03f);
        shake.angleRotationRange = new Vector2(-1f, 1f);
        shake.shakeduration = new Vector2(0.2f, 0.4f);
        shake.shakedelay = new Vector2(2f, 5f);
        shake.shakerate = new Vector2(10f, 20f);
        barrier.bounds = new Vector2(8f, 4f);
        barrier.startingFontSize = 6f;
        barrier.fontSizeGradient = 0.9f;
        barrier.confirmationButtons = Make("Confirmation", go.transform);
        // Confirmation holds Yes (RunButton) and No (RunNoButton), while Continue holds only Back,
        // which also runs RunNoButton; only Yes is kept as yesButton.
        barrier.yesButton = BarrierButton("Yes", barrier.confirmationButtons.transform, new Vector3(-1.5f, -2f, 0f), barrier, "RunButton");
        BarrierButton("No", barrier.confirmationButtons.transform, new Vector3(1.5f, -2f, 0f), barrier, "RunNoButton");
        barrier.continueButtons = Make("Continue", go.transform);
        BarrierButton("Back", barrier.continueButtons.transform, new Vector3(0f, -2f, 0f), barrier, "RunNoButton");
        // The barrier starts inactive, and each BarrierButton deactivates it again after its
        // answer.
        go.SetActive(false);
        return barrier;
    }

    /// <summary>A button of the barrier: it answers the barrier, then closes it.</summary>
    internal static UI_Button BarrierButton(string label, Transform parent, Vector3 position, PriorityBarrier barrier, string answer)
    {
        UI_Button button = Button(label, parent, label, position);
        // The answer call is added before the deactivation, so it comes first among the button's
        // persistent calls.
        button.OnClick.AddPersistentCall(barrier, answer);
        button.OnClick.AddPersistentCall(barrier.gameObject, "SetActive", false);
        return button;
    }

    /// <summary>A label or button of a menu panel: it fades in and takes clicks while its panel is open.</summary>
    internal static void FadesWithPanel(GameObject go)
    {
        go.AddComponent<UI_Object>();
        // Passing true includes inactive children, so labels under hidden objects, such as a
        // toggle's "(on)" check, also get a UI_Object.
        foreach (TextMeshPro label in go.GetComponentsInChildren<TextMeshPro>(true)) label.gameObject.AddComponent<UI_Object>();
    }

    /// <summary>The settings menu: its toggles set the player's preferences through SettingsManager.</summary>
    static UI_Manager BuildSettingsMenu(SettingsManager settings, AudioManager audio)
    {
        GameObject go = Make("SettingsMenu");
        UI_Manager menu = go.AddComponent<UI_Manager>();
        GameObject panel = Make("SettingsPanel", go.transform);
        panel.AddComponent<UI_Element>();
        // This panel is bg_elements[0], which MenusScreens.Build uses as PauseUI's pauseUI.
        menu.bg_elements = new[] { panel };
        GameObject title = Text("Title", panel.transform, "Settings").gameObject;
        title.AddComponent<UI_Object>();

        UI_Toggle skip = SettingToggle("SKIP_PURSUIT", panel.transform, "Skip pursuits", new Vector3(0f, 1f, 0f), settings);
        // Skip pursuits asks for confirmation, and SettingsManager also keeps its object as
        // skipPursuitCheckbox.
        RequiresConfirmation confirm = skip.gameObject.AddComponent<RequiresConfirmation>();
        confirm.barrierText = "Skipping pursuits settles every chase by Air: a prey with more Air than yours escapes. Are you sure?";
        settings.skipPursuitCheckbox = skip.gameObject;
        UI_Toggle white = SettingToggle("WHITE_TEXT", panel.transform, "White text", new Vector3(0f, 0f, 0f), settings);
        UI_Toggle mute = SettingToggle("MUTE", panel.transform, "Mute", new Vector3(0f, -1f, 0f), settings);
        // Toggles sit at y 1, 0 and -1, and the sliders above them at 4, 3.2 and 2.4; font size
        // starts at 0.5 and the others at 1.
        settings.toggles = new[] { skip, white, mute };
        UI_Slider fontSize = SettingSlider("FONT_SIZE", panel.transform, "Font size", new Vector3(0f, 4f, 0f), settings, 0.5f);
        UI_Slider parallax = SettingSlider("PARALLAX", panel.transform, "Parallax", new Vector3(0f, 3.2f, 0f), settings, 1f);
        parallax.isBinary = true;
        UI_Slider volume = SettingSlider("VOLUME", panel.transform, "Volume", new Vector3(0f, 2.4f, 0f), settings, 1f);
        // Besides the SettingsManager call that every slider gets, volume also passes itself to
        // the AudioManager's UpdateVolumeFromSlider.
        volume.OnSlide.AddPersistentCall(audio, "UpdateVolumeFromSlider", volume);
        settings.sliders = new[] { fontSize, parallax, volume };

        UI_Button close = Button("CloseSettings", panel.transform, "Close", new Vector3(0f, -2f, 0f));
        close.OnClick.AddPersistentCall(menu, "AnimateClose");
        FadesWithPanel(close.gameObject);
        return menu;
    }

    /// <summary>A slider of the settings menu: its track takes the drag, its label says the preference's value.</summary>
    internal static UI_Slider SettingSlider(string pref, Transform parent, string label, Vector3 position, SettingsManager settings, float initial)
    {
        GameObject go = Make(pref, parent);
        go.transform.localPosition = position;
        go.AddComponent<BoxCollider2D>().size = new Vector2(4f, 0.6f);
        UI_Slider slider = go.AddComponent<UI_Slider>();
        // The slider's own 4-wide object is both its scroll container and its bounds, with a
        // 0.4-wide handle, and percent starts at initial.
        slider.scrollContainer = go;
        slider.scrollBounds = go;
        slider.scrollHandle = Make("Handle", go.transform);
        slider.scrollHandle.AddComponent<SpriteRenderer>();
        slider.scrollHandle.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.6f);
        slider.percent = initial;
        TextParser text = Text("Label", go.transform).gameObject.AddComponent<TextParser>();
        slider.OnSlide.AddPersistentCall(settings, "SetPrefFromSlider", slider);
        // One call passes the slider to SetPrefFromSlider, and the other has the label parse a
        // template built from label and pref; for "Volume" and "VOLUME" that template is "Volume
        // {SETTING_VOLUME}".
        slider.OnSlide.AddPersistentCall(text, "Parse", label + " {SETTING_" + pref + "}");
        FadesWithPanel(go);
        return slider;
    }

    /// <summary>
    /// The button's click flips the toggle, and either outcome calls SetPrefFromToggle with it. The
    /// "(on)" text, a direct child of the button rather than of Visual, is shown on true and hidden
    /// on false.
    /// </summary>
    internal static UI_Toggle SettingToggle(string pref, Transform parent, string label, Vector3 position, SettingsManager settings)
    {
        UI_Button button = Button(pref, parent, label, position);
        UI_Toggle toggle = button.gameObject.AddComponent<UI_Toggle>();
        button.OnClick.AddPersistentCall(toggle, "Toggle");
        toggle.OnSetTrue.AddPersistentCall(settings, "SetPrefFromToggle", toggle);
        toggle.OnSetFalse.AddPersistentCall(settings, "SetPrefFromToggle", toggle);
        GameObject check = Text("Check", button.transform, "(on)").gameObject;
        toggle.OnSetTrue.AddPersistentCall(check, "SetActive", true);
        toggle.OnSetFalse.AddPersistentCall(check, "SetActive", false);
        FadesWithPanel(button.gameObject);
        return toggle;
    }
}
