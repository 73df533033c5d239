// The effect prefabs that only draw (Effects/...), which the story's text starts with <effect NAME>,
// built as the prefab files would hold them: only the objects, components and inspector fields their
// code reads. Each is tagged "TemporaryEffect", so the next event's start clears it away. Art stays blank.
using UnityEngine;

public static class VisualEffectScreens
{
    public static void Register()
    {
        EngineHost.RegisterPrefab("Effects/Ripple", BuildRipple);
        EngineHost.RegisterPrefab("Effects/HueShift", BuildHueShift);
        EngineHost.RegisterPrefab("Effects/Dissolve", BuildDissolve);
    }

    /// <summary>An effect whose material RenderedImageEffect puts on the camera of the tag while it lasts.</summary>
    static GameObject CameraEffect(string name, string material, string cameraTag)
    {
        GameObject go = Scene.Make(name, null, "TemporaryEffect");
        RenderedImageEffect image = go.AddComponent<RenderedImageEffect>();
        image.EffectMaterial = new Material();
        image.EffectMaterial.name = material;
        image.camName = cameraTag;
        image.initOnly = true;
        return go;
    }

    /// <summary>Effects/Ripple: the screen ripples, swelling as the effect begins.</summary>
    static GameObject BuildRipple()
    {
        GameObject go = CameraEffect("Ripple", "RippleMaterial", "MainCamera");
        RippleController ripple = go.AddComponent<RippleController>();
        ripple.speed = 1f;
        RippleTransition swell = go.AddComponent<RippleTransition>();
        swell.on = true;
        swell.loop = false;
        swell.duration = 2f;
        swell.height = AnimationCurve.Linear(0f, 0f, 1f, 0.05f);
        swell.animateHeight = true;
        return go;
    }

    /// <summary>Effects/HueShift: the colours above the scroll wheel through the hues.</summary>
    static GameObject BuildHueShift()
    {
        GameObject go = CameraEffect("HueShift", "HSBMaterial", "AboveScrollCamera");
        go.AddComponent<HueShiftController>().rate = 0.2f;
        return go;
    }

    /// <summary>Effects/Dissolve: an image dissolving away into its noise, among the intro's sigils.</summary>
    static GameObject BuildDissolve()
    {
        GameObject go = Scene.Make("Dissolve", null, "TemporaryEffect");
        go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Effects/Dissolve/Image");
        DissolveEffectController dissolve = go.AddComponent<DissolveEffectController>();
        dissolve.dissolveTexture = Resources.Load<Texture2D>("Effects/Dissolve/Noise");
        dissolve.animated = true;
        dissolve.duration = 2f;
        dissolve.randomDelayMin = dissolve.randomDelayMax = 10f;
        // It dissolves among the signs of the sky.
        go.AddComponent<ParentToObject>().gameObjectPathName = "IntroSigils(Clone)";
        return go;
    }
}
