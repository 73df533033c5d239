// The fight with the prey: the `HuntingBaseCombat` event prefab and the player's own combat figure,
// built as their prefab files would hold them, with only the objects, components and inspector
// fields that the combat scripts read. Art stays blank.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Builds the HuntingBaseCombat prefab and the combat figures, plus parts that other builders call:
/// the stonehide's tells and states, the gem clash, and the HUD. Components find each other through
/// the fields set here. Buttons and queues call their targets by method or property-setter name.
/// </summary>
public static class CombatScreens
{
    /// <summary>The effect keys that actions.xml names, each wired to the ActionManager method of that name.</summary>
    static readonly string[] effects = {
        "Brace", "GivePriority", "RemovePriority", "PreRetreat", "RetreatFromCombat", "SummonCreature", "Negate", "Hypnosis",
        "ThoughtspeedSetup", "BlinkSetup", "TrueSongOfHealing", "DisableDamage", "SpawnFire", "ExplosionSFX", "Intuition"
    };

    public static void Register()
    {
        EngineHost.RegisterPrefab("HuntingBaseCombat", BuildCombat);
        // The dragon hatchling's combat figure is a plain Figure under its own name.
        EngineHost.RegisterPrefab("Prey/dragonhatchling/dragonhatchling", () => Figure("dragonhatchling"));
    }

    /// <summary>A combat figure: CombatAnimationElement fading between its idle and attack poses.</summary>
    internal static GameObject Figure(string name)
    {
        GameObject root = Scene.Make(name);
        CombatAnimationElement element = root.AddComponent<CombatAnimationElement>();
        // Idle and attack are sibling sprites. Both curves run in a straight line from 0 to 1.
        element.idleObject = Scene.Make("Idle", root.transform);
        element.idleObject.AddComponent<SpriteRenderer>();
        element.attackObject = Scene.Make("Attack", root.transform);
        element.attackObject.AddComponent<SpriteRenderer>();
        element.idleCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        element.attackCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        return root;
    }

    /// <summary>What the stonehide's prefab holds for its TELLS: a stance for its fiery blows, the tells of its
    /// moves and of its second phase, and the young stonehide that TEMP_ENEMYSTATE may ask for.</summary>
    internal static void StonehideCombat(GameObject prey)
    {
        // The stance named "fire" carries its own idle and attack sprites. The same name is also a
        // tell key below.
        CombatAnimationElement.Stance fire = new CombatAnimationElement.Stance();
        fire.name = "fire";
        fire.stanceIdleObject = Sprite("FireIdle", prey.transform);
        fire.stanceAttackObject = Sprite("FireAttack", prey.transform);
        fire.stanceIdleCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        fire.stanceAttackCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        // The prey must already hold a CombatAnimationElement, as Figure builds one. Otherwise
        // GetComponent returns null and setting stances throws. The stances array is replaced, not
        // appended to.
        prey.GetComponent<CombatAnimationElement>().stances = new[] { fire };

        EnemyTells tells = prey.AddComponent<EnemyTells>();
        // Sets four tells, keyed by "fire", "BRACE", "STANDARD_ATK" and "PHASE2".
        tells.actionTell = new[] {
            new EnemyTells.TellState("fire", "Heat shimmers over the stonehide's hide."),
            new EnemyTells.TellState("BRACE", "The stonehide lowers its head and digs its feet into the mud."),
            new EnemyTells.TellState("STANDARD_ATK", "The stonehide paws the ground, its eyes on your throat."),
            new EnemyTells.TellState("PHASE2", "Cracks of fire split the stonehide's hide.")
        };

        // "young" is the only state. It sets air 8, fire 6, water 6 and earth 12, and removes
        // "ARMOR".
        EnemyStateInitializer.EnemyStartingState young = new EnemyStateInitializer.EnemyStartingState();
        young.name = "young";
        young.air = 8;
        young.fire = 6;
        young.water = 6;
        young.earth = 12;
        young.removeAbilities = new[] { "ARMOR" };
        prey.AddComponent<EnemyStateInitializer>().states = new[] { young };
    }

    static GameObject BuildCombat()
    {
        GameObject root = Scene.Make("HuntingBaseCombat", null, "CombatUI");
        ActionManager am = root.AddComponent<ActionManager>();
        // The sound emitter sits on the same root as the ActionManager.
        am.emitter = root.AddComponent<FMODUnity.StudioEventEmitter>();
        am.actionMapList = new List<ActionManager.actionMapEntry>();
        foreach (string effect in effects)
        {
            // Each entry gets its own ActionEffect, so listeners added for one key never reach
            // another.
            ActionManager.actionMapEntry entry = new ActionManager.actionMapEntry { actionID = effect, effect = new ActionManager.ActionEffect() };
            entry.effect.AddPersistentCall(am, effect);
            am.actionMapList.Add(entry);
        }
        am.openingTexts = new[] {
            "The Dance begins. Your prey turns to face you.",
            "Cornered, your prey rounds on you. The Dance begins."
        };
        // There are three descriptors and three damage amounts, with the amounts rising 4, 10,
        // 1000. Both physical damage modifiers are 1.
        am.textDescriptors = new[] { "light", "solid", "heavy" };
        am.damageAmounts = new[] { 4, 10, 1000 };
        am.damageModPhysicalPlayer = 1f;
        am.damageModPhysicalEnemy = 1f;
        am.damageStatusColor = new Gradient();
        // Resources.Load returns null if no sprite is at that path.
        am.treasureIcon = Resources.Load<Sprite>("UI/Combat UI/treasure");
        am.treasureIconScale = 1f;
        am.gemAnimatior = GemAnimator();
        // Bonus objects are made for fire, water and air only, each with no parent.
        am.particleFire = Scene.Make("FireBonus");
        am.particleWater = Scene.Make("WaterBonus");
        am.particleAir = Scene.Make("AirBonus");

        GameObject enemy = Scene.Make("Enemy", root.transform);
        AICombatController ai = enemy.AddComponent<AICombatController>();
        // Health and status live on the enemy object. hp.status is set to the same
        // StatusEffectsManager that ai.statusEffects holds, so both refer to one set of effects.
        ai.hp = enemy.AddComponent<HealthManager>();
        ai.statusEffects = enemy.AddComponent<StatusEffectsManager>();
        ai.hp.status = ai.statusEffects;
        am.ai = ai;

        GameObject player = Scene.Make("Player", root.transform);
        PlayerActionController pc = player.AddComponent<PlayerActionController>();
        am.pc = pc;
        pc.introMessages = new[] { "How will you strike?", "Choose your move." };
        // BuildInterface fills the controller's UI fields beneath the root.
        BuildInterface(pc, root.transform);
        return root;
    }

    /// <summary>The clash of the two gems, which ActionManager.Animate instantiates each round.</summary>
    internal static GameObject GemAnimator()
    {
        GameObject animator = Scene.Make("CombatGemAnimator");
        animator.AddComponent<Animator>();
        // The clash jolts as the gems meet.
        ObjectShake jolt = animator.AddComponent<ObjectShake>();
        // The jolt moves position by 0.1 on x and y and leaves scale unchanged. It lasts 0.5 s
        // with a 0.05 s period, which makes ten periods. removewhendone is set.
        jolt.positionDeltas = new[] { new Vector3(0.1f, 0.1f, 0f) };
        jolt.scaleDeltas = new Vector3[0];
        jolt.effectTime = 0.5f;
        jolt.period = 0.05f;
        jolt.removewhendone = true;
        // The player and enemy gems are built the same way: a shaker holding four element sprites
        // and an icon.
        foreach (string side in new[] { "PlayerGem", "EnemyGem" })
        {
            GameObject go = Scene.Make(side, animator.transform);
            CombatGemElement gem = go.AddComponent<CombatGemElement>();
            gem.shaker = Scene.Make("Shaker", go.transform);
            gem.fireGem = Sprite("Fire", gem.shaker.transform);
            gem.waterGem = Sprite("Water", gem.shaker.transform);
            gem.earthGem = Sprite("Earth", gem.shaker.transform);
            gem.airGem = Sprite("Air", gem.shaker.transform);
            gem.combatIcon = Sprite("Icon", gem.shaker.transform);
        }
        return animator;
    }

    static GameObject Sprite(string name, Transform parent)
    {
        GameObject go = Scene.Make(name, parent);
        go.AddComponent<SpriteRenderer>();
        return go;
    }

    /// <summary>A button of the combat UI: its UI_Element's queue shows the label on entering and hides it on leaving.</summary>
    static GameObject UIButton(string name, Transform parent, string label, Vector3 position)
    {
        // Scene.Button has to give the button a child named "Visual" and a BoxCollider.
        // Transform.Find returns null without the child, GetComponent returns null without the
        // collider, and either case throws further down.
        UI_Button button = Scene.Button(name, parent, label, position);
        GameObject go = button.gameObject;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<UI_Element>();
        AnimationQueue queue = go.AddComponent<AnimationQueue>();
        // The button fades and swells in as it enters.
        AnimateColor fade = go.AddComponent<AnimateColor>();
        // On each queue update, the color goes from clear to white. The scale goes from 0.9 to 1
        // on x and y, with z staying at 1.
        fade.color_original = Color.clear;
        fade.color_destination = Color.white;
        queue.on_update.AddPersistentCall(fade, "Animate");
        AnimateScale swell = go.AddComponent<AnimateScale>();
        swell.x_original = swell.y_original = 0.9f;
        swell.z_original = swell.x_destination = swell.y_destination = swell.z_destination = 1f;
        queue.on_update.AddPersistentCall(swell, "Animate");
        GameObject visual = go.transform.Find("Visual").gameObject;
        // The visual is shown on enter and hidden on exit, and starts hidden. The collider starts
        // disabled.
        queue.on_enter.AddPersistentCall(visual, "SetActive", true);
        queue.on_exit.AddPersistentCall(visual, "SetActive", false);
        visual.SetActive(false);
        go.GetComponent<BoxCollider>().enabled = false;
        return go;
    }

    static TooltipFader Fader(string name, Transform parent, Vector3 position)
    {
        // Places a text at the given position and adds a TooltipFader that starts disabled.
        TextMeshPro text = Scene.Text(name, parent);
        text.transform.localPosition = position;
        TooltipFader fader = text.gameObject.AddComponent<TooltipFader>();
        fader.isEnabled = false;
        return fader;
    }

    /// <summary>The player's side: the categories, the action slide bar, back, retreat, treasure and the continue.</summary>
    static void BuildInterface(PlayerActionController pc, Transform root)
    {
        GameObject ui = Scene.Make("CombatInterface", root);
        pc.combatUI = ui;

        string[] elements = Scene.Elements;
        // The elemental buttons start at x −4.5 and sit 3 apart at y 2, so four elements land at
        // −4.5, −1.5, 1.5 and 4.5. Each entry keeps its button as the only icon, together with its
        // UI_Element, collider and toggle.
        for (int i = 0; i < elements.Length; i++)
        {
            GameObject go = UIButton(elements[i], ui.transform, elements[i], new Vector3(-4.5f + 3f * i, 2f, 0f));
            ToggleTransformation toggle = go.AddComponent<ToggleTransformation>();
            toggle.lerpTime = 0.3f;
            toggle.enableYScale = true;
            // Toggling stretches y from 1 to 1.2 over 0.3 s.
            toggle.yScale = AnimationCurve.Linear(0f, 1f, 1f, 1.2f);
            pc.elementalButtons.Add(new PlayerActionController.ElementalButton {
                type = elements[i],
                icons = new List<GameObject> { go },
                uiElement = go.GetComponent<UI_Element>(),
                collider = go.GetComponent<BoxCollider>(),
                transformation = toggle
            });
        }

        // The back button's collider turns on as the button enters and off as it leaves, through
        // the property setter "set_enabled". Retreat and treasure get no such wiring here.
        pc.backButton = UIButton("Back", ui.transform, "Back", new Vector3(-4.5f, -2f, 0f));
        AnimationQueue backQueue = pc.backButton.GetComponent<AnimationQueue>();
        backQueue.on_enter.AddPersistentCall(pc.backButton.GetComponent<BoxCollider>(), "set_enabled", true);
        backQueue.on_exit.AddPersistentCall(pc.backButton.GetComponent<BoxCollider>(), "set_enabled", false);
        pc.retreatButton = UIButton("Retreat", ui.transform, "Retreat", new Vector3(4.5f, -2f, 0f));
        // The bottom row sits at y −2: back at −4.5, treasure at 1.5, retreat at 4.5.
        pc.treasureButton = UIButton("Treasure", ui.transform, "Treasure", new Vector3(1.5f, -2f, 0f));

        GameObject bar = Scene.Make("ActionSlideBar", ui.transform);
        // The bar is 9 wide. Its arrows at x −5 and 5 sit just outside its half-width of 4.5, and
        // they call PreviousPage and NextPage by name.
        bar.AddComponent<BoxCollider>().size = new Vector3(9f, 1f, 0.1f);
        UI_SlideBar slide = bar.AddComponent<UI_SlideBar>();
        slide.uiContainer = bar.transform;
        slide.buttonsContainer = Scene.Make("Buttons", bar.transform).transform;
        slide.textDisplay = Fader("ActionName", bar.transform, new Vector3(0f, -0.8f, 0f));
        slide.leftArrowUIElement = Arrow("LeftArrow", bar.transform, -5f, slide, "PreviousPage");
        slide.rightArrowUIElement = Arrow("RightArrow", bar.transform, 5f, slide, "NextPage");
        // Sets the slide button template. performEventOnSecondClick is on and running is off.
        slide.slideButtonResource = SlideButton();
        slide.performEventOnSecondClick = true;
        slide.running = false;
        pc.actionSlidebar = slide;

        GameObject cont = Scene.Make("ActionContinue", ui.transform);
        cont.transform.localPosition = new Vector3(0f, -3f, 0f);
        AnimationQueue queue = cont.AddComponent<AnimationQueue>();
        GameObject clickable = Scene.Make("Button", cont.transform);
        // The continue button's 2 × 0.6 collider starts disabled. Its label is shown on enter and
        // hidden on exit.
        BoxCollider2D collider = clickable.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(2f, 0.6f);
        collider.enabled = false;
        clickable.AddComponent<UI_Button>();
        GameObject label = Scene.Text("Label", clickable.transform, "Choose").gameObject;
        queue.on_enter.AddPersistentCall(label, "SetActive", true);
        queue.on_exit.AddPersistentCall(label, "SetActive", false);
        pc.continueButton = cont;
        // Its ring turns a half turn as the button enters.
        GameObject ring = Sprite("Ring", cont.transform);
        AnimateRotation turn = ring.AddComponent<AnimateRotation>();
        // Only the starting angle of −180 is set.
        turn.z_original = -180f;
        queue.on_update.AddPersistentCall(turn, "Animate");

        // The category tooltip and prompt sit 0.5 apart. Each toggles over 0.3 s.
        pc.categoryTooltip = Fader("CategoryTooltip", ui.transform, new Vector3(0f, 3f, 0f)).gameObject;
        pc.categoryPrompt = Fader("CategoryPrompt", ui.transform, new Vector3(0f, 3.5f, 0f)).gameObject;
        pc.categoryTooltip.AddComponent<ToggleTransformation>().lerpTime = 0.3f;
        pc.categoryPrompt.AddComponent<ToggleTransformation>().lerpTime = 0.3f;
        pc.tooltipPanel = Scene.Make("DescriptionPanel", ui.transform);
        // The description text sits 1.4 below its panel and has its own UI_Element.
        TooltipFader description = Fader("Description", pc.tooltipPanel.transform, new Vector3(0f, -1.4f, 0f));
        description.gameObject.AddComponent<UI_Element>();
    }

    static UI_Element Arrow(string name, Transform bar, float x, UI_SlideBar slide, string page)
    {
        // Each page arrow is a 0.6 collider with a sprite and a button. The method returns its
        // UI_Element.
        GameObject go = Scene.Make(name, bar);
        go.transform.localPosition = new Vector3(x, 0f, 0f);
        go.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.1f);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<UI_Button>().OnClick.AddPersistentCall(slide, page);
        return go.AddComponent<UI_Element>();
    }

    /// <summary>One action of the slide bar, as UI_SlideBar instantiates it.</summary>
    static GameObject SlideButton()
    {
        // The action button's icons are Frame then Icon, in that order. It also has a glow and a
        // click-sound emitter.
        GameObject go = Scene.Make("ActionButton");
        go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.1f);
        UI_SlideBarButton button = go.AddComponent<UI_SlideBarButton>();
        button.icons = new List<GameObject> { Sprite("Frame", go.transform), Sprite("Icon", go.transform) };
        button.middleGlow = Sprite("Glow", go.transform);
        button.clickSound = Scene.Make("ClickSound", go.transform);
        button.clickSound.AddComponent<FMODUnity.StudioEventEmitter>();
        return go;
    }

    /// <summary>The HUD under the EventChanger: the player's health state and energy bar, as HealthAndEnergy draws them.</summary>
    internal static void BuildHud(Transform root)
    {
        // Builds the HUD under the given root. Its HealthAndEnergy receives the objects made
        // below.
        GameObject hud = Scene.Make("HUD", root);
        HealthAndEnergy health = hud.AddComponent<HealthAndEnergy>();
        health.healthEffects = Scene.Make("FullHealthGlow", hud.transform);
        // The wounds' red shows through as the player's health falls.
        AttributeSpriteController wounds = Sprite("Wounds", hud.transform).AddComponent<AttributeSpriteController>();
        // The wounds follow HEALTH with a max of 10, clamped outside that range. Only alpha is
        // used, running from 1 at the gradient's start to 0 at its end. No material shifts are
        // set.
        wounds.playerAttributeToUse = "HEALTH";
        wounds.max = 10f;
        wounds.outOfBoundsBehaviour = AttributeSpriteController.OutOfBoundsBehaviour.Clamp;
        wounds.colorGradient = new Gradient();
        wounds.colorGradient.alphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0f, 1f) };
        wounds.alphaOnly = true;
        wounds.materialPropertyEffects = new AttributeSpriteController.MaterialPropertyShift[0];
        // The HUD's controller follows health and energy, and plays its deaths-door state when the player nears death.
        hud.AddComponent<Animator>();
        AnimatorParameterAttributes parameters = hud.AddComponent<AnimatorParameterAttributes>();
        // Health and Energy are float parameters fed from HEALTH and ENERGY. DeathsDoor is a bool
        // fed from DEATHS_DOOR, and the same attribute also triggers the "DeathsDoor" animation.
        parameters.parameters = new[] {
            new AnimatorParameterAttributes.ParameterAttribute { parameterName = "Health", attributeName = "HEALTH", type = AnimatorControllerParameterType.Float },
            new AnimatorParameterAttributes.ParameterAttribute { parameterName = "Energy", attributeName = "ENERGY", type = AnimatorControllerParameterType.Float },
            new AnimatorParameterAttributes.ParameterAttribute { parameterName = "DeathsDoor", attributeName = "DEATHS_DOOR", type = AnimatorControllerParameterType.Bool } };
        AnimationTrigger deathsDoor = hud.AddComponent<AnimationTrigger>();
        deathsDoor.attributeTrigger = "DEATHS_DOOR";
        deathsDoor.animationToPlay = new[] { "DeathsDoor" };
        health.flash_object = Sprite("Flash", hud.transform).GetComponent<SpriteRenderer>();
        health.flash_object_2 = Sprite("Flash2", hud.transform).GetComponent<SpriteRenderer>();
        health.flash_curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        // Textures and colors line up by index: Healthy white, Battered yellow, Injured orange (1,
        // 0.5, 0), Crippled red. Keep both arrays the same length and order.
        string[] states = { "Healthy", "Battered", "Injured", "Crippled" };
        health.health_textures = new GameObject[states.Length];
        for (int i = 0; i < states.Length; i++)
        {
            health.health_textures[i] = Sprite("Health" + states[i], hud.transform);
            // A shine runs across the health state now and then.
            Health_UI_Shine shine = health.health_textures[i].AddComponent<Health_UI_Shine>();
            // Each shine has a speed of 1, a gap of 3 and a random start of 1.
            shine.speed = 1f;
            shine.time_between = 3f;
            shine.random_start = 1f;
            Scene.Text("Label", health.health_textures[i].transform, "Your health: " + states[i]);
        }
        health.health_colors = new[] { Color.white, Color.yellow, new Color(1f, 0.5f, 0f, 1f), Color.red };
        // The HUD gets no gems.
        health.gems = new GameObject[0];
        health.energy_bar = Sprite("EnergyBar", hud.transform);
        // Sparks fly from the bar, thicker as the energy grows.
        ParticleTrigger sparks = Scene.Make("Sparks", health.energy_bar.transform).AddComponent<ParticleTrigger>();
        sparks.gameObject.AddComponent<ParticleSystem>();
        sparks.playerAttribute = "ENERGY";
        sparks.maxRateOverTime = 20f;
        // The rate curve runs from 0 at input 0 to 1 at input 10, so an input of 5 gives 0.5.
        // maxRateOverTime is 20. There are no bursts, and deleteOnZero is off.
        sparks.lerpCurve = AnimationCurve.Linear(0f, 0f, 10f, 1f);
        sparks.changeTime = 0.5f;
        sparks.deleteOnZero = false;
        sparks.burstCount = new short[0];
        sparks.burstDelay = new float[0];
        // The fade and energy rates are 2 and the color rate is 1.
        health.fade_rate = 2f;
        health.energy_rate = 2f;
        health.color_rate = 1f;
    }
}
