/*
 * Maps a player attribute to a 0 to 1 percentage between min and max. That percentage colours
 * whichever renderer is present and drives float properties on its material. UpdatePercentage runs
 * when the attribute changes: it moves the previous percentage into oldPerc and restarts the
 * animation fractions. Update then lerps from oldPerc to perc over the animation time, evaluates
 * the curves and writes the results every frame. The colour target is picked in a fixed order:
 * UI_Object first, then SpriteMeshInstance, then SpriteRenderer.
 */
using UnityEngine;
using Anima2D;

//Apply a sprite effect dependent on a player attribute percentage
public class AttributeSpriteController : MonoBehaviour
{

    [Header("PlayerAttribute To Use")]
    public string playerAttributeToUse;
    public float min = 0f;
    public float max = 0f;

    /// <summary>
    /// Decides perc when the attribute falls outside min to max.
    /// </summary>
    public enum OutOfBoundsBehaviour
    {
        UseMin,
        UseMax,
        DoNothing,
        Clamp
    }
    public OutOfBoundsBehaviour outOfBoundsBehaviour = OutOfBoundsBehaviour.UseMin;

    public bool animateColorChange;
    /// <summary>
    /// Progress from 0 to 1 of the colour transition from oldPerc to perc; UpdatePercentage resets
    /// it to 0.
    /// </summary>
    float colorAnimPerc = 0f;
    public float colorAnimationTime = 1f;

    [Header("Effects")]
    public Gradient colorGradient = null;
    public AnimationCurve colorCurve = AnimationCurve.Linear(0, 0, 1, 1);
    public bool alphaOnly;
    public MaterialPropertyShift[] materialPropertyEffects;

    private UI_Object ui_object;
    private SpriteRenderer sr;

    //Material script effects | https://docs.unity3d.com/ScriptReference/Material.html
    //https://stackoverflow.com/questions/35300910/change-the-properties-of-a-material-in-a-shader?rq=1
    public bool useMaterial;
    private SpriteMeshInstance sm;
    private Material material;

    private float cached_value;
    private float perc, oldPerc;

    void Start () {
        ui_object = GetComponent<UI_Object>();
        sr = GetComponent<SpriteRenderer>();
        sm = GetComponent<SpriteMeshInstance>();

        if (sr != null)
        {   //https://docs.unity3d.com/ScriptReference/Material-instantiatedMaterial.html
            // Reading .material gives this renderer its own material instance, so colour and
            // property edits don't reach other renderers that share the asset.
            material = sr.material;
        }

        cached_value = PlayerAttributes.Instance.GetAttribute(playerAttributeToUse);
    UpdatePercentage();
    }

    private void Update()
    {
        // Only a changed value recomputes the percentage and restarts the transitions.
        float a = PlayerAttributes.Instance.GetAttribute(playerAttributeToUse);
        if (a != cached_value) {
            cached_value = a;

            UpdatePercentage();
        }

        //update color
        if (animateColorChange && (colorAnimPerc < 1f) && (colorAnimationTime > 0))
        {
            // The fraction can pass 1 by one frame's step; Mathf.Lerp clamps it.
            colorAnimPerc += Time.deltaTime / colorAnimationTime;
        } else
        {
            // With animation off, or a colorAnimationTime that isn't positive, the colour snaps
            // straight to perc.
            colorAnimPerc = 1f;
        }

        // The percentage is reshaped by colorCurve before it is looked up in the gradient.
        Color col = colorGradient.Evaluate(colorCurve.Evaluate(Mathf.Lerp(oldPerc, perc, colorAnimPerc)));

        if (ui_object)
        {
            if (alphaOnly)
            {
                // alphaOnly keeps the target's current RGB and replaces only its alpha; the same
                // pattern repeats for each target.
                ui_object.toColor = new Color(ui_object.toColor.r, ui_object.toColor.g, ui_object.toColor.b, col.a);
            }
            else
            {
                ui_object.toColor = col;
            }
        } else if (sm)
        {
            if (alphaOnly)
            {
                sm.color = new Color(sm.color.r, sm.color.g, sm.color.b, col.a);
            }
            else
            {
                sm.color = col;
            }
        } else if (sr != null)
        {
            if (alphaOnly)
            {
                if (!useMaterial) sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, col.a);
                else
                {
                    Color matColor = material.color;
                    material.color = new Color(matColor.r, matColor.g, matColor.b, col.a);
                }
            }
            else
            {
                if (!useMaterial) sr.color = col;
                else material.color = col;
            }
        }


        //update material opacities
        foreach (var eff in materialPropertyEffects)
        {
            //update material, using the same %
            if (eff.animatePropertyChange && (eff.propertyAnimPerc < 1f) && (eff.propertyAnimationTime > 0))
            {
                eff.propertyAnimPerc += Time.deltaTime / eff.propertyAnimationTime;
            }
            else
            {
                eff.propertyAnimPerc = 1f;
            }

            // Each effect uses the same oldPerc to perc span as the colour, but with its own
            // timing and curve.
            float val = eff.materialChangeCurve.Evaluate(Mathf.Lerp(oldPerc, perc, eff.propertyAnimPerc));

            material.SetFloat(eff.matProperty, val);
        }
    }
    
    public void UpdatePercentage()
    {

        // Keeps the older value so DoNothing can undo the shift below and leave both percentages
        // as they were.
        float prevOldPerc = oldPerc;
        oldPerc = perc;
        perc = 0f;

        // For example, with min 0 and max 10, a value of 12 gives 1 under Clamp or UseMax and 0
        // under UseMin.
        if (cached_value < min || cached_value > max)
        {
            if (outOfBoundsBehaviour == OutOfBoundsBehaviour.UseMax)
            {
                perc = 1f;
            }
            else if (outOfBoundsBehaviour == OutOfBoundsBehaviour.UseMin)
            {
                perc = 0f;
            }
            else if (outOfBoundsBehaviour == OutOfBoundsBehaviour.Clamp)
            {
                perc = Mathf.InverseLerp(min, max, Mathf.Clamp(cached_value, min, max));
            }
            else if (outOfBoundsBehaviour == OutOfBoundsBehaviour.DoNothing)
            {
                // Returns before the animation reset, so a transition already running continues
                // untouched.
                perc = oldPerc;
                oldPerc = prevOldPerc;
                return;
            }

        } else
        {
            // For example, min 0, max 10 and value 4 give 0.4.
            perc = Mathf.InverseLerp(min, max, cached_value);
        }

        //reset animation properties
        colorAnimPerc = 0;
        // Restarting every fraction at 0 makes the colour and all property transitions begin from
        // oldPerc together.
        foreach (var eff in materialPropertyEffects)
        {
            eff.propertyAnimPerc = 0f;
        }

    }

    /// <summary>
    /// Per-property settings plus that property's own animation progress, which Update and
    /// UpdatePercentage change at runtime.
    /// </summary>
    [System.Serializable]
    public class MaterialPropertyShift
    {
        public string matProperty;
        public AnimationCurve materialChangeCurve;
        public bool animatePropertyChange;
        public float propertyAnimPerc;
        public float propertyAnimationTime = 1f;
    }
}
