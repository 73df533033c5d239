// The lair: the LairUI event prefab with its buttons, as the prefab file would hold it.
using UnityEngine;

public static class LairScreens
{
    public static void Register()
    {
        EngineHost.RegisterPrefab("LairUI", BuildLair);
    }

    /// <summary>The scene's part of the lair: the timed events that the lair's exit checks.</summary>
    public static void Build(TimedEventHolder timed)
    {
        EventDestination shadow = new EventDestination("lair_shadow", "fade");
        shadow.stat_check = new[] { new EventOptionStatDependence("TIME", 1f), new EventOptionStatDependence("SHADOW_SEEN", 0f, 0f) };
        timed.exitLairEvents = new[] { shadow };
    }

    /// <summary>LairUI: LairUIManager with the REST, TREASURE and EXIT buttons; the exit checks the timed events first.</summary>
    static GameObject BuildLair()
    {
        GameObject root = Scene.Make("LairUI");
        LairUIManager lair = root.AddComponent<LairUIManager>();
        lair.goodMorning = "Morning light reaches into the den.";
        TimedEventManager timed = root.AddComponent<TimedEventManager>();
        EventUIOptionSelect exit = root.AddComponent<EventUIOptionSelect>();
        exit.storeInPlayerAttribute = false;
        exit.event_option = new EventOption();
        EventDestination map = new EventDestination("Map", "fade");
        EventOptionStatInfluence unlock = Scene.StartingStat("TEMP_SAVE_LOCK");
        unlock.stat_influence = 0f;
        map.influences = new[] { unlock };
        exit.event_option.option_destinations = new[] { map };

        Scene.Button("Rest", root.transform, "REST", new Vector3(-3f, -3.5f, 0f)).OnClick.AddPersistentCall(lair, "RestUIMessage");
        Scene.Button("Treasure", root.transform, "TREASURE", new Vector3(0f, -3.5f, 0f)).OnClick.AddPersistentCall(lair, "TreasureMenu");
        UI_Button leave = Scene.Button("Exit", root.transform, "EXIT", new Vector3(3f, -3.5f, 0f));
        leave.OnClick.AddPersistentCall(lair, "ExitLair");
        leave.OnClick.AddPersistentCall(timed, "RunTimedEventCheck");
        return root;
    }
}
