// The sound's effect prefabs (the spirit wood's storm and its thunder, the clearing of every sound effect,
// the sounds the scripts start as "Audio/" + a name) and the sound parts of the screens (the den's and the
// hunting grounds' ambience), built as the prefab files would hold them: only the objects, components and
// inspector fields their code reads. The storm and its thunder are tagged "Audio", which
// ClearAllAudioEffects clears.
using UnityEngine;

public static class AudioEffectScreens
{
    public static void Register()
    {
        GameObject thunder = EngineHost.RegisterPrefab("Effects/SpiritWoodThunder", BuildThunder);
        EngineHost.RegisterPrefab("Effects/SpiritWoodStorm", () => BuildStorm(thunder));
        EngineHost.RegisterPrefab("Effects/ClearAllAudioEffects", () => Scene.WithScript("ClearAllAudioEffects", typeof(ClearAllAudioEffects)));
        // The sounds that the scripts start as "Audio/" + a name: the stalking's heartbeat, the chase's
        // footsteps and music (which follow its intensity and its end), the combat's blast, the gems' click.
        EngineHost.RegisterPrefab("Effects/Audio/Heartbeat", () => Emitter("Heartbeat", null).gameObject);
        EngineHost.RegisterPrefab("Effects/Audio/ChaseFootsteps", () => Follows(Emitter("ChaseFootsteps", null), "CHASE_INTENSITY"));
        EngineHost.RegisterPrefab("Effects/Audio/ChaseMusic", () => Follows(Emitter("ChaseMusic", null), "CHASE_INTENSITY", "CHASE_END"));
        EngineHost.RegisterPrefab("Effects/Audio/CombatExplode", () => OneShot("CombatExplode"));
        EngineHost.RegisterPrefab("Effects/Audio/UI_GemClick", () => OneShot("UI_GemClick"));
        // The HUD's crack and boost as the player's health state worsens or mends.
        EngineHost.RegisterPrefab("Effects/Audio/HealthCrack", () => OneShot("HealthCrack"));
        EngineHost.RegisterPrefab("Effects/Audio/HealthBoost", () => OneShot("HealthBoost"));
    }

    internal static FMODUnity.StudioEventEmitter Emitter(string name, Transform parent)
    {
        return Scene.Make(name, parent).AddComponent<FMODUnity.StudioEventEmitter>();
    }

    /// <summary>An emitter whose FMOD parameters follow the player's attributes of those names.</summary>
    static GameObject Follows(FMODUnity.StudioEventEmitter emitter, params string[] attributes)
    {
        foreach (string attribute in attributes) emitter.gameObject.AddComponent<AudioEffect>().paramName = attribute;
        return emitter.gameObject;
    }

    /// <summary>A sound played once, gone when it has sounded.</summary>
    static GameObject OneShot(string name)
    {
        GameObject go = Emitter(name, null).gameObject;
        DestroyAfterSeconds destroy = go.AddComponent<DestroyAfterSeconds>();
        destroy.destroy_after_seconds = true;
        destroy.prevent_transition = false;
        destroy.seconds = 1f;
        return go;
    }

    static AudioClip Clip(string name) { return Resources.Load<AudioClip>("Audio/" + name); }

    /// <summary>A flash of lightning as loud as its thunder; it goes when the thunder has rolled.</summary>
    static GameObject BuildThunder()
    {
        GameObject go = Scene.Make("SpiritWoodThunder", null, "Audio");
        go.AddComponent<SpriteRenderer>();
        SpiritWoodThunderController flash = go.AddComponent<SpiritWoodThunderController>();
        flash.thunder = Emitter("Thunder", go.transform);
        flash.cutoffThreshold = 0.5f;
        DestroyAfterSeconds destroy = go.AddComponent<DestroyAfterSeconds>();
        destroy.destroy_after_seconds = true;
        destroy.seconds = 4f;
        return go;
    }

    /// <summary>The storm: a thunder now and then, until the sound effects are cleared.</summary>
    static GameObject BuildStorm(GameObject thunder)
    {
        GameObject go = Scene.Make("SpiritWoodStorm", null, "Audio");
        InstantiatePrefab spawn = go.AddComponent<InstantiatePrefab>();
        spawn.prefab = thunder;
        DelayRandomizer delay = go.AddComponent<DelayRandomizer>();
        delay.minDelayTime = 3f;
        delay.maxDelayTime = 8f;
        delay.onDelay.AddPersistentCall(spawn, "BeginInstantiate", 0f);
        return go;
    }

    /// <summary>The den's ambience while the lair is up: a looping bed and now and then a sound over it.</summary>
    internal static void DenAmbience(GameObject lair)
    {
        Audio_Ambience ambience = lair.AddComponent<Audio_Ambience>();
        ambience.Wait_min = 2f;
        ambience.Wait_max = 6f;
        ambience.ambBase = new Audio_Ambience.ambiBase { name = Clip("Amb_Den"), vol = 0.8f, fadeIn = 1f, fadeOut = 1f };
        ambience.oneShots = new[] { new Audio_Ambience.AmbOneShot { name = Clip("Amb_Den_Drip"), vol_Min = 0.4f, vol_Max = 0.8f, pan_min = -0.5f, pan_max = 0.5f, pitch_min = 0.9f, pitch_max = 1.1f } };
    }

    /// <summary>The heartbeat in the den: each second, while the player is hurt, it beats.</summary>
    internal static void Heartbeat(GameObject lair)
    {
        FunctionTrigger trigger = lair.AddComponent<FunctionTrigger>();
        trigger.period = 1f;
        trigger.onStart = true;
        FunctionTrigger.FunctionTriggerPair hurt = new FunctionTrigger.FunctionTriggerPair();
        hurt.key = "hurt";
        hurt.trigger = "DAMAGE";
        hurt.triggerComparison = FunctionTrigger.Operation.Greater;
        hurt.repeatable = true;
        hurt.function = new UnityEngine.Events.UnityEvent();
        hurt.function.AddPersistentCall(Emitter("Heartbeat", lair.transform), "Play");
        trigger.functionList = new[] { hurt };
    }

    /// <summary>A hunting ground's ambience while it is up: a looping bed and now and then a call over it.</summary>
    internal static void GroundAmbience(GameObject ground)
    {
        AmbientAudioPlayer ambience = ground.AddComponent<AmbientAudioPlayer>();
        ambience.waitMin = 2f;
        ambience.waitMax = 6f;
        ambience.ambbase = new AmbientAudioPlayer.AmbientBase { soundname = Clip("Amb_" + ground.name), volume = 0.8f, fade_in_time = 1f, fade_out_time = 1f };
        ambience.oneShots = new[] { new AmbientAudioPlayer.AmbientOneShot { soundname = Clip("Amb_Birdcall"), volume_min = 0.4f, volume_max = 0.8f, pan_min = -1f, pan_max = 1f, pitch_min = 0.9f, pitch_max = 1.1f } };
    }
}
