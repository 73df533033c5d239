// The prey and the hunting grounds' backgrounds, as their prefab files would hold them: the prey
// (`Prey/<p>/<p>`) that stalking and combat load, its chase figure (`Prey/<p>/<p>_Chase`), the gems
// it shows (`GemHolder`), the ambush ring (`Prey/AmbushCircle`) and the backgrounds
// (`Backgrounds/HuntingGrounds/<ground>`) with their foliage. Art stays blank.
using System.Collections.Generic;
using UnityEngine;

public static class PreyScreens
{
    /// <summary>The prey of prey_data.xml, by the id its prefab loads its data from.</summary>
    static readonly string[] prey = { "TREETAIL", "REEDHOPPER", "STONEHIDE" };

    public static void Register()
    {
        foreach (string id in prey)
        {
            string name = id.ToLower();
            EngineHost.RegisterPrefab("Prey/" + name + "/" + name, () => BuildPrey(name, id));
            EngineHost.RegisterPrefab("Prey/" + name + "/" + name + "_Chase", () => BuildChasePrey(name));
        }
        EngineHost.RegisterPrefab("GemHolder", BuildGemHolder);
        EngineHost.RegisterPrefab("Prey/AmbushCircle", BuildAmbushCircle);
        GameObject[] foliage = {
            EngineHost.RegisterPrefab("Backgrounds/HuntingGrounds/Foliage/StalkingFoliage", BuildFoliage),
            EngineHost.RegisterPrefab("Backgrounds/HuntingGrounds/Foliage/GroundFoliage", () => GroundBall("GroundFoliage")),
            EngineHost.RegisterPrefab("Backgrounds/HuntingGrounds/Foliage/Obstacle", () => {
                GameObject obstacle = GroundBall("Obstacle");
                obstacle.AddComponent<ObstacleElement>();
                return obstacle;
            })
        };
        EngineHost.RegisterPrefab("Backgrounds/HuntingGrounds/HeartboneValleyBkg", () => BuildBackground("HeartboneValleyBkg", StalkingPhaseEventGenerator.ProvinceType.PLAINS, foliage));
        EngineHost.RegisterPrefab("Backgrounds/HuntingGrounds/forest", () => BuildBackground("forest", StalkingPhaseEventGenerator.ProvinceType.FOREST, foliage));
        EngineHost.RegisterPrefab("Backgrounds/HuntingGrounds/marsh", () => BuildBackground("marsh", StalkingPhaseEventGenerator.ProvinceType.WATER, foliage));
    }

    internal static AnimationCurve Flat(float value)
    {
        return AnimationCurve.Linear(0f, value, 1f, value);
    }

    static SpriteRenderer Sprite(string name, Transform parent)
    {
        return Scene.Make(name, parent).AddComponent<SpriteRenderer>();
    }

    /// <summary>A prey: its data loads by id; it shows oblivious or suspicious, and its gems on a click.</summary>
    internal static GameObject BuildPrey(string name, string id)
    {
        GameObject root = Scene.Make(name, null, "Prey");
        BoxCollider2D collider = root.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(1f, 1f);
        PreyInformation info = root.AddComponent<PreyInformation>();
        info.load_from_id = id;
        info.oblivious = Sprite("Oblivious", root.transform).gameObject;
        info.suspicious = Sprite("Suspicious", root.transform).gameObject;
        CombatAnimationElement anim = root.AddComponent<CombatAnimationElement>();
        SpriteRenderer idle = Sprite("Idle", root.transform);
        SpriteRenderer attack = Sprite("Attack", root.transform);
        anim.idleObject = idle.gameObject;
        anim.attackObject = attack.gameObject;
        anim.idleRenderers = new[] { idle };
        anim.attackRenderers = new[] { attack };
        anim.recolorRenderers = new[] { idle, attack };
        anim.idleCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        anim.attackCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        if (id == "STONEHIDE") CombatScreens.StonehideCombat(root);
        return root;
    }

    /// <summary>The prey as it runs in the chase.</summary>
    static GameObject BuildChasePrey(string name)
    {
        GameObject root = Scene.Make(name + "_Chase");
        root.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Prey/" + name + "/" + name + "_run");
        root.AddComponent<Animator>();
        ChaseActor actor = root.AddComponent<ChaseActor>();
        actor.movementX = Flat(0f);
        actor.movementY = Flat(0f);
        // It keeps to the middle lane, then breaks to the right.
        actor.laneMovement = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(2f, 0f), new Keyframe(2.01f, 1f));
        actor.animationSpeed = 1f;
        // Its legs run through the frames of its run.
        FrameAnimator legs = root.AddComponent<FrameAnimator>();
        legs.frameDuration = 0.1f;
        legs.animations = new List<FrameAnimator.AnimationFrames> { new FrameAnimator.AnimationFrames("run", new List<Sprite> { root.GetComponent<SpriteRenderer>().sprite, Resources.Load<Sprite>("Prey/" + name + "/" + name + "_run2") }) };
        GameObject running = Sprite("running1", root.transform).gameObject;
        running.AddComponent<CircleCollider2D>();
        return root;
    }

    /// <summary>The prey's four element gems, shown and hidden as one menu.</summary>
    static GameObject BuildGemHolder()
    {
        GameObject root = Scene.Make("GemHolder");
        UI_Manager menu = root.AddComponent<UI_Manager>();
        GameObject panel = Scene.Make("Gems", root.transform);
        panel.AddComponent<UI_Element>();
        menu.bg_elements = new[] { panel };
        foreach (string stat in Scene.Elements)
        {
            SpriteRenderer gem = Sprite(stat, panel.transform);
            PreyGemSigil sigil = gem.gameObject.AddComponent<PreyGemSigil>();
            sigil.statName = stat;
            sigil.sp = gem;
            gem.gameObject.AddComponent<UI_Object>();
        }
        return root;
    }

    /// <summary>The ambush ring: the spotlight, the closing circle and the goal it must meet.</summary>
    static GameObject BuildAmbushCircle()
    {
        GameObject root = Scene.Make("AmbushCircle");
        root.AddComponent<SpriteRenderer>();
        SpriteRenderer inner = Sprite("Circle", root.transform);
        AmbushCircle circle = inner.gameObject.AddComponent<AmbushCircle>();
        circle.goalCircle = Sprite("Goal", root.transform).gameObject;
        circle.goalCircle.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
        circle.startSize = Vector3.one;
        circle.enteredSize = new Vector3(0.8f, 0.8f, 1f);
        circle.finalSize = new Vector3(0.3f, 0.3f, 1f);
        circle.rotationOverEntry = 90f;
        circle.initialRotationPeriod = 1f;
        circle.rotationOverExit = 45f;
        circle.intensityBase = 0.2f;
        return root;
    }

    /// <summary>One screen of stalking foliage, populated and waved by its script.</summary>
    static GameObject BuildFoliage()
    {
        GameObject root = Scene.Make("StalkingFoliage");
        FoliageScreen screen = root.AddComponent<FoliageScreen>();
        FoliageScreen.FoliageSprite grass = new FoliageScreen.FoliageSprite();
        grass.sprites = new Sprite[] { Resources.Load<Sprite>("Foliage/grass") };
        grass.weight = 1f;
        screen.foliageSprites = new[] { grass };
        screen.density = 4;
        screen.densityOffset = 1;
        screen.scaleBase = Vector3.one;
        screen.positionMin = new Vector3(-8f, -5f, 0f);
        screen.positionMax = new Vector3(8f, -3f, 0f);
        screen.positionWeightCurve = Flat(1f);
        screen.changeTime = 0.5f;
        screen.colorShift = new Gradient();
        screen.scaleMultiplier = Flat(1f);
        screen.densityCurve = Flat(1f);
        screen.windFlowTime = 2f;
        screen.windFlow = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        screen.waveEffect.windFlowTime = 2f;
        screen.waveEffect.windFlow = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        screen.waveEffect.rotationDelta = 5f;
        screen.waveEffect.timeBetween = new Vector2(1f, 2f);
        return root;
    }

    /// <summary>A plant or an obstacle growing out of the chase's running ground as it nears.</summary>
    static GameObject GroundBall(string name)
    {
        GameObject root = Scene.Make(name);
        root.AddComponent<SpriteRenderer>();
        GroundBallFoliage ball = root.AddComponent<GroundBallFoliage>();
        ball.farRange = 30f;
        ball.closeRange = -10f;
        ball.sizeBase = 1f;
        ball.alphaCurve = Flat(1f);
        ball.scaleCurve = Flat(1f);
        ball.colorOverTime = new Gradient();
        ball.colorGradient = new Gradient();
        return root;
    }

    /// <summary>
    /// A hunting ground's background: where the prey stands at each distance, its foliage (the
    /// stalking's screens, the chase's plants and obstacle), and the chase's ground and trees.
    /// </summary>
    static GameObject BuildBackground(string name, StalkingPhaseEventGenerator.ProvinceType type, GameObject[] foliage)
    {
        GameObject root = Scene.Make(name, null, "HuntingGround");
        root.AddComponent<SpriteRenderer>();
        HuntingBackground bkg = root.AddComponent<HuntingBackground>();
        bkg.type = type;
        AudioEffectScreens.GroundAmbience(root);
        bkg.preyLocation_far = new Vector3(0f, 0f, 0f);
        bkg.preyLocation_near = new Vector3(0f, -1f, 0f);
        bkg.preyLocation_immediate = new Vector3(0f, -2f, 0f);
        bkg.far_scale = bkg.near_scale = bkg.immediate_scale = Vector3.one;
        bkg.stalkingFoliage = foliage[0];
        bkg.foliageLayers = 2;
        bkg.firePosition = new Vector3(-3f, 3f, 0f);
        bkg.waterPosition = new Vector3(-1f, 3f, 0f);
        bkg.earthPosition = new Vector3(1f, 3f, 0f);
        bkg.airPosition = new Vector3(3f, 3f, 0f);
        bkg.bkgNightTint = new Color(0.4f, 0.4f, 0.6f, 1f);
        bkg.combat_scale_max = bkg.combat_scale_min = Vector3.one;
        bkg.sizeThreshold = 3;
        bkg.maxAllowedSize = 6;
        bkg.backgroundImage = Resources.Load<Sprite>("Backgrounds/" + name + "_chase");
        bkg.backgroundTrees = new[] { Resources.Load<Sprite>("Backgrounds/" + name + "_tree") };
        bkg.foliage = bkg.clutter = new[] { foliage[1] };
        bkg.foliageWeights = new[] { 1f };
        bkg.clutterWeights = new[] { 1f };
        bkg.obstaclePrefab = foliage[2];
        bkg.obstacles = new[] { Resources.Load<Sprite>("Backgrounds/" + name + "_obstacle") };
        bkg.leftTexture = bkg.middleTexture = bkg.rightTexture = Resources.Load<Material>("Backgrounds/" + name + "_ground");
        // Where the fighters stand in combat, and the ground's combat view.
        bkg.playerIdleLocation = new Vector3(-3f, -2f, 0f);
        bkg.playerCombatLocation = new Vector3(-1f, -2f, 0f);
        bkg.enemyIdleLocation = new Vector3(3f, -2f, 0f);
        bkg.enemyCombatLocation = new Vector3(-1.5f, 0f, 0f);
        bkg.img_combat = Resources.Load<Sprite>("Backgrounds/HuntingGrounds/" + name + "_combat");
        // The cover the stalker hides in thickens as it waits and watches.
        FoliageScreenEffect cover = root.AddComponent<FoliageScreenEffect>();
        cover.attributeName = "TEMP_HUNT_COVER";
        cover.stalkingFoliage = foliage[0];
        return root;
    }
}
