/*
 * Keeps the health and energy HUD in step with PlayerAttributes each frame. HEALTH is compared
 * with RAW_EARTH as the maximum: health decides a DEATHS_DOOR flag, one of four health bands, and
 * whether the full-health effects are shown. A band change applies status effects, may play a
 * sound, and swaps textures and gem tints behind a flash in SwapHealthUI. The energy bar's shader
 * gets an eased level, a pulsing warning colour at low energy, and an edge preview of a pending
 * change set through ShowChangeInEnergy. While the displayed energy is still moving, the component
 * holds an FXManager effect slot.
 */
using UnityEngine;
using System.Collections;

public class HealthAndEnergy : MonoBehaviour {

    public GameObject healthEffects;
    public SpriteRenderer flash_object;
    public SpriteRenderer flash_object_2;
    public AnimationCurve flash_curve;
    public GameObject[] health_textures;
    public Color[] health_colors;
    public GameObject[] gems;

    public GameObject energy_bar;
    public float color_rate;
    public float energy_rate;
    public float fade_rate;

    public Color energy_delta_negative_color;
    public Color energy_delta_negative_tint;
    public Color energy_delta_positive_color;
    /// <summary>
    /// Applied to the edge when the previewed delta is positive.
    /// </summary>
    public Color energy_delta_postive_tint;
    Color energy_bar_normal_color;
    public Color energy_bar_warning_color;
    float energy_warning_time;
    /// <summary>
    /// Starts true, so if energy begins above the limit, the first frame takes the leaving branch
    /// and schedules a fade back to the normal colour.
    /// </summary>
    bool energy_below_limit = true;
    float energy_warning_limit = 25;
    float energy_warning_duration = 1;

    SpriteRenderer energy_bar_renderer;

    float player_health;
    float player_earth;
    float player_energy;
    float current_energy;

    Color current_color;
    Color in_color;

    int current_health_level;

    float timeSinceChange;

    bool energy_changed;

    float energy_delta;
    float edge_width;

    // Use this for initialization
    void Start()
    {
        player_health = PlayerAttributes.Instance.GetAttribute("HEALTH");
        player_earth = PlayerAttributes.Instance.GetAttribute("RAW_EARTH");
        player_energy = PlayerAttributes.Instance.GetAttribute("ENERGY");
        current_energy = player_energy;
        // -1 is never a real band, so the first Update always sees a change.
        current_health_level = -1;

        energy_bar_renderer = energy_bar.GetComponent<SpriteRenderer>();
        energy_bar_normal_color = energy_bar_renderer.material.color;

        energy_delta = 0;

        // Four health textures are addressed by index here and by band later, so health_textures
        // needs at least four entries.
        health_textures[0].SetActive(false);
        health_textures[1].SetActive(false);
        health_textures[2].SetActive(false);
        health_textures[3].SetActive(false);
        flash_object.color = new Color(flash_object.color.r, flash_object.color.g, flash_object.color.b, 0);

        PlayerAttributes.Instance.SetAttribute("DEATHS_DOOR", 0);

        // While this stays 1, band changes play no sound, which covers the change forced on the
        // first frame.
        PlayerAttributes.Instance.SetAttribute("SUPPRESS_HEALTH_CHANGE", 1);
    }

    // Update is called once per frame
    void Update()
    {
        player_health = PlayerAttributes.Instance.GetAttribute("HEALTH");
        player_earth = PlayerAttributes.Instance.GetAttribute("RAW_EARTH");
        player_energy = PlayerAttributes.Instance.GetAttribute("ENERGY");

        if (player_health == player_earth)
        {
            healthEffects.SetActive(true);
        }
        else
        {
            healthEffects.SetActive(false);
        }


        // With RAW_EARTH 100, health 25 or lower sets the flag; the zero check stops a maximum of
        // 0 from triggering it.
        if (player_health <= player_earth * 0.25f && PlayerAttributes.Instance.GetAttribute("DEATHS_DOOR") == 0 && player_earth != 0)
        {
            PlayerAttributes.Instance.SetAttribute("DEATHS_DOOR", 1);
        }

        // At exactly 25% both tests pass in the same frame: the first sets the flag to 1 and this
        // one sets it back to 0, so the flag stays 0 there.
        if (player_health >= player_earth * 0.25f && PlayerAttributes.Instance.GetAttribute("DEATHS_DOOR") == 1 && player_earth != 0)
        {
            PlayerAttributes.Instance.SetAttribute("DEATHS_DOOR", 0);
        }

        int holding_health_level = -1;
        // With RAW_EARTH 100: 75 or more gives band 0, 50–74 gives 1, 25–49 gives 2, and anything
        // lower, including 0 or below, gives 3. With a maximum of 0, any health of 0 or more lands
        // in band 0.
        if (player_health >= player_earth * 0.75f)
        {
            holding_health_level = 0;
        }
        else if (player_health >= player_earth * 0.5f)
        {
            holding_health_level = 1;
        }
        else if (player_health >= player_earth * 0.25f)
        {
            holding_health_level = 2;
        }
        else if (player_health > 0)
        {
            holding_health_level = 3;
        }
        else if (player_health <= 0)
        {
            holding_health_level = 3;
        }

        if (holding_health_level != current_health_level)
        {
            if (PlayerAttributes.Instance.GetAttribute("SUPPRESS_HEALTH_CHANGE") == 0)
            {
                // A higher band means worse health, so a rise plays the crack sound and a fall
                // plays the boost sound.
                if (holding_health_level > current_health_level)
                {
                    Debug.Log("Health State Change Detected!");
                    Debug.Log("New: " + holding_health_level + " Old: " + current_health_level);
                    var o = Instantiate(Resources.Load("Effects/Audio/HealthCrack"));
                }
                else
                {
                    var o = Instantiate(Resources.Load("Effects/Audio/HealthBoost"));
                }

            }
            // HEALTH_CHANGE is 1 only around the tick call; it is reset straight after.
            PlayerAttributes.Instance.SetAttribute("HEALTH_CHANGE", 1);
            PlayerAttributes.Instance.statusEffects.ApplyEffectsOnTick("HEALTH_CHANGE");
            PlayerAttributes.Instance.SetAttribute("HEALTH_CHANGE", 0);

            switch (holding_health_level)
            {
                case 0:
                    PlayerAttributes.Instance.statusEffects.AddEffect("Healthy", "HEALTH_CHANGE", 1,string.Empty); //Above 75% health
                    break;
                case 1:
                    PlayerAttributes.Instance.statusEffects.AddEffect("Battered", "HEALTH_CHANGE", 1, string.Empty); //Above 50% health
                    break;
                case 2:
                    PlayerAttributes.Instance.statusEffects.AddEffect("Injured", "HEALTH_CHANGE", 1, string.Empty); //Above 25% health
                    break;
                case 3:
                    PlayerAttributes.Instance.statusEffects.AddEffect("Crippled", "HEALTH_CHANGE", 1, string.Empty); //Above 0% health
                    break;
                case -1:
                    holding_health_level = current_health_level;
                    break;
            }
            // Stored before the swap so SwapSpriteElements can tint the gems with the new band's
            // colour.
            in_color = health_colors[holding_health_level];

            if (gameObject.activeInHierarchy)
            {
                // The swap takes 1 / fade_rate seconds (fade_rate 2 gives 0.5 s); on an inactive
                // object no coroutine can start, so the sprites change immediately.
                StartCoroutine(SwapHealthUI(current_health_level, holding_health_level, 1 / fade_rate));
            }
            else
            {
                SwapSpriteElements(holding_health_level);
            }

            current_health_level = holding_health_level;
        }

        if (player_energy <= energy_warning_limit)
        {
            if (energy_below_limit)
            {
                // The bar pulses between normal and warning colours with a two-second cycle, since
                // PingPong of time over a one-second duration climbs for a second and falls for a
                // second.
                energy_bar_renderer.material.color = Color.Lerp(energy_bar_normal_color, energy_bar_warning_color, Mathf.PingPong(energy_warning_time / energy_warning_duration, 1));

            }
            else
            {
                energy_warning_time = 0;
                energy_below_limit = true;
            }
        }
        else
        {
            if (energy_below_limit)
            {
                // Mirrors the pulse phase into a fade back to normal: a phase of 0.3 starts the
                // fade at 0.7, so it reaches the normal colour after 0.3 s.
                energy_warning_time = energy_warning_duration - (energy_warning_time % energy_warning_duration);
                energy_below_limit = false;
            }
            else
            {
                energy_bar_renderer.material.color = Color.Lerp(energy_bar_warning_color, energy_bar_normal_color, energy_warning_time / energy_warning_duration);
            }
        }
        energy_warning_time += Time.deltaTime;

        float calculate_to_level;
        // A positive preview raises the target, clamped to 100: energy 60 with delta +30 aims at
        // 90, and with +50 at 100. A negative preview leaves the target at the current energy.
        if (energy_delta > 0)
        {
            calculate_to_level = player_energy + energy_delta;
            calculate_to_level = Mathf.Clamp(calculate_to_level, 0, 100);
        }
        else
        {
            calculate_to_level = player_energy;
        }
        // Each frame closes deltaTime × energy_rate of the gap, giving an eased approach.
        current_energy = Mathf.Lerp(current_energy, calculate_to_level, Time.deltaTime * energy_rate);

        float new_energy_delta = energy_delta;
        // The edge width covers only the part of the delta that fits: energy 20 with delta -30
        // gives 20, and energy 80 with +30 also gives 20, so both widths ease toward 0.2.
        if (energy_delta < 0 && -energy_delta > player_energy)
        {
            new_energy_delta = -player_energy;
        }
        else if (energy_delta > 0 && (energy_delta + player_energy) > 100)
        {
            new_energy_delta = 100 - player_energy;
        }
        edge_width = Mathf.Lerp(edge_width, Mathf.Abs(new_energy_delta) / 100, Time.deltaTime * energy_rate);

        Color color_delta = energy_delta > 0 ? energy_delta_positive_color : energy_delta_negative_color;
        Color tint_delta = energy_delta > 0 ? energy_delta_postive_tint : energy_delta_negative_tint;

        Color col = energy_bar_renderer.material.GetColor("_EdgeColour1");
        Color tint = energy_bar_renderer.material.GetColor("_EdgeTint1");
        // With no pending delta, the edge colours keep whatever they last reached.
        if (energy_delta != 0)
        {
            col = Color.Lerp(col, color_delta, Time.deltaTime * energy_rate);
            tint = Color.Lerp(tint, tint_delta, Time.deltaTime * energy_rate);
        }

        energy_bar_renderer.material.SetColor("_EdgeColour1", col);
        energy_bar_renderer.material.SetColor("_EdgeColour2", col);

        energy_bar_renderer.material.SetColor("_EdgeTint1", tint);
        energy_bar_renderer.material.SetColor("_EdgeTint2", tint);

        energy_bar_renderer.material.SetFloat("_Edges", edge_width);
        // Displayed energy 40 gives _Level 0.6, using the same 1-minus convention as the gem
        // materials.
        energy_bar_renderer.material.SetFloat("_Level", 1 - (current_energy * 0.01f));

        // A slot is taken only when no other holder is registered, and energy_changed makes sure
        // only a slot this component took is released, once the bar is within 0.1 of energy plus
        // delta.
        if(Mathf.Abs(current_energy - player_energy - energy_delta) > 0.1 && !energy_changed)
        {
            if (FXManager.Instance.effectHolders <= 0)
            {
                FXManager.Instance.effectHolders++;
                energy_changed = true;
            }
        }
        else if (Mathf.Abs(current_energy - player_energy - energy_delta) < 0.1 && energy_changed)
        {
            FXManager.Instance.effectHolders--;
            energy_changed = false;
        }
    }

    IEnumerator SwapHealthUI(int startState, int endState, float duration = 1)
    {
        float time = 0;
        float glow = 0;
        float perc = 0;
        // Phase one raises flash_object's alpha through flash_curve over half the duration, and
        // then sets the end value exactly.
        while (time < duration / 2)
        {
            perc = (time / (duration / 2));
            glow = Mathf.Lerp(0, 1, perc);
            flash_object.color = Color.Lerp(new Color(flash_object.color.r,flash_object.color.g,flash_object.color.b,0),new Color(flash_object.color.r, flash_object.color.g, flash_object.color.b, 1), flash_curve.Evaluate(glow));
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        glow = 1;
        flash_object.color = Color.Lerp(new Color(flash_object.color.r, flash_object.color.g, flash_object.color.b, 0), new Color(flash_object.color.r, flash_object.color.g, flash_object.color.b, 1), flash_curve.Evaluate(glow));

        time = 0;
        float secondaryDuration = 0.5f;
        // Phase two always lasts 0.5 s: flash_object_2 rises and falls with a peak at 0.25 s, and
        // the sprites are swapped on every frame after that midpoint, hidden by the flash.
        do
        {
            if (time > (secondaryDuration / 2))
            {
                SwapSpriteElements(endState);
            }
            perc = Mathf.PingPong((time / secondaryDuration) * 2, 1);
            glow = Mathf.Lerp(0, 1, perc);
            flash_object_2.color = Color.Lerp(new Color(flash_object_2.color.r, flash_object_2.color.g, flash_object_2.color.b, 0), new Color(flash_object_2.color.r, flash_object_2.color.g, flash_object_2.color.b, 1), glow);
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        } while (time < secondaryDuration);

        time = 0;
        // Phase three fades flash_object back out through the curve and ends at the curve's zero
        // point.
        while (time < duration / 2)
        {
            perc = (time / (duration / 2));
            glow = Mathf.Lerp(1, 0, perc);
            flash_object.color = Color.Lerp(new Color(flash_object.color.r, flash_object.color.g, flash_object.color.b, 0), new Color(flash_object.color.r, flash_object.color.g, flash_object.color.b, 1), flash_curve.Evaluate(glow));
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        glow = 0;
        flash_object.color = Color.Lerp(new Color(flash_object.color.r, flash_object.color.g, flash_object.color.b, 0), new Color(flash_object.color.r, flash_object.color.g, flash_object.color.b, 1), flash_curve.Evaluate(glow));

    }

    void SwapSpriteElements(int end)
    {
        foreach (GameObject tex in health_textures)
        {
            tex.SetActive(false);
        }
        // Only the texture for the given band stays visible, and every gem takes in_color.
        health_textures[end].SetActive(true);

        foreach (GameObject gem in gems)
        {
            gem.GetComponent<SpriteRenderer>().material.color = in_color;
        }
    }

    /// <summary>
    /// Inspector menu entry that previews an energy change, using the value stored in
    /// TEMP_ENERGY_DELTA_SIM.
    /// </summary>
    [ContextMenu("Simulatorrrrrr")]
    public void ShowChange()
    {
        float changeAmount = PlayerAttributes.Instance.GetAttribute("TEMP_ENERGY_DELTA_SIM");
        ShowChangeInEnergy(changeAmount);
    }

    public void ShowChangeInEnergy(float energyDelta)
    {
        // The preview stays until it is called again; passing 0 removes it.
        energy_delta = energyDelta;
        // handled in Update()
    }

    void LerpAllSpriteElements(GameObject parent, Color lerpTo)
    {
        var spriteRenderers = parent.GetComponentsInChildren<SpriteRenderer>();
        foreach (var spriteRenderer in spriteRenderers)
        {
            spriteRenderer.material.color = Color.Lerp(spriteRenderer.material.color, lerpTo, Mathf.Pow(timeSinceChange * fade_rate, 2));
        }
    }

    private void OnDisable()
    {
        // Snaps to the current band and clears both flashes, so an interrupted SwapHealthUI does
        // not leave a flash half-shown.
        SwapSpriteElements(current_health_level);
        flash_object.color = new Color(flash_object.color.r, flash_object.color.g, flash_object.color.b, 0);
        flash_object_2.color = new Color(flash_object_2.color.r, flash_object_2.color.g, flash_object_2.color.b, 0);
    }
}
