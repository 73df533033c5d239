using UnityEngine;

public class PreyGemUIUpdater : MonoBehaviour {

    public UI_Object[] gems;

    public SpriteRenderer fire_sigil;
    public SpriteRenderer water_sigil;
    public SpriteRenderer earth_sigil;
    public SpriteRenderer air_sigil;

    public Color baseColor;
    public Color blackOut;
    public void SetGemStats(bool showGems = false, float fire_val = 0f, float water_val = 0f, float earth_val = 0f, float air_val = 0f)
    {
        if (showGems)
        {

            // 47 becomes 40, giving 0.4 and a _Level of 0.6; values of 100 and above give 0 or
            // less.
            float fire_percent = (fire_val - (fire_val % 10f)) / 100f;
            fire_sigil.material.SetFloat("_Level", (1 - fire_percent));

            float water_percent = (water_val - (water_val % 10f)) / 100f;
            water_sigil.material.SetFloat("_Level", (1 - water_percent));

            float earth_percent = (earth_val - (earth_val % 10f)) / 100f;
            earth_sigil.material.SetFloat("_Level", (1 - earth_percent));

            float air_percent = (air_val - (air_val % 10f)) / 100f;
            air_sigil.material.SetFloat("_Level", (1 - air_percent));

            foreach (UI_Object g in gems)
            {
                g.toColor = baseColor;
                // fromColor is the same colour with alpha 0, so the gems fade in from transparent.
                g.fromColor = baseColor * new Color(1f,1f,1f,0f);
            }

            return;
        }


        fire_sigil.material.SetFloat("_Level", 1);
        water_sigil.material.SetFloat("_Level", 1);
        earth_sigil.material.SetFloat("_Level", 1);
        air_sigil.material.SetFloat("_Level", 1);

        foreach(UI_Object g in gems)
        {
            g.toColor = blackOut;
            g.fromColor = blackOut * new Color(1f, 1f, 1f, 0f);
        }
        return;
    }
}
