// The effects that only draw and that no screen holds: effect prefabs (Effects/..., started by FXManager
// from events and the console's `effect NAME`), and the prey's mastery texts that an editor's item reads.
// Art stays blank; each script gets the components and fields its code reads.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class EffectsScreens
{
    /// <summary>The effect prefabs registered here, by the name FXManager.StartEffect takes.</summary>
    public static readonly List<string> Names = new List<string>();

    /// <summary>An effect prefab: an object with a sprite to draw on, which the builder fills.</summary>
    static void Effect(string name, Action<GameObject> build)
    {
        Names.Add(name);
        EngineHost.RegisterPrefab("Effects/" + name, () => {
            GameObject go = Scene.Make(name);
            go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Effects/" + name);
            build(go);
            return go;
        });
    }

    public static void Register()
    {
        // Something that stays with the camera.
        Effect("AttachToCamera", go => {
            ParentToObject attach = go.AddComponent<ParentToObject>();
            attach.gameObjectPathName = "Main Camera";
            attach.setLocation = true;
            attach.localLocation = new Vector3(0f, 0f, 10f);
        });
        // Particles that run along the edge of the collider.
        Effect("ParticleOutline", go => {
            go.AddComponent<BoxCollider2D>().size = new Vector2(2f, 1f);
            ParticleOutline outline = go.AddComponent<ParticleOutline>();
            outline.lr = go.AddComponent<LineRenderer>();
            outline.particles = Scene.Make("Particles", go.transform);
            outline.particles.AddComponent<ParticleSystem>();
            outline.particle_speed = 1f;
            outline.move_threshold = 0.1f;
        });
        Effect("FrameAnimation", go => {
            FrameAnimator frames = go.AddComponent<FrameAnimator>();
            frames.animations = new List<FrameAnimator.AnimationFrames> {
                new FrameAnimator.AnimationFrames("Idle", new List<Sprite> { Resources.Load<Sprite>("Frames/Idle1"), Resources.Load<Sprite>("Frames/Idle2") }) };
        });
        Effect("SpriteMask", go => {
            go.AddComponent<SpriteMask>();
            go.AddComponent<SpriteMaskController>();
        });
        // The text of a prey's mastery, which the editor's "Get Mastery Poems from Resources" reads.
        foreach (string prey in new[] { "treetail", "reedhopper", "stonehide" })
            EngineHost.RegisterPrefab(ResourceCalls.MasteryText(prey), () => {
                GameObject go = Scene.Make(prey + "_MASTERY");
                go.AddComponent<TextData>().text = "The " + prey + " knows you now, as you know it.";
                return go;
            });
    }
}
