// The tutorial's screens, as their prefab files would hold them: the den whose handle opens the
// in-game menu (TutorialLairStuff), the tutorial map (TutorialMapManager, its TutorialZoneManager
// zones and the Rotating_Indicator), the tutorial ambush (TutorialAmbushQTE) and the tutorial
// fight (TutorialCombatManager) and the tutorial chase (ChaseManager with its tutorial on). The
// tutorial's events bring them on screen. Art stays blank.
using UnityEngine;

public static class TutorialScreens
{
    public static void Register()
    {
        EngineHost.RegisterPrefab("Backgrounds/Tutorial/Den", () => Den("Den", UI_Manager.MenuTab.Status, "MENU"));
        EngineHost.RegisterPrefab("Backgrounds/Tutorial/Hoard", () => Hoard(Den("Hoard", UI_Manager.MenuTab.Treasure, "HOARD")));
        EngineHost.RegisterPrefab("Effects/TutorialMap", BuildMap);
        EngineHost.RegisterPrefab("Effects/TutorialAmbush", BuildAmbush);
        EngineHost.RegisterPrefab("Effects/TutorialFight", BuildFight);
        EngineHost.RegisterPrefab("TutorialChase", BuildChase);
    }

    /// <summary>The tutorial den: its handle opens one tab of the in-game menu, found by name when it starts.</summary>
    static GameObject Den(string name, UI_Manager.MenuTab tab, string label)
    {
        GameObject root = Scene.Make(name);
        GameObject handle = Scene.Make("Menu", root.transform);
        handle.transform.localPosition = new Vector3(-6f, 3.5f, 0f);
        handle.AddComponent<BoxCollider>();
        EventUIDrawerSeparator opener = handle.AddComponent<EventUIDrawerSeparator>();
        opener.uiSet = tab;
        opener.isToggle = true;
        Scene.Text("Label", handle.transform, label);
        TutorialLairStuff stuff = root.AddComponent<TutorialLairStuff>();
        stuff.menuToOpenName = "GameMenu";
        stuff.treasureOpener = opener;
        return root;
    }

    /// <summary>The hoard's gold: it fades in, its mask follows its sprite, and glints grow, sweep and strobe over it.</summary>
    static GameObject Hoard(GameObject root)
    {
        GameObject gold = Scene.Make("Gold", root.transform);
        gold.AddComponent<SpriteRenderer>();
        SpriteFade fade = gold.AddComponent<SpriteFade>();
        fade.startalpha = 0f;
        fade.endalpha = 1f;
        fade.fadespeed = 1f;
        fade.attributeTrigger = "IN_GAME";
        fade.attributeAmount = 1f;
        gold.AddComponent<SpriteMask>();
        gold.AddComponent<SpriteMaskController>();
        ShineGrow grow = Glint("GrowingGlint", gold.transform).AddComponent<ShineGrow>();
        grow.rate = 1f;
        grow.fadeoutRate = 1f;
        grow.time_between = 3f;
        grow.random_start = 2f;
        ShineLinear sweep = Glint("SweepingGlint", gold.transform).AddComponent<ShineLinear>();
        sweep.rate = 0.5f;
        sweep.time_between = 4f;
        sweep.random_start = 2f;
        sweep.widthShine = 0.2f;
        ShineStrobe strobe = Glint("StrobingGlint", gold.transform).AddComponent<ShineStrobe>();
        strobe.rate = 2f;
        strobe.time_between = 5f;
        strobe.random_start = 2f;
        strobe.time_burst = 0.5f;
        strobe.widthShine = 0.1f;
        return root;
    }

    static GameObject Glint(string name, Transform parent)
    {
        GameObject go = Scene.Make(name, parent);
        go.AddComponent<SpriteRenderer>();
        return go;
    }

    /// <summary>The tutorial map: the valley (zone 1, shown at once) and the marsh (zone 5, which takes a click at its step), their covers and the indicator.</summary>
    static GameObject BuildMap()
    {
        GameObject root = Scene.Make("TutorialMap");
        root.AddComponent<TutorialMapManager>();
        GameObject image = Scene.Make("MapImage", root.transform);
        image.AddComponent<SpriteRenderer>();
        GameObject zones = Scene.Make("Zones", root.transform);
        GameObject reveal = Scene.Make("Reveal", root.transform);
        reveal.AddComponent<MapRevealManager>().revealTime = new[] { 0.5f, 0.5f };
        // Zone 1 is shown from the start and zoomed by the story; it takes no click.
        TutorialZoneManager valley = Zone(zones, reveal, image, 1, "Your Valley", new Vector3(-3f, 0f, 0f), "Your Den");
        TutorialZoneManager marsh = Zone(zones, reveal, image, 5, "The Misty Marsh", new Vector3(3f, 2f, 0f), "The Reed Beds");
        marsh.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(3f, 2f);

        GameObject indicator = Scene.Make("Indicator", root.transform);
        indicator.AddComponent<SpriteRenderer>();
        Rotating_Indicator pointer = indicator.AddComponent<Rotating_Indicator>();
        pointer.speed = 90f;
        pointer.watchVariable = "TEMP_MAP_TUTORIAL";
        pointer.useFind = true;
        // A step a target: the valley while it is shown and zoomed, nothing while the story speaks, the marsh to click.
        pointer.targets = new[] { "1", "1", "1", "", "", "", "5" };
        return root;
    }

    static TutorialZoneManager Zone(GameObject zones, GameObject reveal, GameObject image, int number, string label, Vector3 position, string location)
    {
        GameObject go = Scene.Make(number.ToString(), zones.transform);
        go.transform.localPosition = position;
        Scene.Text("Label", go.transform, label);
        TutorialZoneManager zone = go.AddComponent<TutorialZoneManager>();
        zone.zone_num = number;
        zone.map_image = image;
        zone.center = position * -2f;
        zone.zoom = new Vector3(2f, 2f, 1f);
        zone.initial_center = Vector3.zero;
        zone.initial_zoom = Vector3.one;
        zone.popinDelay = 1f;
        zone.reveal = go.AddComponent<FMODUnity.StudioEventEmitter>();
        zone.mapHighlight = Scene.Make("Highlight", go.transform).AddComponent<UI_Element>();
        zone.interactables = Scene.Make("Interactables", go.transform);
        GameObject place = Scene.Make(location.Replace(" ", ""), zone.interactables.transform);
        place.AddComponent<SpriteRenderer>();
        place.AddComponent<LocationDisplayElement>().duration = 0.3f;
        Scene.Text("Label", place.transform, location);
        zone.interactables.SetActive(false);

        GameObject cover = Scene.Make("Cover" + number, reveal.transform);
        cover.transform.localPosition = position;
        cover.AddComponent<SpriteRenderer>();
        zone.coverage = cover.AddComponent<MapCoverage>();
        return zone;
    }

    /// <summary>The tutorial ambush: the grazing treetail with the ring's challenge on it, which starts when TEMP_TUTORIAL_AMBUSH is 1.</summary>
    static GameObject BuildAmbush()
    {
        GameObject root = Scene.Make("TutorialAmbush");
        GameObject prey = Scene.Make("Treetail", root.transform);
        prey.AddComponent<SpriteRenderer>();
        TutorialAmbushQTE qte = prey.AddComponent<TutorialAmbushQTE>();
        qte.watchAttribute = "TEMP_TUTORIAL_AMBUSH";
        qte.watchValue = 1f;
        qte.infoTextObject = Scene.Text("Info", root.transform).gameObject;
        qte.infoTextObject.transform.localPosition = new Vector3(0f, -3f, 0f);
        qte.slasher = prey.AddComponent<FMODUnity.StudioEventEmitter>();
        qte.heartbeat = prey.AddComponent<FMODUnity.StudioEventEmitter>();
        return root;
    }

    /// <summary>The tutorial fight: the player's figure facing a treetail on the valley's ground; each time TEMP_TUTORIAL_ATTACK turns 1 their elements clash.</summary>
    static GameObject BuildFight()
    {
        GameObject root = Scene.Make("TutorialFight");
        TutorialCombatManager fight = root.AddComponent<TutorialCombatManager>();
        fight.attackTrigger = "TEMP_TUTORIAL_ATTACK";
        fight.backgroundName = "HeartboneValleyBkg";
        fight.emitter = root.AddComponent<FMODUnity.StudioEventEmitter>();
        fight.gemAnimatior = CombatScreens.GemAnimator();
        fight.pc = CombatScreens.Figure("dragonhatchling").GetComponent<CombatAnimationElement>();
        fight.pc.transform.SetParent(root.transform, false);
        fight.pc.transform.localPosition = new Vector3(-3f, -1f, 0f);
        fight.enemy = PreyScreens.BuildPrey("treetail", "TREETAIL").GetComponent<CombatAnimationElement>();
        fight.enemy.transform.SetParent(root.transform, false);
        fight.enemy.transform.localPosition = new Vector3(3f, -1f, 0f);
        return root;
    }

    /// <summary>The tutorial chase: the chase with its tutorial on, a treetail that waits for three clicks on it before it runs.</summary>
    static GameObject BuildChase()
    {
        GameObject root = ChaseScreens.BuildChaseBase(EngineHost.prefabs["Chase/TreeLine"]);
        root.name = "TutorialChase";
        ChaseManager chase = root.GetComponentInChildren<ChaseManager>();
        chase.tutorial = true;
        chase.tutorialClicksToStart = 3;
        return root;
    }
}
