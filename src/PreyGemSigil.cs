/*
 * Drives a sigil sprite's shader fill from an elemental stat. ForceUpdate sets the material's
 * "_Level" to 1 minus a value out of 100, taken from staticNumber or from the FIRE, WATER, EARTH
 * or AIR field of the nearest PreyInformation above it; Start runs it once, and callers rerun it
 * when the stats change.
 */
using UnityEngine;

public class PreyGemSigil : MonoBehaviour
{
    public string statName;
    public SpriteRenderer sp;
    private Material sigilMat;
    public bool useStaticNumber;
    public int staticNumber;

    void Start()
    {
        ForceUpdate();
    }

    public void ForceUpdate()
    {
        // Unity's renderer material property yields this renderer's own material instance, so the
        // fill changes only this sprite.
        sigilMat = sp.material;
        PreyInformation info = GetComponentInParent<PreyInformation>();
        float val = 0;
        //Before anything, check this.
        if (useStaticNumber)
        {
            // Example: 75 gives _Level 0.25. Without a PreyInformation or with an unknown
            // statName, the material is left unchanged.
            val = staticNumber / 100f;
            sigilMat.SetFloat("_Level", 1 - val);
            return;
        }

        if (info != null)
        {
            switch (statName)
            {
                case "FIRE":
                    val = info.fire / 100f;
                    sigilMat.SetFloat("_Level", 1 - val);
                    break;
                case "WATER":
                    val = info.water / 100f;
                    sigilMat.SetFloat("_Level", 1 - val);
                    break;
                case "EARTH":
                    val = info.earth / 100f;
                    sigilMat.SetFloat("_Level", 1 - val);
                    break;
                case "AIR":
                    val = info.air / 100f;
                    sigilMat.SetFloat("_Level", 1 - val);
                    break;
                default:
                    break;
            }
        }
    }
}
