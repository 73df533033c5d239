// The labyrinth and the intro sigils: the labyrinth's event prefab with its room backgrounds and its
// music, and the sigil sequence that the story's opening shows, as their prefab files would hold them.
using UnityEngine;

public static class LabyrinthScreens
{
    const string Valley = "Backgrounds/Labyrinths/HeartboneValley/";

    public static void Register()
    {
        EngineHost.RegisterPrefab(Valley + "heartbonevalley", BuildLabyrinth);
        EngineHost.RegisterPrefab(Valley + "valley_mouth", () => Room("valley_mouth", "path_north", "North, to the bone hollow", "path_east", "East, to the spring", "path_south", "South, out of the valley"));
        EngineHost.RegisterPrefab(Valley + "bone_hollow", BuildBoneHollow);
        EngineHost.RegisterPrefab(Valley + "still_spring", () => Room("still_spring", "path_west", "West, to the valley mouth"));
        EngineHost.RegisterPrefab("Effects/Audio/LabyrinthMusic", () => Loop("LabyrinthMusic", "LAB_MUTE_MUSIC"));
        EngineHost.RegisterPrefab("Effects/Audio/LabyrinthAmbience", () => Loop("LabyrinthAmbience", "LAB_MUTE_AMB"));
        EngineHost.RegisterPrefab("Effects/Audio/LabyrinthStep", () => {
            GameObject go = Scene.Make("LabyrinthStep");
            go.AddComponent<FMODUnity.StudioEventEmitter>();
            DestroyAfterSeconds destroy = go.AddComponent<DestroyAfterSeconds>();
            destroy.destroy_after_seconds = true;
            destroy.seconds = 1f;
            return go;
        });
        EngineHost.RegisterPrefab("Backgrounds/Sigils/IntroSigils", BuildSigils);
    }

    /// <summary>The labyrinth event: LabyrinthManager takes its settings from labyrinth_data.xml by the object's name; entering it unlocks its gallery entry.</summary>
    static GameObject BuildLabyrinth()
    {
        GameObject root = Scene.Make("heartbonevalley");
        root.AddComponent<LabyrinthManager>();
        EventOptionStatInfluence seen = Scene.StartingStat("BG_LABYRINTHS_HEARTBONEVALLEY");
        root.AddComponent<SetGlobal>().globalInfluence = new[] { seen };
        // The valley's wind blows while its ambience is not muted.
        AudioTriggerOnAttribute wind = root.AddComponent<AudioTriggerOnAttribute>();
        wind.attributeTrigger = "LAB_MUTE_AMB";
        wind.checkEqual = true;
        wind.em = AudioEffectScreens.Emitter("Wind", root.transform);
        return root;
    }

    /// <summary>A room's background: LabyrinthBackground with a hidden piece for each path, whose "pathcollider" moves to the option's room.</summary>
    static GameObject Room(string name, params string[] piecesAndLabels)
    {
        GameObject root = Scene.Make(name);
        root.AddComponent<SpriteRenderer>();
        root.AddComponent<LabyrinthBackground>();
        for (int i = 0; i < piecesAndLabels.Length; i += 2)
        {
            GameObject piece = Scene.Make(piecesAndLabels[i], root.transform);
            piece.AddComponent<SpriteRenderer>();
            GameObject path = Scene.Make("pathcollider", piece.transform);
            path.transform.localPosition = new Vector3(-3f + 3f * (i / 2), -2f, 0f);
            path.AddComponent<BoxCollider2D>().size = new Vector2(2.5f, 0.6f);
            UI_Button button = path.AddComponent<UI_Button>();
            button.OnClick.AddPersistentCall(path.AddComponent<LabyrinthUISelect>(), "OnInvoke");
            Scene.Text("Label", path.transform, piecesAndLabels[i + 1]);
            piece.SetActive(false);
        }
        return root;
    }

    /// <summary>The bone hollow: a room with bones to look at, which tell of themselves and keep a way back below.</summary>
    static GameObject BuildBoneHollow()
    {
        GameObject root = Room("bone_hollow", "path_south", "South, to the valley mouth");
        GameObject bones = Scene.Make("Bones", root.transform);
        bones.transform.localPosition = new Vector3(2f, 0f, 0f);
        bones.AddComponent<BoxCollider2D>();
        LabyrinthElement element = bones.AddComponent<LabyrinthElement>();
        element.message = "The bones are picked clean. Whatever fed here was large, and not long ago.";
        element.goBack = true;
        element.returnMessage = new MessageManager.MessageType("Step back from the bones and choose a path.", is_option: true);
        Scene.Text("Label", bones.transform, "Old bones");
        return root;
    }

    /// <summary>A looping sound of the labyrinth: its FMOD parameters follow the mute and room attributes.</summary>
    static GameObject Loop(string name, string muteAttribute)
    {
        GameObject go = Scene.Make(name);
        go.AddComponent<FMODUnity.StudioEventEmitter>();
        go.AddComponent<AudioEffect>().paramName = muteAttribute;
        go.AddComponent<AudioEffect>().paramName = "LABYRINTH_ROOM";
        return go;
    }

    /// <summary>The intro sigils: SigilSequenceController moves the sun and the earth by INTRO_SIGIL; the chosen one's clip blooms the bloom camera up and off.</summary>
    static GameObject BuildSigils()
    {
        GameObject root = Scene.Make("IntroSigils");
        Animator animator = root.AddComponent<Animator>();
        BloomAdjustment bloom = root.AddComponent<BloomAdjustment>();
        bloom.upSpeed = 1f;
        // The signs' hum sweeps one way and back while they hang above the ridge.
        MandalaAudioSpinner hum = root.AddComponent<MandalaAudioSpinner>();
        hum.paramName = "Spin";
        hum.em = root.AddComponent<FMODUnity.StudioEventEmitter>();
        bloom.downSpeed = 1f;
        bloom.fade_curve1 = Scene.Curve(1.5f);
        bloom.fade_curve2 = Scene.Curve(1.5f);
        foreach (string choice in new[] { "Sun", "Earth" })
        {
            EngineHost.AddAnimatorTransition(animator, "ShouldPlay" + choice, choice);
            EngineHost.AddAnimationEvent(animator, "BloomItUpEvent", 0f, choice);
            EngineHost.AddAnimationEvent(animator, "BloomItDown", 1f, choice);
            EngineHost.AddAnimationEvent(animator, "BloomItOff", 2f, choice);
        }
        SigilSequenceController sequence = root.AddComponent<SigilSequenceController>();
        sequence.flagName = "INTRO_SIGIL";
        sequence.speed = 2f;
        sequence.sunPos = new Vector3(-3f, 2f, 0f);
        sequence.earthPos = new Vector3(3f, 2f, 0f);
        sequence.centerPos = new Vector3(0f, 1.5f, 0f);
        sequence.scaleTo = new Vector3(0.6f, 0.6f, 1f);
        sequence.scaleBigger = 2f;
        sequence.sun = Sigil("Sun", root.transform, new Vector3(-1f, 3f, 0f)).gameObject;
        sequence.earth = Sigil("Earth", root.transform, new Vector3(1f, 3f, 0f)).gameObject;

        SigilEnterIntro ring = Sigil("Ring", root.transform, Vector3.zero);
        ring.gameObject.AddComponent<SigilDraw>();
        ring.gameObject.AddComponent<SigilColorChange>().rate = 0.5f;
        SigilBloomFade glow = Sigil("Glow", root.transform, Vector3.zero).gameObject.AddComponent<SigilBloomFade>();
        glow.GetComponent<Renderer>().material.SetFloat("_Bloom", 1f);
        glow.fadeSpeed = 0.5f;
        // The glow's rays wheel slowly, gathering speed.
        GameObject rays = Scene.Make("Rays", glow.transform);
        rays.AddComponent<SpriteRenderer>();
        ObjectRotate wheel = rays.AddComponent<ObjectRotate>();
        wheel.rotationSpeed = 10f;
        wheel.accelerateSpeed = true;
        SigilPainSpawner pain = Sigil("Pain", root.transform, Vector3.zero).gameObject.AddComponent<SigilPainSpawner>();
        SigilEnterIntro painSigil = Sigil("PainSigil", null, Vector3.zero);
        painSigil.gameObject.AddComponent<SigilPainRemover>().timeOnScreen = 2f;
        pain.painToSpawn = new[] { painSigil.gameObject };
        pain.frequencyMin = 1f;
        pain.frequencyMax = 2f;

        GameObject smear = Scene.Make("Smear", root.transform);
        smear.AddComponent<MeshRenderer>();
        smear.AddComponent<SigilEnterIntro>().drawOut = 1f;
        SmearMaskController mask = smear.AddComponent<SmearMaskController>();
        mask.smearTexture = new Sprite();
        mask.effectMask = new Sprite();
        mask.on = true;
        return root;
    }

    static SigilEnterIntro Sigil(string name, Transform parent, Vector3 position)
    {
        GameObject go = Scene.Make(name, parent);
        go.transform.localPosition = position;
        go.AddComponent<SpriteRenderer>();
        SigilEnterIntro intro = go.AddComponent<SigilEnterIntro>();
        intro.drawSpeed = 1f;
        intro.drawOut = 1f;
        return intro;
    }
}
