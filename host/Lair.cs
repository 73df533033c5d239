// The lair: the LairUI event prefab, the in-game menu (tag MenuUI) with its tabs, the stat
// distribution screen and the treasure gain effects, built as their scene and prefab files would
// hold them: only the objects, components and inspector fields that src/ reads. Art stays blank.
using TMPro;
using UnityEngine;

/// <summary>
/// Builds the lair's screens in code. Register gives EngineHost a builder for each of four prefab
/// paths. Build does three things: it fills data on components it finds on the scene's "Managers"
/// object and on the registry passed in, it adds keyboard controls, and it builds the in-game menu.
/// Each builder composes objects from the same small helpers (Panel, Label, Parsed, Clickable,
/// Scroll, Filler, List). All click and activation wiring goes through AddPersistentCall with
/// method names given as strings. Renaming a target method therefore breaks the link without a
/// compile error. The menu's holder and row prefabs are registered only while Build runs, and the
/// energy mote only while BuildStatDistribution runs.
/// </summary>
public static class LairScreens
{
    /// <summary>
    /// Each path is tied to a builder method, not to a built object. The nested prefabs
    /// ("Menu/TreasureHolder", "Menu/AbilityRow", "StatDistribution/EnergyMote") are not listed
    /// here, because the builders that use them register them.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterPrefab("LairUI", BuildLair);
        EngineHost.RegisterPrefab("StatDistribution", BuildStatDistribution);
        EngineHost.RegisterPrefab("Effects/TreasureGain", BuildTreasureGain);
        EngineHost.RegisterPrefab("Effects/ShinyGain", BuildShinyGain);
    }

    /// <summary>The scene's part of the lair: the exit's timed events, the lair messages, the tarot cards, the dial's states, the menu and the keys.</summary>
    public static void Build(EventChanger changer, HiddenObjectRegistry hidden)
    {
        // Build needs an object named "Managers" that carries TimedEventHolder, TarotManager and
        // SunDialData. If Find returns null, the GetComponent calls below throw, and nothing after
        // this line is set up.
        GameObject managers = GameObject.Find("Managers");
        // A single exit event goes to "lair_shadow" with the "fade" transition, gated by two stat
        // checks: one on TIME and one on SHADOW_SEEN.
        EventDestination shadow = new EventDestination("lair_shadow", "fade");
        shadow.stat_check = new[] { new EventOptionStatDependence("TIME", 1f), new EventOptionStatDependence("SHADOW_SEEN", 0f, 0f) };
        // Assigning a new array replaces whatever exit events the holder had, so after Build this
        // shadow event is the only one.
        managers.GetComponent<TimedEventHolder>().exitLairEvents = new[] { shadow };

        // The hunger group watches ENERGY and holds one text. Its check uses the same two-number
        // form of EventOptionStatDependence as the SHADOW_SEEN check above.
        PriorityTextManager.WatchGroup hunger = new PriorityTextManager.WatchGroup();
        hunger.groupName = "Hunger";
        hunger.statWatchName = "ENERGY";
        PriorityTextManager.PriorityText starving = new PriorityTextManager.PriorityText();
        starving.name = "Starving";
        starving.textToDisplay = "Your belly gnaws at you. You must hunt before the Sun sets.";
        starving.statCheck = new[] { new EventOptionStatDependence("ENERGY", 0f, 10f) };
        hunger.textsToDisplay = new[] { starving };
        // This replaces the lair messages' whole popup array with one group. Any groups set
        // earlier are dropped.
        hidden.LairMessages.priorityPopups = new[] { hunger };

        TarotManager tarot = managers.GetComponent<TarotManager>();
        // The card is appended to the list, so cards already in it stay. The loop below then sets
        // the sprite of every card in the list from "Tarot/" plus the lower-cased ID. For example,
        // MOON loads "Tarot/moon". Resources.Load gives null when no such sprite exists, which
        // leaves that card without art.
        tarot.cards.Add(Card("MOON", "The Moon", "The hunter that waits in the dark.", "Seen only by those who hunt at night."));
        // The cards' art, blank here.
        foreach (TarotManager.TarotCard card in tarot.cards) card.img = Resources.Load<Sprite>("Tarot/" + card.cardID.ToLower());

        // One dial state counts days through the TIME attribute up to 10. Its requirements array
        // is empty rather than null, so code that loops over it finds nothing to check.
        SunDialState day = new SunDialState();
        day.currentDayAttribute = "TIME";
        day.maxDays = 10f;
        day.requirements = new EventOptionStatDependence[0];
        managers.GetComponent<SunDialData>().states.Add(day);

        // The keyboard controls go on the event changer's own object, not on any of the objects
        // built here.
        changer.gameObject.AddComponent<KeyboardControls>();
        // The lair messages are passed down so that closing the menu can recheck their texts (see
        // BuildMenu).
        BuildMenu(hidden.LairMessages);
    }

    /// <summary>
    /// Builds a tarot card with no stat effects. statEffects is an empty array rather than null.
    /// </summary>
    static TarotManager.TarotCard Card(string id, string name, string desc, string hint)
    {
        TarotManager.TarotCard card = new TarotManager.TarotCard();
        card.cardID = id;
        card.cardName = name;
        card.desc = desc;
        card.hint = hint;
        card.statEffects = new EventOptionStatInfluence[0];
        return card;
    }

    /// <summary>LairUI: LairUIManager with the REST, TREASURE and EXIT buttons (the exit checks the timed events first), the menu's handle, the options tail and the sun dial.</summary>
    static GameObject BuildLair()
    {
        // The lair manager and all of its buttons share this root. The timed event manager and the
        // exit option are also added to it, so the Exit button's calls reach components on the
        // same object.
        GameObject root = Scene.Make("LairUI");
        LairUIManager lair = root.AddComponent<LairUIManager>();
        lair.goodMorning = "Morning light reaches into the den.";
        lair.gradeUp = "GradeUps";
        AudioEffectScreens.DenAmbience(root);
        AudioEffectScreens.Heartbeat(root);
        TimedEventManager timed = root.AddComponent<TimedEventManager>();
        EventUIOptionSelect exit = root.AddComponent<EventUIOptionSelect>();
        // The exit option is not stored in a player attribute. Its only destination is the map,
        // reached with a fade.
        exit.storeInPlayerAttribute = false;
        exit.event_option = new EventOption();
        EventDestination map = new EventDestination("Map", "fade");
        // The map destination starts from Scene.StartingStat's influence for TEMP_SAVE_LOCK, then
        // sets its amount to 0. Leaving the lair therefore applies a zero influence to that stat.
        EventOptionStatInfluence unlock = Scene.StartingStat("TEMP_SAVE_LOCK");
        unlock.stat_influence = 0f;
        map.influences = new[] { unlock };
        exit.event_option.option_destinations = new[] { map };

        // Rest and Treasure sit at x -3 and 0 on the row at y -3.5, and Exit sits at x 3. Each
        // button calls a LairUIManager method by name.
        Scene.Button("Rest", root.transform, "REST", new Vector3(-3f, -3.5f, 0f)).OnClick.AddPersistentCall(lair, "RestUIMessage");
        Scene.Button("Treasure", root.transform, "TREASURE", new Vector3(0f, -3.5f, 0f)).OnClick.AddPersistentCall(lair, "TreasureMenu");
        UI_Button leave = Scene.Button("Exit", root.transform, "EXIT", new Vector3(3f, -3.5f, 0f));
        leave.OnClick.AddPersistentCall(lair, "ExitLair");
        // One click on Exit runs both handlers. ExitLair is registered before RunTimedEventCheck.
        leave.OnClick.AddPersistentCall(timed, "RunTimedEventCheck");

        // The "Menu" handle in the top-left corner toggles the Treasure tab. It becomes the lair
        // manager's treasureButton, so the manager can reach it. It needs the BoxCollider to
        // receive clicks.
        GameObject handle = Scene.Make("Menu", root.transform);
        handle.transform.localPosition = new Vector3(-6f, 3.5f, 0f);
        handle.AddComponent<BoxCollider>();
        lair.treasureButton = handle.AddComponent<EventUIDrawerSeparator>();
        lair.treasureButton.uiSet = UI_Manager.MenuTab.Treasure;
        lair.treasureButton.isToggle = true;
        Scene.Text("Label", handle.transform, "MENU");

        // The tail in the top-right corner opens the options. Its panel sits under TailOptions, so
        // DragonTailUI holds both the outer object and the panel.
        GameObject tail = Scene.Make("Tail", root.transform);
        tail.transform.localPosition = new Vector3(6f, 3.5f, 0f);
        tail.AddComponent<BoxCollider>();
        DragonTailUI options = tail.AddComponent<DragonTailUI>();
        options.dragon_tail_ui = Scene.Make("TailOptions", tail.transform);
        options.dragon_tail_panel = Scene.Make("Panel", options.dragon_tail_ui.transform);
        options.dragon_tail_panel.AddComponent<SpriteRenderer>();
        // Every update of the panel's queue calls Animate on both the position and the size
        // animators, in that order.
        AnimationQueue panelQueue = options.dragon_tail_panel.AddComponent<AnimationQueue>();
        // The panel rises and widens out of the tail as it enters.
        AnimatePosition rise = options.dragon_tail_panel.AddComponent<AnimatePosition>();
        rise.y_original = -1f;
        panelQueue.on_update.AddPersistentCall(rise, "Animate");
        AnimateSize widen = options.dragon_tail_panel.AddComponent<AnimateSize>();
        // Only the width changes: it grows from 0.5 to 4, eight times as wide, while the height
        // stays at 4 from start to end.
        widen.width_original = 0.5f;
        widen.height_original = 4f;
        widen.width_destination = 4f;
        widen.height_destination = 4f;
        panelQueue.on_update.AddPersistentCall(widen, "Animate");

        // The dial keeps a plain plate sprite. Its shadow and background layers each come from
        // DialLayer, so each gets its own dissolve controller.
        GameObject dial = Scene.Make("SunDial", root.transform);
        SunDialBase sun = dial.AddComponent<SunDialBase>();
        sun.plateObject = Scene.Make("Plate", dial.transform);
        sun.plateObject.AddComponent<SpriteRenderer>();
        sun.shadowObject = DialLayer("Shadow", dial.transform);
        sun.backgroundObject = DialLayer("Background", dial.transform);
        return root;
    }

    /// <summary>
    /// Builds a dial layer whose dissolve is neither set every frame nor animated. Its curve is
    /// linear from (0,0) to (1,1), so the output equals the input: 0.25 in gives 0.25 out.
    /// </summary>
    static GameObject DialLayer(string name, Transform parent)
    {
        GameObject go = Scene.Make(name, parent);
        go.AddComponent<SpriteRenderer>();
        DissolveFadeController dissolve = go.AddComponent<DissolveFadeController>();
        dissolve.setEveryFrame = false;
        dissolve.animated = false;
        dissolve.valueCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        return go;
    }

    // ---- the menu ----

    /// <summary>A tab of the menu: its contents fade in and take clicks while it is open.</summary>
    static UI_Element Panel(string name, Transform parent, UI_Manager.MenuTab tab)
    {
        // The panel is tied to one tab through thisMenu. The UI_Manager uses this value to match
        // panels to tabs.
        UI_Element panel = Scene.Make(name, parent).AddComponent<UI_Element>();
        panel.thisMenu = tab;
        return panel;
    }

    /// <summary>
    /// Every label also carries a UI_Object, and it is placed by local position under its parent.
    /// </summary>
    static TextMeshPro Label(string name, Transform parent, string text, Vector3 position)
    {
        TextMeshPro label = Scene.Text(name, parent, text);
        label.transform.localPosition = position;
        label.gameObject.AddComponent<UI_Object>();
        return label;
    }

    /// <summary>A text that the code writes through TextParser.</summary>
    static TextMeshPro Parsed(string name, Transform parent, Vector3 position)
    {
        // Starts with an empty string because the visible text is written later at run time. The
        // parser and animator are added after the label so they find its TextMeshPro.
        TextMeshPro text = Label(name, parent, "", position);
        text.gameObject.AddComponent<TextParser>();
        text.gameObject.AddComponent<TextAnimator>();
        return text;
    }

    /// <summary>
    /// Every clickable gets the same 1 × 0.6 × 0.1 collider, whatever its contents, so the click
    /// area does not follow its label's size.
    /// </summary>
    static GameObject Clickable(string name, Transform parent, Vector3 position)
    {
        GameObject go = Scene.Make(name, parent);
        go.transform.localPosition = position;
        go.AddComponent<BoxCollider>().size = new Vector3(1f, 0.6f, 0.1f);
        return go;
    }

    /// <summary>The scroll bar of a list: the list, its view and the bar, as UI_MenuScroll measures them.</summary>
    static UI_MenuScroll Scroll(GameObject list, Vector3 position)
    {
        // The bar is made under the list's parent, not under the list. It therefore never counts
        // among the list's children, where MiddleManager expects only the marker and the entries.
        GameObject bar = Scene.Make("Scroll", list.transform.parent);
        bar.transform.localPosition = position;
        bar.AddComponent<SpriteRenderer>();
        UI_MenuScroll scroll = bar.AddComponent<UI_MenuScroll>();
        scroll.listContainer = list;
        scroll.scrollContainer = bar;
        // The 3 × 4 "View" collider marks the visible window and the 0.2 × 0.5 "Handle" marks the
        // thumb. The "Bar" clickable at the bar's origin is the track.
        scroll.itemBounds = Scene.Make("View", bar.transform);
        scroll.itemBounds.AddComponent<BoxCollider>().size = new Vector3(3f, 4f, 0.1f);
        scroll.scrollHandle = Scene.Make("Handle", bar.transform);
        scroll.scrollHandle.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.5f, 0.1f);
        scroll.scrollBounds = Clickable("Bar", bar.transform, Vector3.zero);
        scroll.scrollBounds.AddComponent<SpriteRenderer>();
        scroll.scrollBounds.AddComponent<UI_Object>();
        return scroll;
    }

    /// <summary>The detail pane: image, title, description and the use button.</summary>
    static FocusFiller Filler(Transform parent, Vector3 position, GameObject onObject = null)
    {
        // When onObject is given, as in the tarot pane, the filler and its children go on that
        // object, and the position is applied to it. Otherwise a new "Details" object is made.
        GameObject go = onObject ?? Scene.Make("Details", parent);
        go.transform.localPosition = position;
        FocusFiller filler = go.AddComponent<FocusFiller>();
        filler.resizeImage = false;
        filler.image = Scene.Make("Image", go.transform).AddComponent<SpriteRenderer>();
        // Title and description share the "Text" object. Its resizer wraps at width 4 and scrolls
        // with a bar 2.5 to the right, using "Text" as the list the bar measures.
        GameObject text = Scene.Make("Text", go.transform);
        text.AddComponent<BoxCollider>();
        text.AddComponent<UI_Object>();
        MessageResizer resizer = text.AddComponent<MessageResizer>();
        resizer.width = 4f;
        // The description starts 0.5 below the title.
        filler.title = Parsed("Title", text.transform, Vector3.zero);
        filler.desc = Parsed("Description", text.transform, new Vector3(0f, -0.5f, 0f));
        resizer.scroll = Scroll(text, new Vector3(2.5f, 0f, 0f));
        // The Use button sits 3 below the pane's origin and fades with the panel like the other
        // buttons.
        filler.btnScript = Scene.Button("Use", go.transform, "Use", new Vector3(0f, -3f, 0f));
        Scene.FadesWithPanel(filler.btnScript.gameObject);
        return filler;
    }

    /// <summary>A list of MiddleManager: its selection marker first, so the entries start at child 1.</summary>
    static MiddleManager List(string name, Transform parent, Vector3 position)
    {
        // The list has a collider and a UI_Object so it can take clicks as a whole.
        GameObject list = Scene.Make(name, parent);
        list.transform.localPosition = position;
        list.AddComponent<BoxCollider>();
        list.AddComponent<UI_Object>();
        MiddleManager middle = list.AddComponent<MiddleManager>();
        // The marker must be created before any entry so it takes child index 0.
        middle.selection = Scene.Make("Selection", list.transform);
        middle.selection.AddComponent<SpriteRenderer>();
        return middle;
    }

    /// <summary>The in-game menu (tag MenuUI): the tab handles on its background and a panel a tab.</summary>
    static void BuildMenu(PriorityTextManager lairMessages)
    {
        // The third argument gives the menu root the MenuUI tag. Every tab and panel below hangs
        // from this object or from its background.
        GameObject go = Scene.Make("GameMenu", null, "MenuUI");
        UI_Manager menu = go.AddComponent<UI_Manager>();
        menu.id = "MENU";
        UI_Element bg = Panel("MenuBackground", go.transform, UI_Manager.MenuTab.BG);
        menu.bg_elements = new[] { bg.gameObject };
        // When the background is deactivated, the lair messages recheck all their texts with the
        // argument "ALL". This brings the hunger warning back once the menu closes.
        bg.OnDeactivate.AddPersistentCall(lairMessages, "CheckAllTexts", "ALL");
        // Tab handles sit at x = -6 + 2.4 × index. Treasures (0) is at -6 and Tarot (4) at 3.6,
        // all on y 4.5.
        Tab("Treasures", bg.transform, 0, menu, UI_Manager.MenuTab.Treasure);
        Tab("Knowledge", bg.transform, 1, menu, UI_Manager.MenuTab.Green);
        Tab("Abilities", bg.transform, 2, menu, UI_Manager.MenuTab.Sub1);
        Tab("Status", bg.transform, 3, menu, UI_Manager.MenuTab.Status);
        Tab("Tarot", bg.transform, 4, menu, UI_Manager.MenuTab.Tarot);
        // Close sits at x 6, to the right of the last tab. It calls AnimateClose on the manager
        // rather than hiding the objects directly.
        UI_Button close = Scene.Button("CloseMenu", bg.transform, "Close", new Vector3(6f, 4.5f, 0f));
        close.OnClick.AddPersistentCall(menu, "AnimateClose");
        Scene.FadesWithPanel(close.gameObject);

        // The panel order (Treasure, Knowledge, Abilities, Status, Tarot) matches the order of the
        // tabs above.
        menu.ui_elements = new[] { TreasurePanel(go.transform), KnowledgePanel(go.transform), AbilityPanel(go.transform), StatusPanel(go.transform), TarotPanel(go.transform) };
    }

    static void Tab(string label, Transform parent, int index, UI_Manager menu, UI_Manager.MenuTab tab)
    {
        // Each handle's UI_Manager.MenuTab value is what opens its panel; ui_element points at the
        // menu root that owns the panels.
        GameObject handle = Clickable(label + "Tab", parent, new Vector3(-6f + 2.4f * index, 4.5f, 0f));
        EventUIDrawerSeparator separator = handle.AddComponent<EventUIDrawerSeparator>();
        separator.ui_element = menu.gameObject;
        separator.uiSet = tab;
        Scene.Text("Label", handle.transform, label);
        Scene.FadesWithPanel(handle);
    }

    /// <summary>Treasures: TreasureUIManager's lanes of holders, the empty texts and the detail pane.</summary>
    static GameObject TreasurePanel(Transform menu)
    {
        // The treasure manager and the MiddleManager share the list object, which also acts as the
        // holders' container.
        UI_Element panel = Panel("TreasurePanel", menu, UI_Manager.MenuTab.Treasure);
        MiddleManager middle = List("TreasureList", panel.transform, new Vector3(-4f, 2f, 0f));
        TreasureUIManager treasures = middle.gameObject.AddComponent<TreasureUIManager>();
        treasures.container = middle.gameObject;
        // Holders are placed in three lanes at x -1, 0 and 1, with rows 1 apart. Each box is 0.8
        // square, matching the holder collider in the prefab below.
        treasures.lanes = new[] { -1f, 0f, 1f };
        treasures.verticalSeparation = 1f;
        treasures.boxSize = new Vector2(0.8f, 0.8f);
        // The holder builder is registered while the panel is built, and the returned object
        // becomes the prefab. Each holder has a collider, a button, a UI_Object and an Image child
        // for its sprite.
        treasures.holderPrefab = EngineHost.RegisterPrefab("Menu/TreasureHolder", () => {
            GameObject holder = Scene.Make("TreasureHolder");
            holder.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.1f);
            holder.AddComponent<UI_Button>();
            holder.AddComponent<UI_Object>();
            Scene.Make("Image", holder.transform).AddComponent<SpriteRenderer>();
            return holder;
        });
        treasures.steve = middle;
        // The treasure list's bar is 2 to the right of the list. Both empty texts sit on y 1: one
        // under the list, one under the detail pane.
        treasures.scroll = Scroll(middle.gameObject, new Vector3(-2f, 0f, 0f));
        treasures.leftEmptyText = Label("EmptyLeft", panel.transform, "Your hoard is empty.", new Vector3(-4f, 1f, 0f));
        treasures.rightEmptyText = Label("EmptyRight", panel.transform, "Bring home what you find.", new Vector3(2f, 1f, 0f));
        Filler(panel.transform, new Vector3(2f, 2f, 0f));
        // Opening the tab calls Enable on the treasure manager, once per activation.
        panel.OnActivate.AddPersistentCall(treasures, "Enable");
        return panel.gameObject;
    }

    /// <summary>Knowledge: the bestiary of KnowledgeManager, its prey gems, the mastery button and the detail pane.</summary>
    static GameObject KnowledgePanel(Transform menu)
    {
        UI_Element panel = Panel("KnowledgePanel", menu, UI_Manager.MenuTab.Green);
        MiddleManager middle = List("Bestiary", panel.transform, new Vector3(-4f, 2f, 0f));
        // The knowledge manager and the prey pattern display share the bestiary list with its
        // MiddleManager.
        KnowledgeManager knowledge = middle.gameObject.AddComponent<KnowledgeManager>();
        middle.gameObject.AddComponent<PreyCombatPatternDisplay>();
        knowledge.defaultDescription = "You know little of this creature yet. Hunt it to learn more.";
        knowledge.animal_list = new System.Collections.Generic.List<KnowledgeManager.AnimalInformation> {
            Animal("TREETAIL", "Treetail", "treetail", 30f, 10f, 20f, 40f, "A nimble climber that flees to the branches.", "It circles the trunk before it leaps; strike as it lands."),
            Animal("REEDHOPPER", "Reedhopper", "reedhopper", 10f, 40f, 20f, 30f, "A long-legged hopper of the marsh reeds.", "It tires in deep water; drive it there."),
        };
        // The mastery button takes clicks through a 2D collider, unlike the 3D colliders used
        // elsewhere in the menu. Its "Triangle" child is assigned as its triangle.
        PreyMasteryButton mastery = Scene.Make("MasteryButton", panel.transform).AddComponent<PreyMasteryButton>();
        mastery.gameObject.AddComponent<BoxCollider2D>();
        mastery.triangle = Scene.Make("Triangle", mastery.transform);
        foreach (KnowledgeManager.AnimalInformation animal in knowledge.animal_list)
        {
            // Each entry's y comes from the list's child count at that moment, and the selection
            // marker is child 0. The first animal goes at -0.8 and the second at -1.6, so entries
            // stack 0.8 apart.
            GameObject entry = Clickable(animal.name, middle.transform, new Vector3(0f, -0.8f * middle.transform.childCount, 0f));
            // The entry's objectName is the animal's attribute ID, which ties the UI object to
            // that animal's data.
            entry.AddComponent<UI_Object>().objectName = animal.attribute_id;
            entry.AddComponent<SpriteRenderer>();
            entry.AddComponent<MasteryGoldifier>();
            UI_Button button = entry.AddComponent<UI_Button>();
            // A click first has the list display this entry, then refreshes the mastery button, so
            // the button sees the new selection.
            button.OnClick.AddPersistentCall(middle, "Display", entry);
            button.OnClick.AddPersistentCall(mastery, "OnUpdate");
        }

        // Four sigils are made in Scene.Elements order. Each one is both a sprite and a gem UI
        // object at the same index.
        PreyGemUIUpdater gems = Scene.Make("PreyGems", panel.transform).AddComponent<PreyGemUIUpdater>();
        gems.gems = new UI_Object[4];
        SpriteRenderer[] sigils = new SpriteRenderer[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject sigil = Scene.Make(Scene.Elements[i] + "Sigil", gems.transform);
            sigils[i] = sigil.AddComponent<SpriteRenderer>();
            gems.gems[i] = sigil.AddComponent<UI_Object>();
        }
        // These assignments take Scene.Elements to run fire, water, earth, air. Reordering that
        // list would put the wrong sigils on these fields.
        gems.fire_sigil = sigils[0];
        gems.water_sigil = sigils[1];
        gems.earth_sigil = sigils[2];
        gems.air_sigil = sigils[3];
        // Gems show white at base and black when blacked out.
        gems.baseColor = Color.white;
        gems.blackOut = Color.black;
        knowledge.gemUIUpdater = gems;

        // The knowledge pane adds a silhouette image, which also carries a UI_Object, and a second
        // image named SpiritLine to the shared detail pane.
        FocusFiller filler = Filler(panel.transform, new Vector3(2f, 2f, 0f));
        filler.silhouetteImage = Scene.Make("Silhouette", filler.transform).AddComponent<SpriteRenderer>();
        filler.silhouetteImage.gameObject.AddComponent<UI_Object>();
        filler.additionalImage = Scene.Make("SpiritLine", filler.transform).AddComponent<SpriteRenderer>();
        // Opening the tab refreshes the mastery button as well as clicking an entry does.
        panel.OnActivate.AddPersistentCall(mastery, "OnUpdate");
        return panel.gameObject;
    }

    static KnowledgeManager.AnimalInformation Animal(string id, string name, string image, float fire, float water, float earth, float air, string baseDescription, string description)
    {
        // The attribute and mastery IDs are both set from the one ID. The base description gets a
        // line break added at its end.
        KnowledgeManager.AnimalInformation animal = new KnowledgeManager.AnimalInformation();
        animal.attribute_id = id;
        animal.mastery_id = id;
        animal.name = name;
        animal.image = image;
        animal.baseDescription = baseDescription + "\n";
        animal.description = description;
        // Both animals' four element values add up to 100: 30+10+20+40 and 10+40+20+30.
        animal.fire = fire;
        animal.water = water;
        animal.earth = earth;
        animal.air = air;
        // Every animal gets the same three-step attack pattern: FIRE, AIR, EARTH.
        animal.attackPattern = new[] { "FIRE", "AIR", "EARTH" };
        return animal;
    }

    /// <summary>Abilities: a list of AbilityUIManager for each element, sharing one detail pane.</summary>
    static GameObject AbilityPanel(Transform menu)
    {
        UI_Element panel = Panel("AbilityPanel", menu, UI_Manager.MenuTab.Sub1);
        // One row prefab is registered and shared by all four element lists. The RectTransform is
        // added before TextMeshPro so the text has it.
        GameObject row = EngineHost.RegisterPrefab("Menu/AbilityRow", () => {
            GameObject go = Scene.Make("AbilityRow");
            go.AddComponent<BoxCollider>().size = new Vector3(2f, 0.4f, 0.1f);
            go.AddComponent<RectTransform>();
            go.AddComponent<TextMeshPro>();
            go.AddComponent<TextParser>();
            go.AddComponent<TextAnimator>();
            go.AddComponent<UI_Button>();
            go.AddComponent<UI_Object>();
            return go;
        });
        // The four text colors are listed in Scene.Elements order and picked by the same index.
        string[] colors = { "DD3333", "3377DD", "33DD33", "CCCCCC" };
        for (int i = 0; i < 4; i++)
        {
            // Lists sit at x = -6 + 2.2 × i: -6, -3.8, -1.6 and 0.6. Each bar sits 1 to the right
            // of and 2 below its list, at -5, -2.8, -0.6 and 1.6.
            MiddleManager middle = List(Scene.Elements[i] + "Abilities", panel.transform, new Vector3(-6f + 2.2f * i, 3f, 0f));
            AbilityUIManager abilities = middle.gameObject.AddComponent<AbilityUIManager>();
            abilities.stat = Scene.Elements[i];
            abilities.textColor = colors[i];
            abilities.container = middle.gameObject;
            abilities.verticalSeparation = 0.5f;
            abilities.listElement = row;
            abilities.steve = middle;
            abilities.scroll = Scroll(middle.gameObject, new Vector3(-5f + 2.2f * i, 1f, 0f));
            // Each of the four ability managers is enabled when the tab opens, so one activation
            // makes four Enable calls.
            panel.OnActivate.AddPersistentCall(abilities, "Enable");
        }
        // All four lists share this single detail pane.
        Filler(panel.transform, new Vector3(3f, -1f, 0f));
        return panel.gameObject;
    }

    /// <summary>Status: the element gems with their status texts, the prey gem holder and the reflection panel.</summary>
    static GameObject StatusPanel(Transform menu)
    {
        UI_Element panel = Panel("StatusPanel", menu, UI_Manager.MenuTab.Status);
        GameObject gems = Scene.Make("Gems", panel.transform);
        // The gem display's array has four slots, filled by the loop below.
        StatCheckGemDisplay display = gems.AddComponent<StatCheckGemDisplay>();
        display.gems = new GemUI[4];

        // The "Reflect" head opens its own panel. The status text written by UpdateStatusText
        // lives in that panel.
        GameObject head = Clickable("Reflection", panel.transform, new Vector3(0f, 3f, 0f));
        DragonHeadUI reflection = head.AddComponent<DragonHeadUI>();
        Scene.Text("Label", head.transform, "Reflect");
        Scene.FadesWithPanel(head);
        reflection.dragon_head_ui = Scene.Make("ReflectionPanel", head.transform);
        reflection.status_text = Parsed("StatusText", reflection.dragon_head_ui.transform, Vector3.zero).gameObject;

        GameObject column = Scene.Make("StatusTexts", panel.transform);
        column.transform.localPosition = new Vector3(2f, 2f, 0f);
        column.AddComponent<BoxCollider>();
        column.AddComponent<UI_Object>();
        // One scroll bar, 3 to the right of the status column, serves all four status texts.
        UI_MenuScroll scroll = Scroll(column, new Vector3(5f, 0f, 0f));
        for (int i = 0; i < 4; i++)
        {
            // Gems go down the left side at y = 2 - i, giving 2, 1, 0 and -1.
            GameObject gem = Clickable(Scene.Elements[i] + "Gem", gems.transform, new Vector3(-5f, 2f - i, 0f));
            gem.AddComponent<SpriteRenderer>();
            GemUI ui = gem.AddComponent<GemUI>();
            ui.gemAttribute = Scene.Elements[i];
            ui.successColor = Color.green;
            ui.failColor = Color.red;
            ui.requirementDisplaySigil = Scene.Make("Requirement", gem.transform);
            ui.requirementDisplaySigil.AddComponent<SpriteRenderer>();
            ui.statFillObject = Scene.Make("Fill", gem.transform);
            ui.statFillObject.AddComponent<SpriteRenderer>();
            ui.glowEffect = Scene.Make("Glow", gem.transform);
            ui.glowEffect.AddComponent<SpriteRenderer>();
            display.gems[i] = ui;
            UI_Button button = gem.AddComponent<UI_Button>();
            // Clicking a gem writes that element's text into the reflection panel.
            button.OnClick.AddPersistentCall(reflection, "UpdateStatusText", Scene.Elements[i]);
            // The label keeps the first letter and lower-cases the rest, so an element named WATER
            // shows as Water.
            Scene.Text("Label", gem.transform, Scene.Elements[i].Substring(0, 1) + Scene.Elements[i].Substring(1).ToLower());
            Scene.FadesWithPanel(gem);

            // Status texts stack one unit apart at y -i in the scrolled column.
            TextMeshPro text = Parsed(Scene.Elements[i] + "Status", column.transform, new Vector3(0f, -i, 0f));
            // The collider is added but switched off. With moveBoxCollider false, the resizer
            // leaves it where it is.
            text.gameObject.AddComponent<BoxCollider>().enabled = false;
            MessageResizer resizer = text.gameObject.AddComponent<MessageResizer>();
            resizer.width = 4f;
            resizer.moveBoxCollider = false;
            resizer.scroll = scroll;
            GemMenuUpdater updater = text.gameObject.AddComponent<GemMenuUpdater>();
            updater.stat = Scene.Elements[i];
            // Every status text refreshes its own element each time the tab opens.
            panel.OnActivate.AddPersistentCall(updater, "UpdateStatusText");
        }

        // The prey gem holder sits low on the panel, at (-2, -3), and fades with it.
        GameObject holder = Clickable("PreyGem", panel.transform, new Vector3(-2f, -3f, 0f));
        holder.AddComponent<GemHolderClick>();
        holder.AddComponent<SpriteRenderer>();
        Scene.FadesWithPanel(holder);
        return panel.gameObject;
    }

    /// <summary>Tarot: TarotMenuDisplay with its card pane and the two arrows.</summary>
    static GameObject TarotPanel(Transform menu)
    {
        UI_Element panel = Panel("TarotPanel", menu, UI_Manager.MenuTab.Tarot);
        GameObject cards = Scene.Make("Cards", panel.transform);
        // The detail pane is built onto "Cards" itself, so the filler and TarotMenuDisplay are on
        // the same object.
        Filler(panel.transform, new Vector3(0f, 2f, 0f), cards);
        TarotMenuDisplay display = cards.AddComponent<TarotMenuDisplay>();
        // Locked cards show the "Tarot/locked" sprite.
        display.lockedImage = Resources.Load<Sprite>("Tarot/locked");
        // The arrows sit at x -3 and 3, at the pane's y -3. Each one cycles the display one card
        // back or forward.
        display.leftSquareArrow = Arrow("Previous", cards.transform, -3f, display, "CycleBackward");
        display.rightSquareArrow = Arrow("Next", cards.transform, 3f, display, "CycleForward");
        panel.OnActivate.AddPersistentCall(display, "Enable");
        return panel.gameObject;
    }

    /// <summary>An arrow of the tarot pane: its sprite sits two levels below the button, as UpdateButtons reads it.</summary>
    static GameObject Arrow(string name, Transform parent, float x, TarotMenuDisplay display, string method)
    {
        // The sprite's parent is found by the name "Visual" under the button. This relies on
        // Scene.Button making a child with that name.
        UI_Button button = Scene.Button(name, parent, name, new Vector3(x, -3f, 0f));
        button.OnClick.AddPersistentCall(display, method);
        Scene.FadesWithPanel(button.gameObject);
        GameObject arrow = Scene.Make("Arrow", button.transform.Find("Visual"));
        arrow.AddComponent<SpriteRenderer>();
        // The returned object is the sprite holder, not the button, and that is what the display
        // stores as its arrow.
        return arrow;
    }

    // ---- the stat distribution ----

    /// <summary>StatDistribution: the handler, its four gems, an arrow up and down for each, the diamond and the finish button.</summary>
    static GameObject BuildStatDistribution()
    {
        GameObject root = Scene.Make("StatDistribution");
        StatDistributionHandler handler = root.AddComponent<StatDistributionHandler>();
        // The transfer wait, removal wait and gem animation all take 0.3 s, and the fill changes
        // by 1 per unit of time.
        handler.pointTransferToWaitTime = 0.3f;
        handler.pointRemoveWaitTime = 0.3f;
        handler.gemAnimationTime = 0.3f;
        handler.fillDeltaOverTime = 1f;
        // changeRate is flat at 1 over 0 to 1. emissionPercent maps 0 to 1 onto itself, so 0.5
        // gives 0.5.
        handler.changeRate = AnimationCurve.Linear(0f, 1f, 1f, 1f);
        handler.emissionPercent = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        // The warning text keeps its [number] and [s] tokens exactly as written.
        handler.warning_message = "You still have [number] point[s] to give. Go on anyway?";
        handler.godRays = Scene.Make("GodRays", root.transform).AddComponent<ParticleSystem>();
        // The energy text has no starting string and carries SelfInformation.
        Scene.Text("Energy", root.transform).gameObject.AddComponent<SelfInformation>();
        Scene.Text("Title", root.transform, "Give your strength to the Four Elements.");

        handler.diamondObject = Scene.Make("Diamond", root.transform);
        // Two identical glows sit on the diamond. Each pulses from transparent white to white once
        // per second.
        for (int i = 0; i < 2; i++)
        {
            GameObject glow = Scene.Make("Glow", handler.diamondObject.transform);
            glow.AddComponent<SpriteRenderer>();
            AlphaPulse pulse = glow.AddComponent<AlphaPulse>();
            pulse.fromColor = new Color(1f, 1f, 1f, 0f);
            pulse.toColor = Color.white;
            pulse.period = 1f;
            // Its shine flickers; the handler lowers its brightest as the points are given.
            glow.AddComponent<ShinePulse>().rate = 1f;
        }
        handler.diamondFill = Scene.Make("Fill", handler.diamondObject.transform);
        handler.diamondFill.AddComponent<SpriteRenderer>();

        // The energy mote prefab is registered only when this builder runs.
        handler.energyMote = EngineHost.RegisterPrefab("StatDistribution/EnergyMote", () => {
            GameObject mote = Scene.Make("EnergyMote");
            mote.AddComponent<SpriteRenderer>();
            EffectToTarget effect = mote.AddComponent<EffectToTarget>();
            // The scale and movement curves are linear from 0 to 1. Scale grows from 0.2 to 1 over
            // 0.5 s, with two points of randomization and a threshold of 0.2.
            effect.scale = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            effect.movementX = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            effect.movementY = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            effect.color = new Gradient();
            effect.minScale = Vector3.one * 0.2f;
            effect.maxScale = Vector3.one;
            effect.animationTime = 0.5f;
            effect.pointsOfRandomization = 2;
            effect.randomizationThreshold = 0.2f;
            return mote;
        });

        for (int i = 0; i < 4; i++)
        {
            GameObject gem = Scene.Make(Scene.Elements[i], root.transform);
            // Gems are spaced 3 apart at x = -4.5 + 3i: -4.5, -1.5, 1.5 and 4.5, centered on 0.
            gem.transform.localPosition = new Vector3(-4.5f + 3f * i, 0f, 0f);
            gem.AddComponent<SpriteRenderer>();
            // Each gem's name and element both come from Scene.Elements[i]. StatArrow relies on
            // this when it builds labels from the gem's name.
            gem.AddComponent<StatDistributionGem>().element = Scene.Elements[i];
            // Trails and motes stream from the gem as its element grows.
            ApplyAttributeToParticleMoteHatch motes = gem.AddComponent<ApplyAttributeToParticleMoteHatch>();
            motes.statToInfluence = Scene.Elements[i];
            motes.trails = Scene.Make("Trails", gem.transform).AddComponent<ParticleSystem>();
            motes.motes = Scene.Make("Motes", gem.transform).AddComponent<ParticleSystem>();
            // The mote hatch scales the element by 3, and its motes at half that factor.
            motes.mul = 3f;
            motes.moteMult = 0.5f;
            // The up arrow sits 1 above its gem and the down arrow 1 below.
            StatArrow(handler, gem.transform, Scene.Elements[i], StatDistributionArrow.ArrowDirection.UP, 1f);
            StatArrow(handler, gem.transform, Scene.Elements[i], StatDistributionArrow.ArrowDirection.DOWN, -1f);
        }

        UI_Button finish = Scene.Button("Finish", root.transform, "Finish", new Vector3(0f, -3.5f, 0f));
        // The Finish button calls CheckFinished. Its FinishGlow child becomes the handler's
        // end_button UI element.
        finish.OnClick.AddPersistentCall(handler, "CheckFinished");
        handler.end_button = Scene.Make("FinishGlow", finish.transform).AddComponent<UI_Element>();
        return root;
    }

    /// <summary>An arrow that raises or lowers its element; it takes clicks only while it can.</summary>
    static void StatArrow(StatDistributionHandler handler, Transform gem, string stat, StatDistributionArrow.ArrowDirection direction, float y)
    {
        // The sign of y chooses both the label suffix and the object name. For a gem named EARTH,
        // y 1 gives "Earth +" and the object "EARTHUp".
        string label = gem.name.Substring(0, 1) + gem.name.Substring(1).ToLower() + (y > 0 ? " +" : " -");
        GameObject go = Clickable(gem.name + (y > 0 ? "Up" : "Down"), gem, new Vector3(0f, y, 0f));
        // The UI_Element is added before the arrow script, so it is already on the object when the
        // arrow component is attached.
        go.AddComponent<UI_Element>();
        StatDistributionArrow arrow = go.AddComponent<StatDistributionArrow>();
        arrow.arrowDirection = direction;
        arrow.handler = handler;
        arrow.statName = stat;
        Scene.Text("Label", go.transform, label);
        Scene.FadesWithPanel(go);
    }

    // ---- the treasure gain effects ----

    /// <summary>Effects/TreasureGain: the pop-up of a treasure earned; its clips show the treasure, then collect it on a click.</summary>
    static GameObject BuildTreasureGain()
    {
        GameObject root = Scene.Make("TreasureGain");
        // The 20 × 12 collider covers the view so a click anywhere can collect the treasure.
        root.AddComponent<BoxCollider>().size = new Vector3(20f, 12f, 0.1f);
        TreasureGainManager gain = root.AddComponent<TreasureGainManager>();
        Animator animator = root.AddComponent<Animator>();
        // The SpawnSprite event is tied to the TreasureEnter clip and End to the TreasureCollect
        // clip, each at 0.5.
        EngineHost.AddAnimationEvent(animator, "SpawnSprite", 0.5f, "TreasureEnter");
        EngineHost.AddAnimationEvent(animator, "End", 0.5f, "TreasureCollect");
        gain.imageObject = Scene.Make("Image", root.transform);
        gain.imageObject.AddComponent<SpriteRenderer>();
        // Title and description are plain texts with a TextParser and no starting string.
        gain.Title = Scene.Text("Title", root.transform);
        gain.Title.gameObject.AddComponent<TextParser>();
        gain.Description = Scene.Text("Description", root.transform);
        gain.Description.gameObject.AddComponent<TextParser>();
        // The FMOD emitter sits on the root, and the manager holds it as em.
        gain.em = root.AddComponent<FMODUnity.StudioEventEmitter>();
        gain.Tint = Color.white;
        // The treasure is drawn with a white tint at a target side length of 2.
        gain.targetSquareLength = 2f;
        return root;
    }

    /// <summary>Effects/ShinyGain: the sparkles of bright things earned, cloned from a hidden template.</summary>
    static GameObject BuildShinyGain()
    {
        GameObject root = Scene.Make("ShinyGain");
        ShinyGainManager shiny = root.AddComponent<ShinyGainManager>();
        // The "Shin" child is the template the manager clones. It carries its own UI_Element.
        shiny.shinyPrefab = Scene.Make("Shin", root.transform);
        shiny.shinyPrefab.AddComponent<SpriteRenderer>();
        shiny.shinyPrefab.AddComponent<UI_Element>();
        shiny.sprites = new[] { Resources.Load<Sprite>("Treasures/shin") };
        shiny.scale = Vector3.one;
        // The manager makes at most 10 sparkles. Each stagger falls between 0.05 and 0.2.
        shiny.maxShins = 10f;
        shiny.minShinWait = 2f;
        shiny.shinWaitRatio = 0.5f;
        shiny.openTime = 0.5f;
        shiny.maxStagger = 0.2f;
        shiny.minStagger = 0.05f;
        // The stagger curve runs over 0 to 10, not 0 to 1. An input of 5 gives 0.5.
        shiny.staggerTween = AnimationCurve.Linear(0f, 0f, 10f, 1f);
        shiny.squareOffset = new Vector2(1f, 1f);
        shiny.clumpMod = 2f;
        shiny.spawnStagger = 0.1f;
        shiny.sparkleLifetime = 0.5f;
        shiny.groupNumber = 1;
        return root;
    }
}
