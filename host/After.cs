// After the hunt and after death, as their prefab files would hold them: the results with the
// grade-ups, the mastery gain and the mastery poem, the merit screen, the awakening, the new life
// select with its treasure pick, and a tarot card found. Art stays blank.
using TMPro;
using UnityEngine;

/// <summary>
/// Registers each prefab of the after-hunt and after-death screens with EngineHost, and builds the
/// scene-side parts those screens read. Each builder makes a fresh object tree with Scene.Make,
/// Scene.Text and Scene.Button. Buttons and UI elements reach component methods through persistent
/// calls that name the method as a string, so renaming such a method breaks the wiring without any
/// compile error.
/// </summary>
public static class AfterScreens
{
    /// <summary>
    /// Two builders reuse objects that other registrations return: the mastery poem and the tarot
    /// card animation. Both are stored in locals before the lambdas that capture them are written.
    /// </summary>
    public static void Register()
    {
        // Results uses its own builder. That builder nests a grade-up check that waits for a
        // trigger, unlike the standalone check registered next, which is built with no parent and
        // no trigger wait.
        EngineHost.RegisterPrefab("Results", BuildResults);
        // The grade-ups gained away from the hunt, which the lair checks for when it opens.
        EngineHost.RegisterPrefab("Effects/GradeUps", () => BuildGradeUps(null, false));
        // Closes the menus before a grade-up panel, as HideMenus does between events.
        EngineHost.RegisterPrefab("Effects/FunctionCalls/MainMenuCloser", () => Scene.WithScript("MainMenuCloser", typeof(HideMenu)));
        // The two waiters differ only in how long they last: 1 second and 0.5 seconds.
        EngineHost.RegisterPrefab("Effects/GainStat_Waiter", () => Waiter("GainStat_Waiter", 1f));
        EngineHost.RegisterPrefab("Effects/ShortStatGainWaiter", () => Waiter("ShortStatGainWaiter", 0.5f));
        EngineHost.RegisterPrefab("Effects/PreyMasteryGain", BuildMasteryGain);
        // The returned poem object is captured by the MasteryDisplay builder below, so every
        // display it builds points its masteryDisplayEffect at this registered poem.
        GameObject poem = EngineHost.RegisterPrefab("Effects/MasteryPoem", BuildMasteryPoem);
        EngineHost.RegisterPrefab("MasteryDisplay", () => {
            GameObject go = Scene.Make("MasteryDisplay");
            go.AddComponent<GenerateMasteryDisplay>().masteryDisplayEffect = poem;
            return go;
        });
        EngineHost.RegisterPrefab("MeritScreen", BuildMeritScreen);
        EngineHost.RegisterPrefab("Effects/Awakening", BuildAwakening);
        EngineHost.RegisterPrefab("NewLife", BuildNewLife);
        EngineHost.RegisterPrefab("NewLifeTreasures", BuildNewLifeTreasures);
        // The card animation returned here becomes the Sun getter's cardGetAnimationPrefab, in the
        // same way as the poem above.
        GameObject card = EngineHost.RegisterPrefab("UI/TarotCardGet", BuildTarotCardGet);
        EngineHost.RegisterPrefab("Effects/TarotGet/Sun", () => {
            GameObject go = Scene.Make("TarotGet_Sun");
            TarotGetManager get = go.AddComponent<TarotGetManager>();
            get.cardGetAnimationPrefab = card;
            // This is the same text as the cardName given to the "SUN" card in BuildSceneParts.
            get.cardName = "The Sun";
            return go;
        });
    }

    /// <summary>The scene's parts for these screens: the stat gains that the story reports, the mastery message, the tarot cards, the stat sigils.</summary>
    internal static void BuildSceneParts(StatGainTextManager gains, PreyMasteryManager mastery, TarotManager tarot, Transform eventUI)
    {
        // Adds one stat watch per element. For an element written "FIRE", the watched stat is
        // "RAW_FIRE". The message takes the element in lower case, passed through
        // Helpers.Capitalize, and keeps the [DESCRIPTOR] token as written.
        foreach (string element in Scene.Elements)
        {
            StatGainTextManager.WatchStat watch = new StatGainTextManager.WatchStat("RAW_" + element, "Your " + Helpers.Capitalize(element.ToLower()) + " grows [DESCRIPTOR].");
            // Both arrays hold two entries in matching order: level 1 goes with "a little" and
            // level 15 with "a great deal".
            watch.levels = new[] { 1, 15 };
            watch.descriptors = new[] { "a little", "a great deal" };
            gains.statsToWatch.Add(watch);
        }
        // [PREY_NAME] stays in the message as a token.
        mastery.base_message = "You understand the ways of the [PREY_NAME] a little better.";
        tarot.betweenDescAndBonus = "\n";
        // Only one card is defined here, "SUN". Its single stat effect gives FIRE an influence of
        // 1, the same amount its bonus text states.
        TarotManager.TarotCard sun = new TarotManager.TarotCard();
        sun.cardID = "SUN";
        sun.cardName = "The Sun";
        sun.desc = "A painted card, warm to the touch. A sun rises over a sleeping forest.";
        sun.bonus = "Your Core burns brighter: +1 Fire in every life.";
        EventOptionStatInfluence fire = new EventOptionStatInfluence();
        fire.stat = "FIRE";
        fire.stat_influence = 1f;
        sun.statEffects = new[] { fire };
        tarot.cards.Add(sun);

        // The sigil tray hangs under the event UI. For each element, the holder gets the animated
        // object as the return value and the inner sigil sprite through the out parameter. It also
        // keeps the tray itself.
        GameObject tray = Scene.Make("StatSigils", eventUI);
        tray.AddComponent<UI_Element>();
        PlayerGainStat_Holder holder = tray.AddComponent<PlayerGainStat_Holder>();
        holder.fire = Sigil("Fire", tray.transform, out holder.fire_sigil);
        holder.water = Sigil("Water", tray.transform, out holder.water_sigil);
        holder.earth = Sigil("Earth", tray.transform, out holder.earth_sigil);
        holder.air = Sigil("Air", tray.transform, out holder.air_sigil);
        holder.tray = tray;
    }

    /// <summary>One element's sigil on the tray: it slides up as it plays.</summary>
    static GameObject Sigil(string name, Transform tray, out GameObject sigil)
    {
        // Builds three levels: slot, then animated object, then sigil sprite. The slot's
        // MoveOnActivate has a forward Y offset of 1. The method returns the middle object and
        // hands the innermost one out.
        GameObject slot = Scene.Make(name + "Slot", tray);
        slot.AddComponent<MoveOnActivate>().offsetForwardY = 1f;
        GameObject go = Scene.Make(name, slot.transform);
        go.AddComponent<Animator>();
        sigil = Scene.Make(name + "Sigil", go.transform);
        sigil.AddComponent<SpriteRenderer>();
        return go;
    }

    /// <summary>An effect that only holds the drawer back while it lasts.</summary>
    static GameObject Waiter(string name, float seconds)
    {
        // The object carries only a DestroyAfterSeconds component, switched on and set to the
        // given seconds.
        GameObject go = Scene.Make(name);
        DestroyAfterSeconds destroy = go.AddComponent<DestroyAfterSeconds>();
        destroy.destroy_after_seconds = true;
        destroy.seconds = seconds;
        return go;
    }

    /// <summary>A text that fades with its UI_Element.</summary>
    static TextMeshPro Fading(string name, Transform parent, string text = "")
    {
        TextMeshPro tmp = Scene.Text(name, parent, text);
        tmp.gameObject.AddComponent<UI_Object>();
        return tmp;
    }

    /// <summary>A button that takes an option of an XML event, as the prefab's option select holds it.</summary>
    static void OptionButton(string name, Transform parent, string label, string xmlEvent, Vector3 position)
    {
        // getFromXml is on and storeInPlayerAttribute is off, so the select reads its option from
        // xmlEvent and does not store it in a player attribute. The click reaches the select
        // through a persistent call to "OnInvoke".
        UI_Button button = Scene.Button(name, parent, label, position);
        EventUIOptionSelect select = button.gameObject.AddComponent<EventUIOptionSelect>();
        select.getFromXml = true;
        select.xmlEvent = xmlEvent;
        select.storeInPlayerAttribute = false;
        button.OnClick.AddPersistentCall(select, "OnInvoke");
    }

    /// <summary>Results: what the hunt gave, the kill counted, then the grade-ups it earned.</summary>
    static GameObject BuildResults()
    {
        GameObject root = Scene.Make("Results");
        root.AddComponent<ResultsInformation>();
        root.AddComponent<AddPreyKills>();
        Scene.Text("Title", root.transform, "The hunt is over.");
        // The results text carries the tag "Results Text". Unity throws a UnityException when a
        // tag is assigned that the project's tag list lacks.
        Scene.Text("ResultsText", root.transform).gameObject.tag = "Results Text";
        // The continue button takes its option from the "hunt_results" event and sits 3 units
        // below the centre.
        OptionButton("ResultsContinue", root.transform, "Continue", "hunt_results", new Vector3(0f, -3f, 0f));

        // Unlike the standalone prefab, this check is parented to the results and set to wait for
        // a trigger. The animation event, 1.5 seconds into the clip, supplies that trigger.
        GameObject gradeUps = BuildGradeUps(root.transform, true);
        // The results' opening animation asks for the grade-up check once the screen is in.
        EngineHost.AddAnimationEvent(gradeUps.AddComponent<Animator>(), "TriggerCheckStats", 1.5f);
        return root;
    }

    /// <summary>The grade-up check: a panel for each grade gained since the last, over a darkening, skipped with a click.</summary>
    static GameObject BuildGradeUps(Transform parent, bool waitForTrigger)
    {
        GameObject gradeUps = Scene.Make("GradeUps", parent);
        GradeUpController controller = gradeUps.AddComponent<GradeUpController>();
        controller.waitForTrigger = waitForTrigger;
        controller.elements = Scene.Elements;
        // elementprefabs is filled index by index from Scene.Elements, so elements[i] and
        // elementprefabs[i] always refer to the same element. A fresh gem sigil is built for each
        // element every time a check is built.
        controller.elementprefabs = new GameObject[Scene.Elements.Length];
        for (int i = 0; i < Scene.Elements.Length; i++) controller.elementprefabs[i] = BuildGemSigil(Scene.Elements[i]);
        controller.gradeupprefab = BuildGradeUpPanel();
        controller.darken = Scene.Make("Darken", gradeUps.transform).AddComponent<SpriteRenderer>();
        // The darkening runs from fully clear black to black at alpha 0.8. The fade, sit, between
        // and skip values are 0.5, 1.5, 0.3 and 0.5, and endFadeSpeed is 2.
        controller.fromColor = new Color(0f, 0f, 0f, 0f);
        controller.toColor = new Color(0f, 0f, 0f, 0.8f);
        controller.fadeTime = 0.5f;
        controller.sitTime = 1.5f;
        controller.endFadeSpeed = 2f;
        controller.betweenDelay = 0.3f;
        controller.skipCooldown = 0.5f;
        // A 20 × 12 collider over the whole check takes any click and calls the controller's Skip.
        // The same object is handed to the controller as its clickBlocker.
        GameObject blocker = Scene.Make("GradeUpSkip", gradeUps.transform);
        blocker.AddComponent<BoxCollider2D>().size = new Vector2(20f, 12f);
        blocker.AddComponent<UI_Button>().OnClick.AddPersistentCall(controller, "Skip");
        controller.clickBlocker = blocker;
        return gradeUps;
    }

    /// <summary>The grade-up panel: its title, the ability it opens and the ability's text appear one by one.</summary>
    static GameObject BuildGradeUpPanel()
    {
        GameObject panel = Scene.Make("GradeUp");
        GradeUp gradeUp = panel.AddComponent<GradeUp>();
        // Each activation of the panel's UI_Element calls UpdateStatusText on the GradeUp, so the
        // text is refreshed whenever the panel is shown.
        panel.AddComponent<UI_Element>().OnActivate.AddPersistentCall(gradeUp, "UpdateStatusText");
        gradeUp.titleBox = PanelText("Title", panel.transform, 1.5f);
        gradeUp.abilityBox = PanelText("Ability", panel.transform, 0.5f);
        gradeUp.bodyBox = PanelText("Body", panel.transform, -0.5f);
        // The text array holds the three boxes in display order: title, then ability, then body.
        // initialOffset is 0.2 and textFadeOffset is 0.4.
        gradeUp.text = new[] { gradeUp.titleBox.gameObject, gradeUp.abilityBox.gameObject, gradeUp.bodyBox.gameObject };
        gradeUp.initialOffset = 0.2f;
        gradeUp.textFadeOffset = 0.4f;
        return panel;
    }

    /// <summary>
    /// Places each panel box at the given height. Title 1.5, ability 0.5 and body −0.5 leave one
    /// unit between them. Each box gets a TextParser and its own UI_Element and UI_Object.
    /// </summary>
    static TextMeshPro PanelText(string name, Transform parent, float y)
    {
        TextMeshPro text = Scene.Text(name, parent);
        text.transform.localPosition = new Vector3(0f, y, 0f);
        text.gameObject.AddComponent<TextParser>();
        text.gameObject.AddComponent<UI_Element>();
        text.gameObject.AddComponent<UI_Object>();
        return text;
    }

    /// <summary>An element's gem sigil: it fades in, plays the sigil of the grade reached, and fades out.</summary>
    static GameObject BuildGemSigil(string element)
    {
        GameObject go = Scene.Make(element + "GemSigil");
        PlayerGainStat_GemSigil sigil = go.AddComponent<PlayerGainStat_GemSigil>();
        UI_Element ui = go.AddComponent<UI_Element>();
        // The sigil's BeginAnimation and EndAnimation follow its UI_Element's activation and
        // deactivation, both wired by method name.
        ui.OnActivate.AddPersistentCall(sigil, "BeginAnimation");
        ui.OnDeactivate.AddPersistentCall(sigil, "EndAnimation");
        sigil.statToInfluence = element;
        sigil.fullSigil = Scene.Make("FullSigil", go.transform);
        sigil.fullSigil.AddComponent<SpriteRenderer>();
        sigil.sigilGem = Scene.Make("Gem", go.transform);
        sigil.sigilGem.AddComponent<SpriteRenderer>();
        sigil.sparkles = Scene.Make("Sparkles", go.transform);
        sigil.sparkles.AddComponent<ParticleSystem>();
        // Makes ten grade parts, named Grade1 to Grade10. Index i holds grade i + 1, so grade 3 is
        // sigil_parts[2]. Each part has its own glow particles and starts inactive.
        sigil.sigil_parts = new GameObject[10];
        for (int i = 0; i < sigil.sigil_parts.Length; i++)
        {
            GameObject part = Scene.Make("Grade" + (i + 1), go.transform);
            part.AddComponent<SpriteRenderer>();
            part.AddComponent<Animator>();
            Scene.Make("Glow", part.transform).AddComponent<ParticleSystem>();
            part.SetActive(false);
            sigil.sigil_parts[i] = part;
        }
        return go;
    }

    /// <summary>The prey's mastery sprite flying up from the prey when its mastery rises.</summary>
    static GameObject BuildMasteryGain()
    {
        GameObject root = Scene.Make("PreyMasteryGain");
        MasteryGainAnimator animator = root.AddComponent<MasteryGainAnimator>();
        // The target sits 3 units above the root. The scale curve and both movement curves are
        // straight lines from 0 to 1. animationTime is 1.5 and maxSideSize is 2.
        animator.target = Scene.Make("Target", root.transform);
        animator.target.transform.localPosition = new Vector3(0f, 3f, 0f);
        animator.sprite = Scene.Make("Sprite", root.transform).AddComponent<SpriteRenderer>();
        animator.particles = Scene.Make("Particles", root.transform);
        animator.particles.AddComponent<ParticleSystem>();
        animator.scale = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        animator.movementX = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        animator.movementY = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        animator.color = new Gradient();
        animator.animationTime = 1.5f;
        animator.maxSideSize = 2f;
        return root;
    }

    /// <summary>The mastery poem: the darkness and the prey's spirit lines, then the poem's lines one by one.</summary>
    static GameObject BuildMasteryPoem()
    {
        GameObject root = Scene.Make("MasteryPoem");
        // A 16 × 10 collider covers the poem.
        root.AddComponent<BoxCollider2D>().size = new Vector2(16f, 10f);
        DisplayMasteryText display = root.AddComponent<DisplayMasteryText>();
        display.sequence = root.AddComponent<SequenceController>();
        display.sequence.onLoad = false;
        display.rectSize = new Vector2(10f, 1f);
        display.textPadding = 0.2f;
        display.textDuration = 2;
        GameObject darkness = Scene.Make("Darkness", root.transform);
        display.darkness = darkness.AddComponent<UI_Element>();
        darkness.AddComponent<SpriteRenderer>();
        darkness.AddComponent<UI_Object>();
        GameObject lines = Scene.Make("SpiritLines", root.transform);
        display.spiritLines = lines.AddComponent<SpriteRenderer>();
        lines.AddComponent<UI_Element>();
        lines.AddComponent<UI_Object>();
        // A single "Line" holder with a fading text under "Texts" becomes the display's
        // textHolder. rectSize is 10 × 1, padding is 0.2 and textDuration is 2.
        GameObject texts = Scene.Make("Texts", root.transform);
        GameObject holder = Scene.Make("Line", texts.transform);
        holder.AddComponent<UI_Element>();
        Fading("Text", holder.transform);
        display.textHolder = holder;
        return root;
    }

    /// <summary>The merit screen: the life's title, its merits and its element grades.</summary>
    static GameObject BuildMeritScreen()
    {
        GameObject root = Scene.Make("MeritScreen");
        MeritScreenManager merits = root.AddComponent<MeritScreenManager>();
        // The title, details and elements texts fill the manager's three slots. The continue
        // button takes its option from "merit_screen" and sits 4 units down.
        merits.title = Scene.Text("Title", root.transform);
        merits.details = Scene.Text("Details", root.transform);
        merits.elements = Scene.Text("Elements", root.transform);
        OptionButton("MeritContinue", root.transform, "Continue", "merit_screen", new Vector3(0f, -4f, 0f));
        return root;
    }

    /// <summary>The awakening: a life icon for each life, the death title, the last icon burning away.</summary>
    static GameObject BuildAwakening()
    {
        GameObject root = Scene.Make("Awakening");
        AwakeningEffect awakening = root.AddComponent<AwakeningEffect>();
        awakening.awakeningSFX = "Awakening";
        TextMeshPro title = Scene.Text("DeathTitle", root.transform);
        title.gameObject.AddComponent<UI_Element>();
        title.gameObject.AddComponent<UI_Object>();
        awakening.deathText = title;

        // The life icon is made with no parent and is set inactive before it becomes healthIcon,
        // so it stays hidden in the built prefab.
        GameObject icon = Scene.Make("LifeIcon");
        icon.AddComponent<UI_Element>();
        icon.AddComponent<MeshRenderer>();
        SmearMaskController smear = icon.AddComponent<SmearMaskController>();
        // Resources.Load returns null when nothing matching is at the path. The smear then gets no
        // texture or mask, and nothing fails at this point.
        smear.smearTexture = Resources.Load<Sprite>("Effects/Awakening/Smear");
        smear.effectMask = Resources.Load<Sprite>("Effects/Awakening/Mask");
        smear.on = true;
        Fading("Life", icon.transform, "(life)");
        GameObject burst = Scene.Make("Burst", icon.transform);
        burst.AddComponent<UI_Element>();
        Scene.Make("Particles", burst.transform).AddComponent<ParticleSystem>();
        icon.SetActive(false);
        awakening.healthIcon = icon;
        return root;
    }

    /// <summary>The new life select: the choices of the event `new_life`, each asking for confirmation.</summary>
    static GameObject BuildNewLife()
    {
        GameObject root = Scene.Make("NewLife");
        NewLifeSelectScreen select = root.AddComponent<NewLifeSelectScreen>();
        // The choices come from the "new_life" event. Each choice is laid out 8 wide and 1 high
        // with 0.2 padding.
        select.eventNameToPullFrom = "new_life";
        select.isEnabled = true;
        select.padding = 0.2f;
        select.elementWidth = 8f;
        select.elementHeight = 1f;
        GameObject panel = Scene.Make("Panel", root.transform);
        // The panel's UI_Element is the only entry in ui_elements.
        select.ui_elements = new[] { panel.AddComponent<UI_Element>() };
        select.prompt = Fading("Prompt", panel.transform).gameObject;
        select.prompt.transform.localPosition = new Vector3(0f, 3f, 0f);

        GameObject view = Scene.Make("View", panel.transform);
        // The view's collider spans −4.5 to 4.5 across and −2.5 to 2.5 up. The choices holder at
        // (−4, 2) therefore sits 0.5 inside its left and top edges.
        view.AddComponent<BoxCollider>().size = new Vector3(9f, 5f, 1f);
        select.elementHolder = Scene.Make("Choices", view.transform);
        select.elementHolder.transform.localPosition = new Vector3(-4f, 2f, 0f);
        select.elementHolder.AddComponent<BoxCollider>();
        GameObject bar = Scene.Make("ScrollBar", panel.transform);
        bar.AddComponent<SpriteRenderer>();
        // The scroll bar moves the same holder inside the view. Its bounds are a 0.3 × 5 strip,
        // the same height as the view.
        UI_MenuScroll scroll = bar.AddComponent<UI_MenuScroll>();
        scroll.listContainer = select.elementHolder;
        scroll.itemBounds = view;
        scroll.scrollContainer = bar;
        scroll.scrollBounds = Scene.Make("Bounds", bar.transform);
        scroll.scrollBounds.AddComponent<BoxCollider>().size = new Vector3(0.3f, 5f, 1f);
        scroll.scrollBounds.AddComponent<SpriteRenderer>();
        scroll.scrollHandle = Scene.Make("Handle", bar.transform);
        scroll.scrollHandle.AddComponent<SpriteRenderer>();
        select.scrollBar = scroll;

        // The choice template has no parent. It is a clickable with a confirmation barrier and a
        // parsed text, and it becomes the select's elementPrefab.
        GameObject element = Scene.Make("NewLifeChoice");
        element.AddComponent<BoxCollider2D>();
        element.AddComponent<UI_Button>();
        element.AddComponent<RequiresConfirmation>().barrierText = "This life will begin here. Are you sure?";
        Scene.Text("Text", element.transform).gameObject.AddComponent<TextParser>();
        select.elementPrefab = element;
        return root;
    }

    /// <summary>The treasure pick of a new life: the carried-over influences, then the treasures to keep.</summary>
    static GameObject BuildNewLifeTreasures()
    {
        GameObject root = Scene.Make("NewLifeTreasures");
        root.AddComponent<NewLifeInfluences>();
        NewLifeTreasureSelector selector = root.AddComponent<NewLifeTreasureSelector>();
        // The pool is 3 points. The two treasure texts state costs of 2 and 1, which together
        // spend it exactly. weight_by_treasure_value is on.
        selector.spending_pool = 3;
        selector.weight_by_treasure_value = true;
        selector.next_location = "intro";
        selector.base_message = "Choose what to carry into your new life. You have [number] points to spend.";
        // [number] and [s] stay in both messages as tokens.
        selector.warning_message = "You still have [number] point[s] to spend. Leave the rest behind?";
        selector.textbox = Scene.Text("Message", root.transform);
        selector.textbox.transform.localPosition = new Vector3(0f, 3f, 0f);
        // The treasures sit among the controls, which go away while the gains play.
        GameObject controls = Scene.Make("Controls", root.transform);
        // The two treasures sit 4 units apart, at x −2 and 2.
        TreasureElement(selector, controls.transform, "BEZOAR", "Bezoar", new Vector3(-2f, 0f, 0f), "A stone from the gut of a beast. Costs 2.", "Taken from the gut of a large beast.");
        TreasureElement(selector, controls.transform, "WARM_STONE", "Warm Stone", new Vector3(2f, 0f, 0f), "A stone that stays warm. Costs 1.", "Found where the Sun sleeps on the ridge.");
        UI_Button finish = Scene.Button("Finish", controls.transform, "Finish", new Vector3(0f, -3f, 0f));
        // Finish calls CheckFinished by name. The UI_Element added after the button is what the
        // selector gets as finish_button.
        finish.OnClick.AddPersistentCall(selector, "CheckFinished");
        selector.finish_button = finish.gameObject.AddComponent<UI_Element>();
        GameObject glow = Scene.Make("Glow", finish.transform);
        glow.AddComponent<SpriteRenderer>();
        glow.AddComponent<UI_Object>();
        return root;
    }

    static void TreasureElement(NewLifeTreasureSelector selector, Transform parent, string id, string name, Vector3 position, string desc, string where)
    {
        // Each treasure is a 3 × 1 clickable holding its id, name and two texts. The id is both
        // the object's name and the argument passed to TreasureSelected, so the click tells the
        // selector which treasure was chosen.
        GameObject go = Scene.Make(id, parent);
        go.transform.localPosition = position;
        go.AddComponent<BoxCollider2D>().size = new Vector2(3f, 1f);
        go.AddComponent<SpriteRenderer>();
        NewLifeTreasureSelectorElement element = go.AddComponent<NewLifeTreasureSelectorElement>();
        element.treasure_id = id;
        element.treasure_name = name;
        element.basic_desc = desc;
        element.where_to_find = where;
        // Three separate highlights are used: hover, selected, and allowed to select. The field
        // names are written exactly as the element declares them.
        element.selection_highlight = Highlight("Hover", go.transform);
        element.selected_hightlight = Highlight("Selected", go.transform);
        element.allowed_to_select_highlight = Highlight("Selectable", go.transform);
        Scene.Text("Name", go.transform, name);
        UI_Button button = go.AddComponent<UI_Button>();
        button.OnClick.AddPersistentCall(selector, "TreasureSelected", id);
        // Hovering calls SendDisplayInfo on the treasure element itself, not on the selector.
        button.OnHoverEnter.AddPersistentCall(element, "SendDisplayInfo");
    }

    static UI_Element Highlight(string name, Transform parent)
    {
        // A highlight is a sprite with a UI_Object. The method returns its UI_Element.
        GameObject go = Scene.Make(name, parent);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<UI_Object>();
        return go.AddComponent<UI_Element>();
    }

    /// <summary>A tarot card found: it is drawn, placed and shimmers; a click collects it.</summary>
    static GameObject BuildTarotCardGet()
    {
        GameObject root = Scene.Make("TarotCardGet");
        // A 16 × 10 collider over the card takes the collecting click.
        root.AddComponent<BoxCollider2D>().size = new Vector2(16f, 10f);
        TarotCardGet get = root.AddComponent<TarotCardGet>();
        get.playbackSpeed = 1f;
        // The button that hides the story's drawer is away while the card is up, and back after.
        DisableContainer hideShow = root.AddComponent<DisableContainer>();
        hideShow.targetTag = "Hide/ShowButton";
        hideShow.resumeSound = true;
        Animator anim = root.AddComponent<Animator>();
        // The draw starts at 0.1 s, together with the draw sound. Placing starts at 0.6 s, the
        // shimmer at 1.0 s, and canContinue turns true at 1.2 s. Of these events, only
        // ClearEffectHold, at 0.2 s, is given "Tarot_Collect".
        EngineHost.AddAnimationEvent(anim, "StartDraw", 0.1f);
        // AnimationSound sits on the same object as the Animator, where the PlaySound event is
        // received.
        root.AddComponent<AnimationSound>();
        EngineHost.AddAnimationEvent(anim, "PlaySound", 0.1f, "", "SFX/SFX_TarotDraw");
        EngineHost.AddAnimationEvent(anim, "StartPlace", 0.6f);
        EngineHost.AddAnimationEvent(anim, "StartShimmer", 1f);
        EngineHost.AddAnimatedValue(anim, "canContinue", true, 1.2f);
        EngineHost.AddAnimationEvent(anim, "ClearEffectHold", 0.2f, "Tarot_Collect");
        get.darken = Scene.Make("Darken", root.transform).AddComponent<SpriteRenderer>();
        GameObject card = Scene.Make("Card", root.transform);
        GameObject front = Scene.Make("CardFrontContainer", card.transform);
        Scene.Make("CardFront", front.transform).AddComponent<SpriteRenderer>();
        Scene.Text("Text1", root.transform);
        Scene.Text("Text2", root.transform);
        return root;
    }
}
