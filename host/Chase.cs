// The chase (`ChaseBase`), as its prefab file would hold it: the chase manager with its lanes, the
// prey's and the camera's containers, the lane swipes and arrows, the strike, the running terrain
// with its foliage and obstacles, the tree line, the cursor and the spotlight. Art stays blank.
using UnityEngine;

/// <summary>
/// The tree line is registered first so that the ChaseBase builder can hand the returned object to
/// its TreelineGenerator.
/// </summary>
public static class ChaseScreens
{
    public static void Register()
    {
        GameObject treeLine = EngineHost.RegisterPrefab("Chase/TreeLine", BuildTreeLine);
        EngineHost.RegisterPrefab("ChaseBase", () => BuildChaseBase(treeLine));
    }

    static ParticleSystem Particles(string name, Transform parent)
    {
        // Adds the renderer before the ParticleSystem, then returns the system.
        GameObject go = Scene.Make(name, parent);
        go.AddComponent<ParticleSystemRenderer>();
        return go.AddComponent<ParticleSystem>();
    }

    /// <summary>A tree of the line beside the run.</summary>
    static GameObject BuildTreeLine()
    {
        GameObject root = Scene.Make("TreeLine");
        root.AddComponent<SpriteRenderer>();
        root.AddComponent<Animator>();
        TreeLine tree = root.AddComponent<TreeLine>();
        // Sets one tree with an xRange of −12 to 12, an expectedPos 30 units along z, and an xDist
        // of 0.2.
        tree.xRange = new Vector2(-12f, 12f);
        tree.expectedPos = new Vector3(0f, 0f, 30f);
        tree.xDist = 0.2f;
        return root;
    }

    /// <summary>The ground running past, in three strips; the middle one carries the obstacles.</summary>
    static void Terrain(Transform parent)
    {
        GameObject go = Scene.Make("Terrain", parent);
        TerrainManager terrain = go.AddComponent<TerrainManager>();
        // The collision values are a distance of 0 and a box size of 2. clicksOnMiss is 2 and
        // fadeTime is 0.5.
        terrain.collisionDist = 0f;
        terrain.collisionBoxSize = 2f;
        terrain.clicksOnMiss = 2f;
        terrain.fadeTime = 0.5f;
        // Left, Middle and Right each get a strip. The x offset is (value − 1) × 6, so if the enum
        // counts them as 0, 1 and 2, the strips sit at −6, 0 and 6, all 2 units down and 5 ahead.
        foreach (GenerateTerrain.Location location in new[] { GenerateTerrain.Location.Left, GenerateTerrain.Location.Middle, GenerateTerrain.Location.Right })
        {
            GameObject strip = Scene.Make(location.ToString(), go.transform);
            strip.transform.localPosition = new Vector3(((int)location - 1) * 6f, -2f, 5f);
            Mesh mesh = new Mesh();
            // Each strip's quad is 6 wide and 10 deep around its centre, the same width as the
            // strip spacing. The strips therefore meet edge to edge: −9 to −3, −3 to 3, and 3 to
            // 9.
            mesh.vertices = new[] { new Vector3(-3f, 0f, -5f), new Vector3(3f, 0f, -5f), new Vector3(-3f, 0f, 5f), new Vector3(3f, 0f, 5f) };
            strip.AddComponent<MeshFilter>().mesh = mesh;
            strip.AddComponent<MeshRenderer>();
            strip.AddComponent<GenerateTerrain>().meshLocation = location;
            FoliageManager foliage = strip.AddComponent<FoliageManager>();
            foliage.resetHeight = 5f;
            // The chained assignment gives both maxPos and maxNeg the value Vector2.one.
            foliage.maxPos = foliage.maxNeg = Vector2.one;
            if (location == GenerateTerrain.Location.Middle)
                strip.AddComponent<ObstacleManager>().laneLocation = new[] { -3f, 0f, 3f };
        }
    }

    /// <summary>A container that runs an actor (the prey or the camera) down its lanes.</summary>
    static ChaseActorContainer Container(string name, Transform parent)
    {
        ChaseActorContainer container = Scene.Make(name, parent).AddComponent<ChaseActorContainer>();
        container.movementX = PreyScreens.Flat(0f);
        container.movementY = PreyScreens.Flat(0f);
        container.laneMovement = PreyScreens.Flat(0f);
        container.scaleCurveX = PreyScreens.Flat(1f);
        container.scaleCurveY = PreyScreens.Flat(1f);
        container.animationTime = 1f;
        // A speed of 0.5 here matches both preyContainerSpeed and cameraContainerSpeed given to
        // the manager.
        container.containerSpeed = 0.5f;
        return container;
    }

    /// <summary>ChaseBase: the pursuit, from the prey's flight to the strike.</summary>
    internal static GameObject BuildChaseBase(GameObject treeLine)
    {
        GameObject root = Scene.Make("ChaseBase");
        // The cursor wakes before the manager that changes it.
        GameObject cursor = Scene.Make("Cursor", root.transform);
        cursor.AddComponent<SpriteRenderer>();
        cursor.AddComponent<CursorChanger>().growAndShrinkCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        GameObject chase = Scene.Make("Chase", root.transform);
        ChaseManager manager = chase.AddComponent<ChaseManager>();
        // The three lanes sit 3 units apart at z −10. The lane movement below uses the same
        // laneDist of 3.
        manager.lanePos = new[] { new Vector3(-3f, 0f, -10f), new Vector3(0f, 0f, -10f), new Vector3(3f, 0f, -10f) };
        // distanceIndex is 3, within a distance range of 2 to 12.
        manager.distanceIndex = 3;
        manager.distanceMin = 2f;
        manager.distanceMax = 12f;
        manager.startDelay = 1f;
        manager.camHeight = 1f;
        manager.preyScale = Vector2.one;
        manager.preyContainerSpeed = 0.5f;
        manager.cameraContainerSpeed = 0.5f;
        // The velocity curve is given 0.6 for the normal chase and 0 for the tutorial. Each click
        // is given a value of 2.
        manager.velocityCurve = PreyScreens.Flat(0.6f);
        manager.tutorialVelocityCurve = PreyScreens.Flat(0f);
        manager.clickValueCurve = PreyScreens.Flat(2f);
        // attributeDelta spans −20 to 20. The speed modifier stays between −1 and 1 in steps of
        // 0.1.
        manager.attributeDelta = new Vector2(-20f, 20f);
        manager.clkTime = 0.5f;
        manager.clkSuccessRange = 1f;
        manager.clkFailDelta = 0.5f;
        manager.speedModMin = -1f;
        manager.speedModMax = 1f;
        manager.speedModIncrement = 0.1f;
        manager.speedModResetTime = 1f;
        manager.movementRateMin = 6f;
        manager.movementRateMax = 12f;
        manager.minTerrainLoop = -5f;
        manager.maxTerrainLoop = 10f;
        manager.population = 3;
        manager.clutterPop = 1;
        manager.preySlashTime = 2f;
        manager.pursuitAttackDamage = 2f;
        manager.finalPosition = new Vector3(0f, 0f, 13f);
        manager.preyObstacleDistance = 2f;
        manager.camShakeAmount = 2f;
        manager.camShakePercent = 0.3f;
        manager.maxPulseRate = 8f;
        manager.minPulseRate = 2f;
        // Each chained assignment gives both names the same string, one for the footsteps and one
        // for the music.
        manager.chaseName = manager.chaseEffectName = "ChaseFootsteps";
        manager.musicName = manager.musicEffectName = "ChaseMusic";
        manager.fmodIntensityName = "CHASE_INTENSITY";
        manager.fmodEndName = "CHASE_END";

        manager.lightSource = Scene.Make("Light", chase.transform).AddComponent<Light>();
        SpriteRenderer spotlight = Scene.Make("spotlight", chase.transform).AddComponent<SpriteRenderer>();
        Scene.Make("screenflash", spotlight.transform).AddComponent<SpriteRenderer>();
        spotlight.gameObject.AddComponent<DissolveFadeController>();
        spotlight.gameObject.AddComponent<DissolveFadeTransition>();
        manager.spotlight = spotlight;
        manager.slashSystem = Particles("Slash", chase.transform);
        manager.explosionSystem = Particles("Explosion", chase.transform);
        // slashParticles holds only the same system as slashSystem.
        manager.slashParticles = new[] { manager.slashSystem };

        GameObject tutorial = Scene.Make("Tutorial", chase.transform);
        TutorialChaseText tutorialText = tutorial.AddComponent<TutorialChaseText>();
        // The three phase texts come in order: close in by clicking, change lanes, then swipe down
        // to strike.
        tutorialText.phaseHolders = new[] {
            Scene.Text("Phase1", tutorial.transform, "Click the prey to close in!").gameObject,
            Scene.Text("Phase2", tutorial.transform, "Change lanes to follow it!").gameObject,
            Scene.Text("Phase3", tutorial.transform, "Swipe down to strike!").gameObject
        };
        manager.tutorialHolder = tutorial;

        // The prey's container: its runner, the strike arrow and the strike's swipe.
        ChaseActorContainer prey = Container("PreyContainer", chase.transform);
        GameObject runner = Scene.Make("Runner", prey.transform);
        runner.AddComponent<ChaseActor>();
        runner.AddComponent<ParticleSystemRenderer>();
        runner.AddComponent<ParticleSystem>();
        prey.chaseActor = runner;
        prey.strikeObj = Scene.Make("Strike", prey.transform);
        prey.strikeObj.AddComponent<SpriteRenderer>();
        prey.strikeObj.AddComponent<StrikeArrow>().pulse_smoothness = 1f;
        // The strike arrow starts hidden.
        prey.strikeObj.SetActive(false);
        // The strike swipe sits on the prey container's own object and listens for downward swipes
        // at least 0.2 long.
        SwipeCheck strike = prey.gameObject.AddComponent<SwipeCheck>();
        strike.direction = SwipeCheck.SwipeDirection.Down;
        strike.minimum_length = 0.2f;
        manager.preyContainer = prey;
        // The camera container is built the same way as the prey's, but it has no runner, arrow or
        // swipe.
        manager.cameraContainer = Container("CameraContainer", chase.transform);

        // The lane change: swipes left and right, the arrow keys, and the two arrows showing the way.
        GameObject lanes = Scene.Make("Lanes", chase.transform);
        SwipeMovement movement = lanes.AddComponent<SwipeMovement>();
        // The lane swipes move the camera container, not the prey's. swap is on, the swipe
        // distance is 0.2, and lanes are 3 apart at a speed of 4.
        movement.container = manager.cameraContainer;
        movement.swap = true;
        movement.swipeDist = 0.2f;
        movement.laneDist = 3f;
        movement.laneSpeed = 4f;
        movement.leftSwipe = LaneSwipe("LeftSwipe", lanes.transform, SwipeCheck.SwipeDirection.Left, movement);
        movement.rightSwipe = LaneSwipe("RightSwipe", lanes.transform, SwipeCheck.SwipeDirection.Right, movement);
        movement.leftArrowObject = Arrow("LeftArrow", lanes.transform);
        movement.rightArrowObject = Arrow("RightArrow", lanes.transform);

        Terrain(chase.transform);
        GameObject trees = Scene.Make("TreeLine", chase.transform);
        trees.AddComponent<SpriteRenderer>();
        TreelineGenerator treeline = trees.AddComponent<TreelineGenerator>();
        treeline.treeNum = 3;
        // The generator places the registered tree, with 3 trees, a dead radius of 1 and a play
        // speed of 1.
        treeline.treeObj = treeLine;
        treeline.deadRadius = 1f;
        treeline.playSpeed = 1f;
        return root;
    }

    static SwipeCheck LaneSwipe(string name, Transform parent, SwipeCheck.SwipeDirection direction, SwipeMovement movement)
    {
        // Each lane swipe reports its completion to SwipeMovement through a persistent call to
        // "SwipeEnd". Left and right differ only in direction.
        SwipeCheck swipe = Scene.Make(name, parent).AddComponent<SwipeCheck>();
        swipe.direction = direction;
        swipe.OnSwipeComplete.AddPersistentCall(movement, "SwipeEnd");
        return swipe;
    }

    static GameObject Arrow(string name, Transform parent)
    {
        // Each arrow is a sprite with a glow sprite beneath it.
        GameObject arrow = Scene.Make(name, parent);
        arrow.AddComponent<SpriteRenderer>();
        Scene.Make("Glow", arrow.transform).AddComponent<SpriteRenderer>();
        return arrow;
    }
}
