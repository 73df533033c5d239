// The developer's part of the scene: the dev console and its cheats, the debug switches and watchers,
// the test report, and the SceneLoader event that reloads the scene. Built as the scene and prefab
// files would hold them, with only the fields their code reads.
using UnityEngine;

public static class DevToolsScreens
{
    /// <summary>The word that unlocks the console's commands (CheatManager.DevPassword).</summary>
    public const string DevPassword = "lantern";

    /// <summary>Where PostLog sends the test report: the receiver in stubs/ReportReceiver on this machine,
    /// or the address in GAME_REPORT_URI.</summary>
    public static string ReportUploadUri = System.Environment.GetEnvironmentVariable("GAME_REPORT_URI") ?? "http://127.0.0.1:5080/";

    public static void Register()
    {
        // The SceneLoader event: reloads the scene, which then starts at loadOnStart.
        EngineHost.RegisterPrefab("SceneLoader", () => {
            GameObject go = Scene.Make("SceneLoader");
            go.AddComponent<SceneLoad>();
            go.AddComponent<SceneReloader>().loadOnStart = "MainMenu";
            return go;
        });
        // Effects that report: one writes the test report when it starts, one uploads it.
        EngineHost.RegisterPrefab("Effects/GenerateLog", () => Scene.WithScript("GenerateLog", typeof(GenerateLog)));
        EngineHost.RegisterPrefab("Effects/PostLog", () => {
            GameObject go = Scene.Make("PostLog");
            go.AddComponent<PostLog>().uri = ReportUploadUri;
            return go;
        });
    }

    /// <summary>The scene's developer objects: the console under the registry, the cheats and debug tools beside it.</summary>
    public static void Build(HiddenObjectRegistry hidden)
    {
        GameObject tools = Scene.Make("DevTools");
        CheatManager cheats = tools.AddComponent<CheatManager>();
        cheats.Inputs = new[] { KeyCode.BackQuote };
        cheats.DevPassword = DevPassword;
        cheats.macroCommands = new[] {
            Macro("elements", "set FIRE 10", "set WATER 10", "set AIR 10", "set EARTH 10"),
            Macro("rich", "addalltreasures"),
        };
        tools.AddComponent<DebugController>();
        PlayerAttributesWatcher watcher = tools.AddComponent<PlayerAttributesWatcher>();
        watcher.attributesToPrint = new[] { "FIRE", "WATER", "AIR", "EARTH", "HEALTH" };
        watcher.importantAttribute = "HEALTH";
        SetPlayerAttributes setter = tools.AddComponent<SetPlayerAttributes>();
        setter.playerAttributesToSet = new[] { "FIRE", "WATER", "AIR", "EARTH" };
        setter.valueToSetTo = 5f;
        tools.AddComponent<PlayerAttributeEventEditor>();
        tools.AddComponent<PauseInEditor>();

        // The test report: F9 writes it (with a screenshot), F10 takes a screenshot, quitting writes one too.
        GameObject reporting = Scene.Make("TestReporting");
        TestReporting report = reporting.AddComponent<TestReporting>();
        report.logKeyCode = KeyCode.F9;
        report.screenshotKeyCode = KeyCode.F10;
        reporting.AddComponent<ScreenshotManager>();

        // The story-graph analysis, run from the editor's menu ("Test"): switched off, so it does not walk the story at every start.
        BranchTraversal graph = Scene.Make("StoryGraph", tools.transform).AddComponent<BranchTraversal>();
        graph.startingLocation = "intro";
        graph.terminationEvents = new System.Collections.Generic.List<string> { "lairui" };
        graph.importantStats = new System.Collections.Generic.List<string> { "FIRE", "EARTH" };
        graph.alwaysPruneRepeatedLocations = true;
        graph.enabled = false;

        // A developer's room: switched on by hand, it logs what the mouse hits and loads effects to look at.
        GameObject room = Scene.Make("DevRoom", tools.transform);
        room.AddComponent<LoadEffectDevRoom>();
        room.AddComponent<RaycastFromMouse>();
        room.AddComponent<OnEnableWatcher>();
        // A circle that shrinks and bursts over and over, to look at the timing of effects against.
        GameObject circle = Scene.Make("TestCircle", room.transform);
        circle.AddComponent<SpriteRenderer>();
        circle.AddComponent<TestCircles>();
        room.SetActive(false);

        // The console: a line of typed text that goes to TEMP_DEV_COMMAND_ATTRIBUTE; Return runs it.
        GameObject console = Scene.Make("DevConsole", hidden.transform);
        console.transform.localPosition = new Vector3(0f, -4.8f, 0f);
        InputWatcher input = console.AddComponent<InputWatcher>();
        input.text = Scene.Text("Text", console.transform);
        input.text.gameObject.AddComponent<TextParser>();
        input.playerAttributeHolder = "TEMP_DEV_COMMAND_ATTRIBUTE";
        input.hasFocus = true;
        input.onEnter.AddPersistentCall(cheats, "CheckDevConsole");
        input.onEnter.AddPersistentCall(input, "ClearStoredString");
        DebugEffect log = console.AddComponent<DebugEffect>();
        log.debugElements = new[] { LogOn(DebugEffect.DebugType.LogOnEnable, "Dev console open"), LogOn(DebugEffect.DebugType.LogOnDisable, "Dev console closed") };
        console.SetActive(false);
        hidden.DevConsole = console;
    }

    static CheatManager.Macro Macro(string shortcut, params string[] entries)
    {
        CheatManager.Macro macro = new CheatManager.Macro();
        macro.shortcut = shortcut;
        macro.entries = entries;
        return macro;
    }

    static DebugEffect.DebugElement LogOn(DebugEffect.DebugType type, string message)
    {
        DebugEffect.DebugElement element = new DebugEffect.DebugElement();
        element.type = type;
        element.message = message;
        return element;
    }
}
