// The map and the day: the Map event prefab (MapManager, its zones and their locations), the
// hunting ground's scent choice (HuntingGroundGenerator), the day's end (DayTransition) and the
// effects they start, as their prefab files would hold them.
using UnityEngine;

/// <summary>
/// Registers builders, keyed by load path, for the map, the hunting-ground generator, the day's end
/// and several one-script effects, and Build adds the first-frost event to the scene's
/// TimedEventHolder when Scene.Build calls it. BuildMap lays out three zones with Zone and fills
/// the first two with clickable locations through Location and its two wrappers. Each click is a
/// persistent call that names a method on a component of the same prefab. Every zone's cover goes
/// under one shared Reveal object, at its zone's position, so the covers sit over the zones they
/// hide. String keys tie the prefabs together, such as "HuntingGroundGenerator" and
/// "UI/MapOverlook", which are both registered here.
/// </summary>
public static class MapScreens
{
    /// <summary>
    /// The path strings are the keys that other code loads by, so renaming one means renaming each
    /// of its uses, such as zoom.UI_to_load in BuildMap.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterPrefab("Map", BuildMap);
        // This is the prefab that each hunting ground names as both its prefabName and its
        // failLocation in HuntingGround.
        EngineHost.RegisterPrefab("HuntingGroundGenerator", () => {
            GameObject go = Scene.Make("HuntingGroundGenerator");
            go.AddComponent<HuntingGroundEventGenerator>().genericHGData = true;
            return go;
        });
        EngineHost.RegisterPrefab("DayTransition", BuildDayTransition);
        // Both tray prefabs hold the same OpenTray script and differ only in its DrawBehaviour,
        // Open or RemainClosed.
        EngineHost.RegisterPrefab("Effects/OpenTray", () => Tray("OpenTray", OpenTray.DrawBehaviour.Open));
        EngineHost.RegisterPrefab("Effects/CloseTray", () => Tray("CloseTray", OpenTray.DrawBehaviour.RemainClosed));
        EngineHost.RegisterPrefab("Effects/CheckHGDepletions", () => Scene.WithScript("CheckHGDepletions", typeof(CheckHGDepletions)));
        EngineHost.RegisterPrefab("Effects/TriggerDailyTreasureEffects", () => Scene.WithScript("TriggerDailyTreasureEffects", typeof(TriggerDailyTreasureEffects)));
        EngineHost.RegisterPrefab("UI/MapOverlook", BuildOverlook);
    }

    /// <summary>The scene's part: the timed events that the day's end checks.</summary>
    public static void Build(TimedEventHolder timed)
    {
        // The check pairs TIME with 2 and FIRST_FROST with 0 and 0; each day's end adds 1 to TIME
        // through the influence in BuildDayTransition.
        EventDestination frost = new EventDestination("first_frost", "fade");
        frost.stat_check = new[] { new EventOptionStatDependence("TIME", 2f), new EventOptionStatDependence("FIRST_FROST", 0f, 0f) };
        // The influence comes from StartingStat, so running the event sets FIRST_FROST to 1, off
        // the 0 that the check above is built with.
        EventOptionStatInfluence seen = Scene.StartingStat("FIRST_FROST");
        frost.influences = new[] { seen };
        // The holder's array is replaced, not appended to, so this is the only day-transition
        // event it holds.
        timed.dayTransitionEvents = new[] { frost };
    }

    static GameObject Tray(string name, OpenTray.DrawBehaviour behaviour)
    {
        GameObject go = Scene.Make(name);
        go.AddComponent<OpenTray>().behaviour = behaviour;
        return go;
    }

    /// <summary>DayTransition: its clip ends by calling EndTransition; `load` holds where the day goes next.</summary>
    static GameObject BuildDayTransition()
    {
        GameObject root = Scene.Make("DayTransition");
        Animator animator = root.AddComponent<Animator>();
        // The Animator starts disabled, and its EndTransition event sits at 2 seconds, the same
        // length as the sun's sink and the last key of the dawn curve.
        animator.enabled = false;
        EngineHost.AddAnimationEvent(animator, "EndTransition", 2f);
        DayTransition day = root.AddComponent<DayTransition>();
        // load lives on the same root and isn't stored in a player attribute; its one destination
        // is the literal "{LAST_LOCATION}" with the "fadeIn" transition name.
        day.load = root.AddComponent<EventUIOptionSelect>();
        day.load.storeInPlayerAttribute = false;
        day.load.event_option = new EventOption();
        day.load.event_option.option_destinations = new[] { new EventDestination("{LAST_LOCATION}", "fadeIn") };
        // Adds 1 to TIME on each day passing, which is the stat the first-frost check in Build
        // reads.
        EventOptionStatInfluence time = new EventOptionStatInfluence("TIME", 1f, EventOptionStatInfluence.InfluenceType.Add);
        day.influencesOnDayPassing = new[] { time };
        // The sky: the day crossfades to night, the sun sinks, the moon rises, the land dims and the dawn's light flickers.
        SpriteCrossfade sky = Scene.Make("Sky", root.transform).AddComponent<SpriteCrossfade>();
        sky.fadeTime = 1f;
        // Only day and night are keyed in allSprites, starting at alpha 1 and 0 respectively.
        sky.allSprites = new[] { SkySprite(sky, "day", 1f), SkySprite(sky, "night", 0f) };
        // The sun, moon and land also go through SkySprite, but only their objects are used, and
        // they aren't part of allSprites.
        GameObject sun = SkySprite(sky, "Sun", 1f).spriteObject;
        LerpToPoint sink = sun.AddComponent<LerpToPoint>();
        sink.position = new Vector3(6f, -3f, 0f);
        sink.duration = 2f;
        LerpTransform rise = SkySprite(sky, "Moon", 1f).spriteObject.AddComponent<LerpTransform>();
        // The moon's own transform starts at (-6, -3, 0), and rise targets (-3, 3, 0) at scale
        // one.
        rise.transform.localPosition = new Vector3(-6f, -3f, 0f);
        rise.localPosition = new Vector3(-3f, 3f, 0f);
        rise.deltaPosition = 4f;
        rise.localScale = Vector3.one;
        rise.deltaScale = 1f;
        RecolorMaskController land = SkySprite(sky, "Land", 1f).spriteObject.AddComponent<RecolorMaskController>();
        land.brightness = 1f;
        land.contrast = 1f;
        land.saturation = 1f;
        land.tint = Color.white;
        land.baseDuration = 1f;
        GameObject dawn = Scene.Make("Dawn", sky.transform);
        dawn.AddComponent<MeshRenderer>();
        // Keys: 0 at 0, 0.8 at 0.2, a dip to 0.3 at 0.3, a peak of 1 at 0.5, then a long fall to 0
        // at 2.
        dawn.AddComponent<LightFlickerCurve>().fade_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 0.8f), new Keyframe(0.3f, 0.3f), new Keyframe(0.5f, 1f), new Keyframe(2f, 0f));
        return root;
    }

    /// <summary>
    /// Makes a child of the sky tinted white at the given alpha and pairs it with a key equal to
    /// its object name, e.g. "night" at alpha 0.
    /// </summary>
    static SpriteCrossfade.KeyedSprite SkySprite(SpriteCrossfade sky, string key, float alpha)
    {
        GameObject go = Scene.Make(key, sky.transform);
        go.AddComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, alpha);
        return new SpriteCrossfade.KeyedSprite { key = key, spriteObject = go };
    }

    /// <summary>The map of the Cedar Vale: three zones, the first explored, the third behind the second.</summary>
    static GameObject BuildMap()
    {
        GameObject root = Scene.Make("Map");
        MapManager map = root.AddComponent<MapManager>();
        map.province_name = "Cedar Vale";
        map.BaseMessage = "The Cedar Vale lies below the ridge, green and quiet. Where will you go?";
        // The zoom box is 16 by 9, the same size as each zone's full-screen interactables collider
        // built in Zone.
        map.zoom_box = new Vector2(16f, 9f);
        GameObject reveal = Scene.Make("Reveal", root.transform);
        // One Reveal object holds all three zone covers.
        reveal.AddComponent<MapRevealManager>().revealTime = new[] { 0.5f, 0.5f };

        // The adjacency lists are symmetric: zone 1 lists 2, zone 2 lists 1 and 3, and zone 3
        // lists 2, so the ridge touches only the marsh.
        ZoneManager valley = Zone(root, reveal, 1, "The Valley Floor", new Vector3(-4f, 0f, 0f), new[] { 2 });
        // "forest" is also the name of the background prefab "Backgrounds/HuntingGrounds/forest"
        // in PreyScreens, and "1_Treetail" follows the "<zone>_<prey>" form with zone 1.
        HuntingGround(valley, "forest", "1_Treetail", "Treetail", "The Cedar Forest", new Vector3(-1f, 1f, 0f));
        EventLocation(valley, "Shrine", "The Old Shrine", new Vector3(1f, -1f, 0f), "cedar_shrine");
        // "LairUI" is one of the names that Scene.Build lists in EventChanger.prefab_events.
        EventLocation(valley, "Den", "Your Den", new Vector3(-1f, -1f, 0f), "LairUI");

        ZoneManager marsh = Zone(root, reveal, 2, "The Mist Marsh", new Vector3(0f, 2f, 0f), new[] { 1, 3 });
        marsh.revealText = "The mist parts over the marsh. Beyond it, smoke still hangs over the burning ridge; nothing lives there yet.";
        // Exploring the marsh applies this influence, which adds 0 to CEDAR_VALE_BLOCKED and
        // carries the text ",3;", containing 3, the ridge zone's number.
        EventOptionStatInfluence ridge = new EventOptionStatInfluence("CEDAR_VALE_BLOCKED", 0f, EventOptionStatInfluence.InfluenceType.Add, ",3;");
        marsh.influences_on_explore = new[] { ridge };
        // Vector3.zero is local to the marsh's interactables, which sit at the zone's origin, so
        // the reed beds stand at the marsh's own position (0, 2).
        HuntingGround(marsh, "marsh", "2_Reedhopper", "Reedhopper", "The Reed Beds", Vector3.zero);

        // The ridge gets no locations; its darkening object is a child of the map root rather than
        // of the zone, and it starts inactive.
        ZoneManager burnt = Zone(root, reveal, 3, "The Burning Ridge", new Vector3(4f, 0f, 0f), new[] { 2 });
        burnt.blockedDarken = Scene.Make("RidgeDarkness", root.transform);
        burnt.blockedDarken.AddComponent<SpriteRenderer>();
        burnt.blockedDarken.SetActive(false);

        // The array order follows the zone numbers 1, 2 and 3.
        map.zones = new[] { valley.gameObject, marsh.gameObject, burnt.gameObject };

        // The mist drifts to the weighted middle of the marsh and the valley, and thins as it spreads.
        GameObject mist = Scene.Make("Mist", root.transform);
        mist.AddComponent<SpriteRenderer>();
        WeightedVectorMap drift = mist.AddComponent<WeightedVectorMap>();
        // With weights 0.8 and 0.2, which sum to 1, the weighted middle of (0, 2, 0) and (-4, 0,
        // 0) is (-0.8, 1.6, 0), near the marsh.
        drift.posMap = new[] { new WeightedVectorMap.WeightedVector(new Vector3(0f, 2f, 0f), 0.8f), new WeightedVectorMap.WeightedVector(new Vector3(-4f, 0f, 0f), 0.2f) };
        drift.scaleMap = new[] { new WeightedVectorMap.WeightedVector(new Vector3(3f, 2f, 1f), 1f) };
        drift.speed = 0.5f;
        drift.scaleSpeed = 0.5f;
        UI_Link.LinkPair thins = new UI_Link.LinkPair();
        // The link maps x scale across 1 to 3 onto alpha 0.8 to 0.4 through a straight curve: an x
        // scale of 2 gives 0.6, and the scaleMap target's x of 3 gives 0.4.
        thins.from = UI_Link.LinkOption.XScale;
        thins.to = UI_Link.LinkOption.Alpha;
        thins.fromRange = new Vector2(1f, 3f);
        thins.toRange = new Vector2(0.8f, 0.4f);
        thins.controlCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        mist.AddComponent<UI_Link>().links = new System.Collections.Generic.List<UI_Link.LinkPair> { thins };

        // The overlook: a click moves the camera onto it and opens the view from there.
        GameObject overlook = Scene.Make("Overlook", root.transform);
        overlook.transform.localPosition = new Vector3(0f, -3.5f, 0f);
        overlook.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.6f);
        overlook.AddComponent<TMPro.TextMeshPro>().text = "The Ridge Overlook";
        MapZoomInOnSelect zoom = overlook.AddComponent<MapZoomInOnSelect>();
        zoom.zoom_level = 2f;
        zoom.zoom_speed = 2f;
        // This must match the key "UI/MapOverlook" registered in Register.
        zoom.UI_to_load = "UI/MapOverlook";
        return root;
    }

    /// <summary>The view from the overlook, loaded under it; its back button zooms the camera out again.</summary>
    static GameObject BuildOverlook()
    {
        GameObject root = Scene.Make("MapOverlook");
        Scene.Text("View", root.transform, "From the overlook the whole vale lies open: the cedars to the west, the marsh in its mist, smoke over the far ridge.");
        GameObject back = Scene.Make("Back", root.transform);
        back.transform.localPosition = new Vector3(0f, -1f, 0f);
        back.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.6f);
        back.AddComponent<ReturnToMainMap>();
        Scene.Text("Label", back.transform, "Back to the map");
        return root;
    }

    /// <summary>A zone: a click zooms in; its cover hides it until explored; its interactables take the click away.</summary>
    static ZoneManager Zone(GameObject map, GameObject reveal, int number, string name, Vector3 position, int[] adjacent)
    {
        // Each zone is a child of the map root at the given position, with a 4 by 4 square
        // collider centred on it.
        GameObject go = Scene.Make("Zone" + number, map.transform);
        go.transform.localPosition = position;
        go.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-2f, -2f), new Vector2(2f, -2f), new Vector2(2f, 2f), new Vector2(-2f, 2f) };
        ZoneManager zone = go.AddComponent<ZoneManager>();
        zone.zone_num = number;
        zone.adjacent_locations = adjacent;
        zone.popinDelay = 1f;
        zone.reveal = go.AddComponent<FMODUnity.StudioEventEmitter>();
        UI_Button button = go.AddComponent<UI_Button>();
        // A click on the square runs ClickZone on this zone's ZoneManager.
        button.OnClick.AddPersistentCall(zone, "ClickZone");
        Scene.Text("Label", go.transform, name);

        // Sparks run round the zone's edge, along its outline.
        ParticleOutline outline = go.AddComponent<ParticleOutline>();
        outline.lr = Scene.Make("Outline", go.transform).AddComponent<LineRenderer>();
        outline.particles = Scene.Make("Sparks", go.transform);
        outline.particles.AddComponent<ParticleSystem>();
        outline.particle_speed = 2f;
        outline.move_threshold = 0.1f;

        // The interactables layer is a full-screen 16 by 9 box that starts inactive, and a click
        // on it runs ClickAway; Location puts every location under it, so they are shown and
        // hidden together.
        zone.interactables = Scene.Make("Interactables", go.transform);
        zone.interactables.AddComponent<BoxCollider2D>().size = new Vector2(16f, 9f);
        zone.interactables.AddComponent<UI_Button>().OnClick.AddPersistentCall(zone, "ClickAway");
        zone.interactables.SetActive(false);

        // Reveal sits at the map root's origin, so giving the cover the zone's position places it
        // over the zone.
        GameObject cover = Scene.Make("Cover" + number, reveal.transform);
        cover.transform.localPosition = position;
        cover.AddComponent<SpriteRenderer>();
        zone.coverage = cover.AddComponent<MapCoverage>();
        // The zone starts inactive, and BuildMap keeps only its ZoneManager.
        go.SetActive(false);
        return zone;
    }

    /// <summary>A location in a zone's interactables: it pops in, grows under the mouse and takes a click.</summary>
    static UI_Button Location(ZoneManager zone, string name, string label, Vector3 position)
    {
        // Locations sit in the interactables' local space, and the returned button has no click
        // call yet because EventLocation and HuntingGround each add their own.
        GameObject go = Scene.Make(name, zone.interactables.transform);
        go.transform.localPosition = position;
        go.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.6f);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<LocationDisplayElement>().duration = 0.3f;
        Scene.Text("Label", go.transform, label);
        return go.AddComponent<UI_Button>();
    }

    /// <summary>A location whose option leads to an event; it shows only while a destination's check passes.</summary>
    static void EventLocation(ZoneManager zone, string name, string label, Vector3 position, string destination)
    {
        UI_Button button = Location(zone, name, label, position);
        EventUIOptionSelect option = button.gameObject.AddComponent<EventUIOptionSelect>();
        option.event_option = new EventOption();
        option.event_option.option_destinations = new[] { new EventDestination(destination, "fade") };
        // The click runs SelectLocation on an added InteractableLocation rather than OnInvoke on
        // the option; unlike Scene.LeadsTo, storeInPlayerAttribute is left unset.
        button.OnClick.AddPersistentCall(button.gameObject.AddComponent<InteractableLocation>(), "SelectLocation");
    }

    static void HuntingGround(ZoneManager zone, string id, string groundName, string prey, string label, Vector3 position)
    {
        // The id serves as the object name, huntingGroundID and huntingTableID, and each ground
        // gets 2 scents and a maxHunts of 3.
        UI_Button button = Location(zone, id, label, position);
        HuntingGrounds ground = button.gameObject.AddComponent<HuntingGrounds>();
        ground.prefabName = "HuntingGroundGenerator";
        ground.huntingGroundID = id;
        ground.huntingTableID = id;
        // The ground's name is the id that PreyEnvironmentManager gives it: "<zone>_<prey>".
        ground.groundName = groundName;
        ground.preyID = prey;
        ground.scents = 2;
        ground.maxHunts = 3;
        ground.failLocation = "HuntingGroundGenerator";
        button.OnClick.AddPersistentCall(ground, "GoToHuntingLocation");
    }
}
