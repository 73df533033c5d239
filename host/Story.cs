// The story's prefabs, built in code as their prefab files would hold them: the typed-answer
// message, the effects that the story's events start (the timer, the vision, the Test of History,
// the screen shake, saves, the status effect tick) and the event prefabs that load saves. Only the
// objects, components and inspector fields their code reads.
using TMPro;
using UnityEngine;

/// <summary>
/// Registers builders for the story's prefabs with EngineHost under their resource paths, and each
/// builder makes the object tree with the components and inspector fields its scripts read.
/// Short-lived effects go through Effect, which tags them TemporaryEffect, while the saves, loads
/// and flags are bare objects with one component each. The save and the load of the stone walls
/// share the id STONE_WALLS. AddToScene works apart from the prefabs, adding a list component to
/// the scene's managers object and a scroll bar to the message manager's bubble instance.
/// </summary>
public static class StoryScreens
{
    public static void Register()
    {
        EngineHost.RegisterPrefab("UI/UI_Input", BuildInput);
        EngineHost.RegisterPrefab("Backgrounds/cedar", BuildCedar);
        EngineHost.RegisterPrefab("Effects/Embers", () => {
            // The embers crackle while they rise.
            AudioParticleIntegration crackle = Effect("Embers").gameObject.AddComponent<AudioParticleIntegration>();
            // The particle system sits on the integration's own object, and the crackle's emitter
            // is made beneath that object by AudioEffectScreens.Emitter.
            crackle.part = crackle.gameObject.AddComponent<ParticleSystem>();
            crackle.em = AudioEffectScreens.Emitter("Crackle", crackle.transform);
            return crackle.gameObject;
        });
        // Built through Effect, so the shake carries the TemporaryEffect tag; the lambda returns
        // the GameObject, not the component.
        EngineHost.RegisterPrefab("Effects/ScreenShake", () => Effect("ScreenShake").gameObject.AddComponent<ScreenShake>().gameObject);
        EngineHost.RegisterPrefab("Effects/CedarVision", BuildVision);
        EngineHost.RegisterPrefab("Effects/Timer", BuildTimer);
        EngineHost.RegisterPrefab("Effects/TestOfHistory", BuildTestOfHistory);
        EngineHost.RegisterPrefab("Effects/CallRequirements", () => Effect("CallRequirements").gameObject.AddComponent<CallRequirements>().gameObject);
        EngineHost.RegisterPrefab("Effects/StatusEffectTick", () => {
            StatusEffectTick tick = Scene.Make("StatusEffectTick").AddComponent<StatusEffectTick>();
            // The tick applies on TIME and EFFECT_TICK; clearTick is set to an empty array rather
            // than left unset.
            tick.applyTick = new[] { "TIME", "EFFECT_TICK" };
            tick.clearTick = new string[0];
            return tick.gameObject;
        });
        // The poison's FX: its drip goes to the camera while the player is poisoned.
        EngineHost.RegisterPrefab("Effects/StatusEffects/Poisoned", () => {
            AssetDonate donate = Scene.Make("Poisoned").AddComponent<AssetDonate>();
            GameObject drip = Scene.Make("Drip", donate.transform);
            drip.AddComponent<ParticleSystem>();
            // children, targetTag, targetPos and deleteTime are kept the same length, one entry
            // per child: the drip is entry 0 of each, so another child needs an entry in all four.
            donate.children = new[] { drip };
            donate.targetTag = new[] { "MainCamera" };
            donate.targetPos = new[] { new Vector3(0f, 0f, 5f) };
            donate.deleteTime = new[] { 0.5f };
            return donate.gameObject;
        });
        EngineHost.RegisterPrefab("Effects/SaveStoneWalls", () => {
            SaveGame save = Scene.Make("SaveStoneWalls").AddComponent<SaveGame>();
            // This id must match LoadSave.stateName in LoadStoneWalls, which reads back the same
            // STONE_WALLS state.
            save.saveStateID = "STONE_WALLS";
            return save.gameObject;
        });
        EngineHost.RegisterPrefab("Effects/TaleTold", () => {
            SetGlobal flag = Scene.Make("TaleTold").AddComponent<SetGlobal>();
            EventOptionStatInfluence told = new EventOptionStatInfluence();
            told.stat = "TALE_TOLD";
            // An influence of 1 on the TALE_TOLD global; SetGlobal applies its globalInfluence
            // array, here that single entry.
            told.stat_influence = 1f;
            flag.globalInfluence = new[] { told };
            return flag.gameObject;
        });
        EngineHost.RegisterPrefab("Effects/SaveAct", () => Scene.Make("SaveAct").AddComponent<SaveAct>().gameObject);
        EngineHost.RegisterPrefab("Effects/SavePlayerTreasures", () => Scene.Make("SavePlayerTreasures").AddComponent<SavePlayerTreasures>().gameObject);
        EngineHost.RegisterPrefab("LoadStoneWalls", () => {
            LoadSave load = Scene.Make("LoadStoneWalls").AddComponent<LoadSave>();
            load.stateName = "STONE_WALLS";
            return load.gameObject;
        });
        EngineHost.RegisterPrefab("LoadLastEvent", () => Scene.Make("LoadLastEvent").AddComponent<LoadLastEvent>().gameObject);
    }

    /// <summary>The scene's part of the story: the scroll bar's handle and the list that screen shakes reach.</summary>
    internal static void AddToScene(MessageManager mm, GameObject managers)
    {
        managers.AddComponent<BackgroundParallaxObjectList>();
        // The scroll bar component goes on the bubble instance that the message manager already
        // holds, not on a new object.
        mm.scrollbar_bubble_instance.AddComponent<UI_ScrollBar>().rigid_edges = true;
    }

    /// <summary>An effect that the next event's start clears away.</summary>
    static Transform Effect(string name)
    {
        // No parent, so the effect is a root object; the tag TemporaryEffect is how the next
        // event's start finds it to clear it away.
        return Scene.Make(name, null, "TemporaryEffect").transform;
    }

    /// <summary>UI/UI_Input: a story message whose text takes what is typed into TEMP_INPUT_ENTERED; Return answers the option.</summary>
    static GameObject BuildInput()
    {
        // The message object from Scene.BuildMessage is renamed so it carries the prefab's own
        // name.
        GameObject root = Scene.BuildMessage();
        root.name = "UI_Input";
        Message message = root.GetComponent<Message>();
        InputWatcher watcher = root.AddComponent<InputWatcher>();
        // The watcher writes into the message's own TextMeshPro, so what is typed shows in the
        // message's text.
        watcher.text = message.text_object.GetComponent<TextMeshPro>();
        watcher.playerAttributeHolder = "TEMP_INPUT_ENTERED";
        watcher.hasFocus = true;
        // Return invokes EventOptionLoadEvent on the message, answering the option with the stored
        // TEMP_INPUT_ENTERED text.
        watcher.onEnter.AddPersistentCall(message, "EventOptionLoadEvent");
        return root;
    }

    /// <summary>Backgrounds/cedar: the cedar's trunk takes one click as a continue; its layer shakes.</summary>
    static GameObject BuildCedar()
    {
        GameObject root = Scene.Make("cedar");
        // Tagged ParallaxFloater, as the menu scene's floater is.
        GameObject floater = Scene.Make("ParallaxFloater", root.transform, "ParallaxFloater");
        floater.AddComponent<ParallaxFloater>();
        BackgroundLayerParallax parallax = Scene.Make("Layers", root.transform).AddComponent<BackgroundLayerParallax>();
        parallax.moveSpeed = 1f;
        GameObject trunk = Scene.Make("CedarTrunk", parallax.transform);
        // The trunk stands 5 units right of the layer's origin, 1 unit deep.
        trunk.transform.localPosition = new Vector3(5f, 0f, 1f);
        trunk.AddComponent<SpriteRenderer>();
        // A 3D BoxCollider, one unit wide, six tall and 0.1 deep, is the trunk's click target for
        // ContinueOnClick.
        trunk.AddComponent<BoxCollider>().size = new Vector3(1f, 6f, 0.1f);
        trunk.AddComponent<ContinueOnClick>();
        // The light through the branches: the camera's shafts, a glow and its halo breathing, motes drifting, mist rolling by.
        root.AddComponent<EnableLightShafts>();
        GameObject glow = Scene.Make("Glow", parallax.transform);
        glow.AddComponent<SpriteRenderer>();
        LightPulse pulse = glow.AddComponent<LightPulse>();
        pulse.rate = 0.5f;
        pulse.isSprite = true;
        GameObject halo = Scene.Make("Halo", glow.transform);
        halo.AddComponent<SpriteRenderer>();
        LightPulseScale breathe = halo.AddComponent<LightPulseScale>();
        breathe.rate = 0.5f;
        // The halo pulses at the glow's rate of 0.5, so the two breathe in step.
        breathe.scaleOffset = 0.5f;
        FloatMovement drift = Scene.Make("Motes", parallax.transform).AddComponent<FloatMovement>();
        drift.amplitude1 = new Vector2(0.1f, 0.2f);
        drift.amplitude2 = new Vector2(0.3f, 0.5f);
        drift.speed1 = new Vector2(0.2f, 0.3f);
        drift.speed2 = new Vector2(0.5f, 0.6f);
        // Both offsets are negative three on each axis.
        drift.randomOffset = new Vector2(-3f, -3f);
        GameObject mist = Scene.Make("Mist", parallax.transform);
        mist.AddComponent<MeshRenderer>();
        // The mist scrolls sideways only: 0.05 on x and 0 on y.
        mist.AddComponent<TextureLoopScroll>().horSpeeds = new Vector2(0.05f, 0f);
        return root;
    }

    /// <summary>Effects/CedarVision: its lines fade in one by one, then it activates the option VISION_END.</summary>
    static GameObject BuildVision()
    {
        Transform root = Effect("CedarVision");
        TextReveal reveal = root.gameObject.AddComponent<TextReveal>();
        reveal.delay = 1f;
        reveal.finalDelay = 1f;
        string[] lines = { "A fox of fire runs along the ridge.", "A river carries her kits to the sea.", "The stone remembers them both." };
        // Lines stack downward one unit apart: i = 0, 1, 2 give y = 1, 0, −1.
        for (int i = 0; i < lines.Length; i++)
        {
            TextMeshPro line = Scene.Text("Line" + (i + 1), root, lines[i]);
            line.transform.localPosition = new Vector3(0f, 1f - i, 0f);
            TextFade fade = line.gameObject.AddComponent<TextFade>();
            // The fade works on the TextMeshPro rather than on the material.
            fade.useTextMeshInsteadOfMaterial = true;
            fade.fade_speed = 3f;
        }
        ActivateOption end = root.gameObject.AddComponent<ActivateOption>();
        end.optionID = "VISION_END";
        // When the reveal finishes after its final delay of 1, ActivateOption fires VISION_END.
        reveal.onRevealComplete.AddPersistentCall(end, "Activate");
        return root.gameObject;
    }

    /// <summary>Effects/Timer: counts TIMER down and fires the option TIMEOUT.</summary>
    static GameObject BuildTimer()
    {
        Transform root = Effect("Timer");
        root.gameObject.AddComponent<MeshRenderer>();
        // The controller goes on the effect's root beside a bare MeshRenderer, with no fields set
        // here.
        root.gameObject.AddComponent<TimerController>();
        return root.gameObject;
    }

    /// <summary>Effects/TestOfHistory: the walls on a slide bar; choosing one fires its TEST_HISTORY option.</summary>
    static GameObject BuildTestOfHistory()
    {
        Transform root = Effect("TestOfHistory");
        root.gameObject.AddComponent<BoxCollider>().size = new Vector3(12f, 3f, 0.1f);
        UI_SlideBar bar = root.gameObject.AddComponent<UI_SlideBar>();
        TestOfHistory test = root.gameObject.AddComponent<TestOfHistory>();
        // The walls open for choosing each time the test starts.
        EventOptionStatInfluence selecting = new EventOptionStatInfluence();
        selecting.stat = "TEMP_HIDE_TEST";
        // The influence names only its stat, so its amount stays at the type's default.
        root.gameObject.AddComponent<SetAttribute>().Influence = new[] { selecting };
        // The bar lays its buttons out under Walls inside the root, and the tooltip fader below
        // them shows the text.
        bar.uiContainer = root;
        bar.buttonsContainer = Scene.Make("Walls", root).transform;
        TextMeshPro tooltip = Scene.Text("Tooltip", root);
        tooltip.transform.localPosition = new Vector3(0f, -2f, 0f);
        bar.textDisplay = tooltip.gameObject.AddComponent<TooltipFader>();
        bar.leftArrowUIElement = Arrow("LeftArrow", root, -5.5f);
        bar.rightArrowUIElement = Arrow("RightArrow", root, 5.5f);
        bar.useVariableWidth = false;
        // A wall is first selected and only acts on a second click.
        bar.performEventOnSecondClick = true;

        // The wall is made with no parent and is only handed to the bar as slideButtonResource,
        // the template for each wall button.
        GameObject wall = Scene.Make("Wall");
        wall.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.1f);
        UI_SlideBarButton button = wall.AddComponent<UI_SlideBarButton>();
        foreach (string icon in new[] { "Background", "Foreground" })
        {
            GameObject go = Scene.Make(icon, wall.transform);
            go.AddComponent<SpriteRenderer>();
            // Background and Foreground are the button's two icons, in that order.
            button.icons.Add(go);
        }
        button.middleGlow = Scene.Make("Glow", wall.transform);
        button.middleGlow.AddComponent<SpriteRenderer>();
        button.clickSound = Scene.Make("ClickSound", wall.transform);
        button.clickSound.AddComponent<FMODUnity.StudioEventEmitter>();
        bar.slideButtonResource = wall;

        string[] walls = { "The wall of fire: foxes who burned bright and brief.", "The wall of water: foxes who wandered and returned.", "The wall of stone: foxes who held their ground." };
        for (int i = 0; i < walls.Length; i++)
            test.walls.Add(new TestOfHistory.TestOfHistoryWall(null, null, i + 1, walls[i], "TEST_HISTORY" + (i + 1)));
        return root.gameObject;
    }

    /// <summary>
    /// An arrow for the slide bar: a 3D collider for clicks, a child sprite, and the UI_Element the
    /// bar stores, placed at x across from its pair.
    /// </summary>
    static UI_Element Arrow(string name, Transform parent, float x)
    {
        GameObject go = Scene.Make(name, parent);
        go.transform.localPosition = new Vector3(x, 0f, 0f);
        go.AddComponent<BoxCollider>();
        Scene.Make("Sprite", go.transform).AddComponent<SpriteRenderer>();
        return go.AddComponent<UI_Element>();
    }
}
