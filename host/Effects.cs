// The effects that only draw or animate: effect prefabs (Effects/..., started by
// FXManager from events and the console's `effect NAME`). Art and
// sounds stay blank; each script gets the components and fields its code reads.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class EffectsScreens
{
    /// <summary>The effect prefabs registered here, by the name FXManager.StartEffect takes.</summary>
    public static readonly List<string> Names = new List<string>();

    /// <summary>An effect prefab: an object (with a sprite to draw on, where it draws) that the builder fills.</summary>
    static void Effect(string name, bool sprite, Action<GameObject> build)
    {
        Names.Add(name);
        EngineHost.RegisterPrefab("Effects/" + name, () => {
            GameObject go = Scene.Make(name.Substring(name.LastIndexOf('/') + 1));
            if (sprite) go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Effects/" + name);
            build(go);
            return go;
        });
    }

    public static void Register()
    {
        RegisterLightAndShine();
        RegisterMotion();
        RegisterSprites();
        RegisterTriggers();
        RegisterAttributeDisplays();
    }

    /// <summary>What shows the player's state: the motes that follow an attribute, and the text of a prey's
    /// mastery that the editor's "Get Mastery Poems from Resources" reads (Prey/NAME/NAME_MASTERY).</summary>
    static void RegisterAttributeDisplays()
    {
        Effect("HatchMotes", false, go => {
            ApplyAttributeToParticleMoteHatch hatch = go.AddComponent<ApplyAttributeToParticleMoteHatch>();
            hatch.statToInfluence = "FIRE";
            hatch.mul = 2f;
            hatch.moteMult = 0.5f;
            hatch.trails = Scene.Make("Trails", go.transform).AddComponent<ParticleSystem>();
            hatch.motes = Scene.Make("Motes", go.transform).AddComponent<ParticleSystem>();
        });
        foreach (string prey in new[] { "treetail", "reedhopper", "stonehide" })
            EngineHost.RegisterPrefab(ResourceCalls.MasteryText(prey), () => {
                GameObject go = Scene.Make(prey + "_MASTERY");
                go.AddComponent<TextData>().text = "The " + prey + " knows you now, as you know it.";
                return go;
            });
    }

    /// <summary>Effects that act on a schedule or on the player's attributes.</summary>
    static void RegisterTriggers()
    {
        // Something that stays with the camera.
        Effect("AttachToCamera", true, go => {
            ParentToObject attach = go.AddComponent<ParentToObject>();
            attach.gameObjectPathName = "Main Camera";
            attach.setLocation = true;
            attach.localLocation = new Vector3(0f, 0f, 10f);
        });
    }

    static void RegisterLightAndShine()
    {
        Effect("LightFlicker", true, go => go.AddComponent<LightFlickerCurve>().fade_curve = Scene.Curve(1f));
        Effect("RecolorMask", true, go => {
            RecolorMaskController recolor = go.AddComponent<RecolorMaskController>();
            recolor.tex = Resources.Load<Texture2D>("Textures/RecolorMask");
            recolor.baseDuration = 1f;
        });
    }

    static void RegisterMotion()
    {
        Effect("LerpToPoint", true, go => {
            LerpToPoint lerp = go.AddComponent<LerpToPoint>();
            lerp.position = new Vector3(0f, 2f, 0f);
            lerp.duration = 1f;
        });
        Effect("LerpTransform", true, go => {
            LerpTransform lerp = go.AddComponent<LerpTransform>();
            lerp.localPosition = new Vector3(0f, 1f, 0f);
            lerp.deltaPosition = 1f;
            lerp.localScale = Vector3.one;
            lerp.deltaScale = 1f;
            lerp.deltaRotation = 1f;
        });
        Effect("ObjectShake", true, go => {
            ObjectShake shake = go.AddComponent<ObjectShake>();
            shake.positionDeltas = new[] { new Vector3(0.1f, 0f, 0f), new Vector3(-0.1f, 0.05f, 0f) };
            shake.scaleDeltas = new[] { Vector3.zero };
            shake.effectTime = 0.5f;
            shake.removewhendone = true;
        });
        Effect("ParticleOutline", false, go => {
            go.AddComponent<BoxCollider2D>().size = new Vector2(2f, 1f);
            ParticleOutline outline = go.AddComponent<ParticleOutline>();
            outline.lr = go.AddComponent<LineRenderer>();
            outline.particles = Scene.Make("Particles", go.transform);
            outline.particles.AddComponent<ParticleSystem>();
            outline.particle_speed = 1f;
        });
        Effect("ParticleTrigger", false, go => {
            ParticleTrigger trigger = go.AddComponent<ParticleTrigger>();
            trigger.playerAttribute = "PARTICLES";
            trigger.maxRateOverTime = 10f;
            trigger.changeTime = 1f;
            trigger.lerpCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            Scene.Make("Particles", go.transform).AddComponent<ParticleSystem>();
        });
    }

    static void RegisterSprites()
    {
        Effect("FrameAnimation", true, go => {
            FrameAnimator frames = go.AddComponent<FrameAnimator>();
            frames.animations = new List<FrameAnimator.AnimationFrames> {
                new FrameAnimator.AnimationFrames("Idle", new List<Sprite> { Resources.Load<Sprite>("Frames/Idle1"), Resources.Load<Sprite>("Frames/Idle2") }) };
        });
        Effect("SpriteCrossfade", false, go => {
            SpriteCrossfade crossfade = go.AddComponent<SpriteCrossfade>();
            crossfade.fadeTime = 1f;
            crossfade.allSprites = new[] { Keyed(go, "Day", 1f), Keyed(go, "Night", 0f) };
        });
        Effect("SpriteMask", true, go => {
            go.AddComponent<SpriteMask>();
            go.AddComponent<SpriteMaskController>();
        });
    }

    static SpriteCrossfade.KeyedSprite Keyed(GameObject parent, string key, float alpha)
    {
        SpriteCrossfade.KeyedSprite keyed = new SpriteCrossfade.KeyedSprite();
        keyed.key = key;
        keyed.spriteObject = Scene.Make(key, parent.transform);
        keyed.spriteObject.AddComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, alpha);
        return keyed;
    }
}
