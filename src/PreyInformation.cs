/*
 * Holds one prey creature's stats, abilities and on-screen state for both the stalking view and
 * combat. Awake may fill the fields by id through PreyDataHolder, then sets health from earth,
 * turns "PASSIVE_" abilities into active ones, works out cognizant_state from size against the
 * player's SIZE, and creates the gem holder child if none is set. During a hunt, UpdateImage reads
 * PREY_DISTANCE and PREY_ALERTNESS from PlayerAttributes. It then either snaps the sprite's scale
 * and position or runs SwitchImages to cross-fade the background and the oblivious/suspicious
 * sprite groups. In combat, GetActualAttribute scales stats by health band, CalculateDamage
 * applies ability-based reductions and writes ENEMY_HP, and mouse clicks toggle the stat gem
 * display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PreyInformation : MonoBehaviour
{

    /// <summary>
    /// When not empty, Awake calls Load, which hands this id and this component to
    /// PreyDataHolder.Instance.SetPreyData to fill in the fields.
    /// </summary>
    public string load_from_id;

    public string prey_name;
    public string[] attack_pattern;
    /// <summary>
    /// Elemental stats. earth also sets the starting health in Awake, is the reference for the
    /// health bands in GetActualAttribute, and is compared with the player's FIRE in
    /// CalculateDamage.
    /// </summary>
    public float air, fire, water, earth;
    //The value before adding skills, this doesn't changed once initialised
    public float raw_earth;
    public int size;
    public string scent;
    public string mastery;
    public Sprite masterySprite;

    //The cognizant level of the prey
    public int prey_type;

    public int article;

    /// <summary>
    /// Overwritten from PREY_ALERTNESS on every UpdateImage; 1 shows the oblivious group and any
    /// other value shows the suspicious group.
    /// </summary>
    public int alertness;

    //The health of the creature, at the moment this is just equal to EARTH, but I've added health so there's flexibility
    //in how it varies.
    public int distance;
    /// <summary>
    /// Starts equal to earth in Awake and only drops by floored damage in CalculateDamage, with no
    /// lower clamp, so it can go negative.
    /// </summary>
    public float health;

    public float endCombatHealthRatio = 0f;

    /// <summary>
    /// Set by CalculateCognizance to 1, 2, 3 or 4. It is not reset first, so a prey_type outside 1
    /// to 3 keeps its current value unless COURAGE is active.
    /// </summary>
    public int cognizant_state;

    /// <summary>
    /// The two alternative sprite groups. Both are active during a cross-fade, and once a switch
    /// finishes only the one matching the alertness is left active.
    /// </summary>
    public GameObject suspicious;
    public GameObject oblivious;
    public SpriteRenderer suspAura;

    //Generic dialogue flags

    public bool stableStart;

    //combat dialogue flags

    public bool usesOpener;
    public string[] opener;
    public string[] actions;
    public float healthpercentfor2ndPhase;
    public string[] secondPhaseActions;

    //Alternate IDs are used for sprites etc to reduce the number of prey while still giving variation in animations

    public string alternate_location_id = "";

    //A prey can have a special action that it performs some time during combat, Trikis

    public List<string> Abilities = new List<string>();
    /// <summary>
    /// The subset of Abilities currently in effect. ActivateAbility only adds names already listed
    /// in Abilities and never adds a duplicate; CalculateDamage and CalculateCognizance read this
    /// list.
    /// </summary>
    public List<string> ActiveAbilities = new List<string>();

    //This is the image that is shown CLOSEST to the player
    public float combat_zoom_level = 4f;
    /// <summary>
    /// Multipliers on ogScale for distance 1, distance 2 and any other distance. The gem holder's
    /// scale is divided by the same factor so the gems keep their on-screen size while the prey
    /// zooms.
    /// </summary>
    public float immediate_zoom_level = 5f;
    public float near_zoom_level = 2f;
    public float far_zoom_level = 1f;

    /// <summary>
    /// Makes the first UpdateImage snap into place without fading, since there is no previous
    /// layout to fade from; cleared at the end of every UpdateImage.
    /// </summary>
    private bool first_run = true;

    public string summonedCreatureName = "";

    public CombatPosition combatLocation;

    public Vector2 ambushOffset = Vector2.zero;

    public string success_location = "";

    /// <summary>
    /// Toggled by ShowPreyGems and HidePreyGems and read by OnMouseDown. It is left unchanged when
    /// DISABLE_PREY_GEMS is 1.
    /// </summary>
    bool stat_gems_showing = false;
    /// <summary>
    /// If unassigned, Awake creates this from the "GemHolder" resource as a child of the prey.
    /// </summary>
    public GameObject stat_holder;
    /// <summary>
    /// The prey's local scale at Awake; the base that the distance zoom levels multiply.
    /// </summary>
    Vector3 ogScale;

    /// <summary>
    /// The gem holder's own scale at Awake; it is divided by the zoom level to cancel out the
    /// parent's scaling.
    /// </summary>
    Vector3 gemHolderScaleCache;
    Vector3 awakeScaleCache;

    /// <summary>
    /// The first assignment, while the cache is exactly Vector3.zero, stores the value as given.
    /// Later assignments multiply into it component-wise, so setting (2,2,1) onto a stored (1,1,1)
    /// gives (2,2,1), and a further (0.5,0.5,1) gives back (1,1,1).
    /// </summary>
    public Vector3 initialScaleCache
    {
        get
        {
            return awakeScaleCache;
        }
        set
        {
            if(awakeScaleCache == Vector3.zero)
            {
                awakeScaleCache = value;
            } else
            {
                awakeScaleCache = Vector3.Scale(awakeScaleCache, value);
            }
        }
    }

    public float chaseHeightOffset = 0f;

    public HuntingBackground huntingBackground;

    public bool allowGemViewing = true;

    public enum CombatPosition
    {
        Default, Attack, Idle
    }

    /// <summary>
    /// Set by Load so Awake does not load a second time when Load was already called before Awake
    /// ran.
    /// </summary>
    bool loaded;

    /// <summary>
    /// The order matters. Loading comes first so health copies the loaded earth, and passives are
    /// activated before CalculateCognizance so a passive COURAGE counts. The gem holder must exist
    /// before its scale is cached.
    /// </summary>
    private void Awake()
    {
        if(load_from_id != string.Empty && !loaded)
        {
            Load();
        }

        health = earth;
        for (int i = 0; i < Abilities.Count; i++)
        {
            // "PASSIVE_" is 8 characters, so Substring(8) turns "PASSIVE_SPIKES" into "SPIKES".
            // The list entry is rewritten to the bare name so ActivateAbility, which matches exact
            // names in Abilities, finds it.
            if (Abilities[i].StartsWith("PASSIVE_"))
            {
                Abilities[i] = Abilities[i].Substring(8);
                ActivateAbility(Abilities[i]);
            }
        }
        CalculateCognizance();
        if (stat_holder == null)
        {
            // Instantiated at the origin and then parented and placed at local (0,0,-0.5), half a
            // unit along negative z from the prey.
            stat_holder = (GameObject)Instantiate(Resources.Load("GemHolder"), Vector3.zero, Quaternion.identity);
            stat_holder.transform.parent = transform;
            stat_holder.transform.localPosition = Vector3.zero + Vector3.back * 0.5f;
        }

        gemHolderScaleCache = stat_holder.transform.localScale;

        // Goes through the initialScaleCache setter, so on a fresh component this stores the scale
        // directly.
        initialScaleCache = transform.localScale;

        ogScale = transform.localScale;

        allowGemViewing = true;
    }

    /// <summary>
    /// Can be called before Awake; the loaded flag then stops Awake from loading again.
    /// </summary>
    public void Load()
    {
        PreyDataHolder.Instance.SetPreyData(load_from_id, this);
        loaded = true;
    }

    public void SetHuntingBackground(HuntingBackground hg)
    {
        huntingBackground = hg;
    }

    /// <summary>
    /// If a StatusEffectsManager sits on this object or a parent, the raw value goes to that
    /// manager and its answer is returned unchanged. Otherwise the raw value is multiplied by the
    /// first stat effect of the health band's entry. For example, with earth 20 and health 12, 12
    /// is not above 15 but is above 10, so "Battered" applies. The comparisons are strict, so
    /// health exactly 15 also counts as Battered.
    /// </summary>
    public float GetActualAttribute(string attr)
    {
        float result = GetAttributeFromString(attr);

        if (GetComponentInParent<StatusEffectsManager>())
        {
            return GetComponentInParent<StatusEffectsManager>().GetActualAttribute(attr, result);
        }
        //If the health ratio is above 75% then nothing changes
        if (health > (earth * 0.75f))
        {
            result *= StatusEffectsManager.effectsDictionary["Healthy"].statEffects[0].effect;
        }
        //If the health ratio is above 50% then BATTERED
        else if (health > (earth * 0.5f))
        {
            result *= StatusEffectsManager.effectsDictionary["Battered"].statEffects[0].effect;
        }
        //If the health ratio is above 25% then INJURED
        else if (health > (earth * 0.25))
        {
            result *= StatusEffectsManager.effectsDictionary["Injured"].statEffects[0].effect;
        }
        //Else CRIPPLED
        else
        {
            result *= StatusEffectsManager.effectsDictionary["Crippled"].statEffects[0].effect;
        }

        return result;
    }

    /// <summary>
    /// Names are matched exactly and case-sensitively; any other string, such as "SIZE" or "fire",
    /// returns 0.
    /// </summary>
    public float GetAttributeFromString(string attr)
    {
        switch (attr)
        {
            case "FIRE":
                return fire;
            case "EARTH":
                return earth;
            case "AIR":
                return air;
            case "WATER":
                return water;
        }
        return 0;
    }


    /// <summary>
    /// With player SIZE 3 and prey_type 2, a prey of size 5 or more gets 2, size 2 to 4 gets 3, and
    /// size 1 or less gets 1. With prey_type 3, size 3 or more gets 4 and anything smaller gets 1.
    /// prey_type 1 always gets 1.
    /// </summary>
    void CalculateCognizance()
    {
        if (prey_type == 1)
        {
            cognizant_state = 1;
        }
        else if (prey_type == 2)
        {
            if (size >= PlayerAttributes.Instance.GetAttribute("SIZE") + 2)
            {
                cognizant_state = 2;
            }
            else if (size <= PlayerAttributes.Instance.GetAttribute("SIZE") + 1 && size >= PlayerAttributes.Instance.GetAttribute("SIZE") - 1)
            {
                cognizant_state = 3;
            }
            else if (size <= PlayerAttributes.Instance.GetAttribute("SIZE") - 2)
            {
                cognizant_state = 1;
            }
        }
        else if (prey_type == 3)
        {
            if (size >= PlayerAttributes.Instance.GetAttribute("SIZE"))
            {
                cognizant_state = 4;
            }
            else
            {
                cognizant_state = 1;
            }
        }

        // Applied after every size rule, so an active COURAGE always ends at 3, whatever the
        // prey_type.
        if (ActiveAbilities.Contains("COURAGE"))
        {
            cognizant_state = 3;
        }
    }

    /* 
	 * This method fetches the information from the player attributes to modify the image to match.
	 * There is actually a lot that can be done with only these sprites; the size of the sprite can
	 * be modified to mean that animals that are close are there even if the player is significantly
	 * larger or smaller.
	 * 
	 * The alertness state also modifies the image to show the animal responding to the player.
	 * 
	 * No alertness is unaware and will not notice the player, small alertness will make a noise and
	 * draw attention to themselves, and large alertness means they are aware of the player and 
	 * likely to run or flee if the player hunts.
	 * 
	 * If the blur argument is passed the image will blur in and out of view similar to the hunting
	 * backgrounds.
	 * 
	 */
    public void UpdateImage(bool noFade = false, bool blur = true)
    {
        // The caller's blur argument is always replaced by whether the distance changed. noFade is
        // forced true when neither distance nor alertness changed, but a caller passing noFade
        // true still gets a snap even after a change.
        int oldDistance = distance;

        int oldalertness = alertness;
        distance = (int)PlayerAttributes.Instance.GetAttribute("PREY_DISTANCE");
        alertness = (int)PlayerAttributes.Instance.GetAttribute("PREY_ALERTNESS");

        if (distance != oldDistance)
        {
            blur = true;
        }
        else
        {
            blur = false;
        }
        if(alertness == oldalertness && !blur)
        {
            noFade = true;
        }


        if (huntingBackground == null)
        {
            // Looked up by the "HuntingGround" tag only when no background was assigned through
            // SetHuntingBackground.
            huntingBackground = GameObject.FindGameObjectWithTag("HuntingGround").GetComponent<HuntingBackground>();
        }
        // The snap path sets visibility, alpha, scale and position in one frame without a
        // coroutine.
        if (noFade || first_run)
        {
            if (alertness == 1)
            {
                oblivious.SetActive(true);
                suspicious.SetActive(false);
                SpriteRenderer[] rends = oblivious.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer s in rends)
                {
                    s.color = new Color(s.color.r, s.color.g, s.color.b, 1f);
                }
            }
            else
            {
                oblivious.SetActive(false);
                suspicious.SetActive(true);
                SpriteRenderer[] rends = suspicious.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer s in rends)
                {
                    s.color = new Color(s.color.r, s.color.g, s.color.b, 1f);
                }
            }

            // Distance 1 and 2 map to the same index for GetPosition and StalkingImage, and any
            // other distance uses index 3 with the far zoom.
            if (distance == 1)
            {
                transform.localScale = new Vector3(immediate_zoom_level * ogScale.x, immediate_zoom_level * ogScale.y, 1f);
                transform.localPosition = huntingBackground.GetPosition(1, alternate_location_id);
                stat_holder.transform.localScale = new Vector3(gemHolderScaleCache.x / immediate_zoom_level, gemHolderScaleCache.y / immediate_zoom_level, 1f);
                huntingBackground.StalkingImage(1);
            }
            else if (distance == 2)
            {
                transform.localScale = new Vector3(near_zoom_level * ogScale.x, near_zoom_level * ogScale.y, 1f);
                transform.localPosition = huntingBackground.GetPosition(2, alternate_location_id);
                stat_holder.transform.localScale = new Vector3(gemHolderScaleCache.x / near_zoom_level, gemHolderScaleCache.y / near_zoom_level, 1f);
                huntingBackground.StalkingImage(2);
            }
            else
            {
                transform.localScale = new Vector3(far_zoom_level * ogScale.x, far_zoom_level * ogScale.y, 1f);
                transform.localPosition = huntingBackground.GetPosition(3, alternate_location_id);
                stat_holder.transform.localScale = new Vector3(gemHolderScaleCache.x / far_zoom_level, gemHolderScaleCache.y / far_zoom_level, 1f);
                huntingBackground.StalkingImage(3);
            }

            // offset.y + size.y / 2 is the top edge of the collider in local units, scaled by the
            // x scale. With offset.y 0, size.y 2 and x scale 5, the prey is raised by 5 units.
            BoxCollider2D b = GetComponent<BoxCollider2D>();
            float offsetFromCenter = b.offset.y + ((b.size.y) / 2);
            offsetFromCenter *= transform.localScale.x;
            transform.localPosition += (Vector3.up * offsetFromCenter);
        }
        else
        {
            // Stops any running SwitchImages or SwitchToAlertness so two fades never write to the
            // same renderers at once.
            StopAllCoroutines();
            StartCoroutine(SwitchImages(blur));
        }
        first_run = false;
    }

    /// <summary>
    /// Only starts the fade. It does not change the alertness field and does not stop other
    /// coroutines first.
    /// </summary>
    public void SwitchAlertness(int alertness = 2, float duration = 0.5f)
    {
        StartCoroutine(SwitchToAlertness(alertness,duration));
    }

    /// <summary>
    /// Cross-fades over a fixed 0.5 seconds with both groups active: the target group's alpha rises
    /// from 0 to 1 while the other falls from 1 to 0. At the end both are reset to full alpha and
    /// the non-target group is deactivated, so it is opaque when it is shown again later.
    /// </summary>
    IEnumerator SwitchToAlertness(int alert, float duration = 0.5f)
    {
        float t = 0f;
        float offset = 0f;
        float endFade = 0.5f;

        Renderer[] newRenderers;
        Renderer[] oldRenderers;

        if (alert == 1)
        {
            newRenderers = oblivious.GetComponentsInChildren<SpriteRenderer>();
            oldRenderers = suspicious.GetComponentsInChildren<SpriteRenderer>();
            oblivious.SetActive(true);
            suspicious.SetActive(true);
        }
        else
        {
            newRenderers = suspicious.GetComponentsInChildren<SpriteRenderer>();
            oldRenderers = oblivious.GetComponentsInChildren<SpriteRenderer>();
            oblivious.SetActive(true);
            suspicious.SetActive(true);
        }
        while (t < endFade)
        {
            //Fades out, the new one fades in with the desired alpha, casting the hard point from 4 sprites to one or two?

            //The fade in section
            {
                // offset is 0, so at t = 0.25 this gives 0.5 and both groups sit at half alpha;
                // Mathf.Lerp clamps anything past 1.
                float percentComplete = (t - offset) / (endFade - offset);
                foreach (SpriteRenderer s in newRenderers)
                {
                    s.color = new Color(s.color.r, s.color.g, s.color.b, Mathf.Lerp(0f, 1f, percentComplete));
                }
                foreach (SpriteRenderer s in oldRenderers)
                {
                    s.color = new Color(s.color.r, s.color.g, s.color.b, Mathf.Lerp(1f, 0f, percentComplete));
                }

                t += Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }
        }

        foreach (SpriteRenderer s in newRenderers)
        {
            s.color = new Color(s.color.r, s.color.g, s.color.b, 1f);
        }
        foreach (SpriteRenderer s in oldRenderers)
        {
            s.color = new Color(s.color.r, s.color.g, s.color.b, 1f);
        }

        if (alert == 1)
        {
            suspicious.SetActive(false);
            oblivious.SetActive(true);
        }
        else
        {
            oblivious.SetActive(false);
            suspicious.SetActive(true);
        }
    }

    /// <summary>
    /// Blocks clicks through TransitionScreen's clickBlocker until the end. It reads key 1 and key
    /// 2 of burst_curve as the fade start and end times, so the curve needs at least three keys.
    /// </summary>
    IEnumerator SwitchImages(bool applyBlur = false)
    {
        TransitionScreen.Instance.clickBlocker.SetActive(true);
        float t = 0f;
        float offset = 0f;

        bool transition_finished = false;
        float max_blur = 10f;
        float startFade = TransitionScreen.Instance.burst_curve[1].time;
        float endFade = TransitionScreen.Instance.burst_curve[2].time;
        //Holds the previous background so that it can fade it out;

        GameObject oldBKGHolder = new GameObject();
        SpriteRenderer oldBKG = null;
        SpriteRenderer newBKG = null;

        float speedScale = 1f;

        Vector3 finalScale = Vector3.zero;
        Vector3 finalPosition = Vector3.zero;

        Vector3 originalScale = Vector3.zero;
        Vector3 originalPosition = Vector3.zero;

        float oldBKGa = 0f;
        float newBKGa = 0f;

        GameObject oldObj = null;

        Renderer[] oldRenderers = new Renderer[0];
        Renderer[] newRenderers = new Renderer[0];

        huntingBackground.InstantiateFoliage(distance + 1, false);

        while (t < endFade)
        {
            // Before startFade, the radial blur follows the burst curve scaled up to a peak of 10
            // when blur is requested; after startFade it is switched off.
            if (t < startFade)
            {
                if (applyBlur)
                {
                    RadialBlur.instance.Set(max_blur * TransitionScreen.Instance.burst_curve.Evaluate(t), 1f);
                }
            }
            else
            {
                if (applyBlur)
                {
                    RadialBlur.instance.Set(0f, 0f);
                }
            }

            // Setup runs once, on the first frame, since t starts at 0 and transition_finished
            // becomes true inside this block. Every later frame takes the fade branch.
            if (!transition_finished && t < startFade / 2)
            {
                // A temporary copy of the current background, with its sprite, night tint,
                // position and scale, stays visible while the real background is faded in from
                // zero alpha.
                oldBKGHolder.AddComponent(typeof(SpriteRenderer));
                oldBKGHolder.GetComponent<SpriteRenderer>().sprite = huntingBackground.GetComponent<SpriteRenderer>().sprite;
                if (huntingBackground.isNight)
                {
                    oldBKGHolder.GetComponent<SpriteRenderer>().color = huntingBackground.bkgNightTint;
                }
                oldBKGHolder.transform.position = huntingBackground.transform.position;
                oldBKGHolder.transform.localScale = huntingBackground.transform.localScale;

                //Now start calculating the blur height so that the objects match the ones from the background.

                if (alertness == 1)
                {
                    // When the target group is not yet active, both groups are queued for a
                    // cross-fade. When it is already active, it is just made opaque and the
                    // renderer arrays stay empty, so only the background and position change.
                    if (!oblivious.activeInHierarchy)
                    {
                        newRenderers = oblivious.GetComponentsInChildren<SpriteRenderer>();
                        oldRenderers = suspicious.GetComponentsInChildren<SpriteRenderer>();
                        oblivious.SetActive(true);
                        suspicious.SetActive(true);
                        oldObj = suspicious;
                    } else
                    {
                        oblivious.SetActive(true);
                        suspicious.SetActive(false);
                        SpriteRenderer[] rends = oblivious.GetComponentsInChildren<SpriteRenderer>();
                        foreach (SpriteRenderer s in rends)
                        {
                            s.color = new Color(s.color.r, s.color.g, s.color.b, 1f);
                        }
                        oldObj = suspicious;
                    }
                }
                else
                {
                    if (!suspicious.activeInHierarchy)
                    {
                        newRenderers = suspicious.GetComponentsInChildren<SpriteRenderer>();
                        oldRenderers = oblivious.GetComponentsInChildren<SpriteRenderer>();
                        oblivious.SetActive(true);
                        suspicious.SetActive(true);
                        oldObj = oblivious;
                    }
                    else
                    {
                        oblivious.SetActive(false);
                        suspicious.SetActive(true);
                        SpriteRenderer[] rends = suspicious.GetComponentsInChildren<SpriteRenderer>();
                        foreach (SpriteRenderer s in rends)
                        {
                            s.color = new Color(s.color.r, s.color.g, s.color.b, 1f);
                        }
                        oldObj = oblivious;
                    }
                }



                // Only the target scale and position are computed here; the prey eases toward them
                // during the fade and is snapped to them at the end.
                if (distance == 1)
                {
                    finalScale = new Vector3(immediate_zoom_level * ogScale.x, immediate_zoom_level * ogScale.y, 1f);
                    //should be the position of the hunting background relative to hunting ground igniou creation
                    finalPosition = huntingBackground.GetPosition(1, alternate_location_id);
                    stat_holder.transform.localScale = new Vector3(gemHolderScaleCache.x / immediate_zoom_level, gemHolderScaleCache.y / immediate_zoom_level, 1f);
                    huntingBackground.StalkingImage(1);
                }
                else if (distance == 2)
                {
                    finalScale = new Vector3(near_zoom_level * ogScale.x, near_zoom_level * ogScale.y, 1f);
                    finalPosition = huntingBackground.GetPosition(2, alternate_location_id);
                    stat_holder.transform.localScale = new Vector3(gemHolderScaleCache.x / near_zoom_level, gemHolderScaleCache.y / near_zoom_level, 1f);
                    huntingBackground.StalkingImage(2);
                }
                else
                {
                    finalScale = new Vector3(far_zoom_level * ogScale.x, far_zoom_level * ogScale.y, 1f);
                    finalPosition = huntingBackground.GetPosition(3, alternate_location_id);
                    stat_holder.transform.localScale = new Vector3(gemHolderScaleCache.x / far_zoom_level, gemHolderScaleCache.y / far_zoom_level, 1f);
                    huntingBackground.StalkingImage(3);
                }


                transition_finished = true;
                BoxCollider2D b = GetComponent<BoxCollider2D>();
                float offsetFromCenter = b.offset.y + ((b.size.y) / 2);
                offsetFromCenter *= finalScale.x;
                finalPosition += (Vector3.up * offsetFromCenter);
                oldBKG = oldBKGHolder.GetComponent<SpriteRenderer>();
                newBKG = huntingBackground.GetComponent<SpriteRenderer>();

                //End calculating the blur height

                newBKG.color *= new Color(1f, 1f, 1f, 0f);

                foreach (SpriteRenderer s in newRenderers)
                {
                    s.color *= new Color(1f, 1f, 1f, 0f);
                }


                if (transition_finished)
                {
                    // The fade fraction is measured from this moment, so the fade runs from the
                    // setup frame to endFade.
                    offset = t;

                    originalScale = transform.localScale;
                    originalPosition = transform.localPosition;

                    oldBKGa = oldBKG.color.a;
                    newBKGa = newBKG.color.a;

                    // speedScale goes from 1 to 2, so the rest of the transition runs at twice the
                    // real-time rate.
                    speedScale += speedScale;
                }

            }
            else if (transition_finished)
            {
                //The fade in section
                {
                    // With offset 0, endFade 1 and t 0.5, this gives 0.5.
                    float percentComplete = (t - offset) / (endFade - offset);

                    if (applyBlur)
                    {
                        oldBKG.color = new Color(oldBKG.color.r, oldBKG.color.g, oldBKG.color.b, Mathf.Lerp(oldBKGa, 0f, percentComplete));
                        newBKG.color = new Color(newBKG.color.r, newBKG.color.g, newBKG.color.b, Mathf.Lerp(newBKGa, 1f, percentComplete));
                        // Each frame closes 12% of the remaining gap, so the pace depends on frame
                        // rate; the assignments after the loop land it exactly.
                        transform.localScale = Vector3.Lerp(transform.localScale, finalScale, 0.12f);
                        transform.localPosition = Vector3.Lerp(transform.localPosition, finalPosition, 0.12f);
                    }

                    foreach (SpriteRenderer s in newRenderers)
                    {
                        s.color = new Color(s.color.r, s.color.g, s.color.b, Mathf.Lerp(0f, 1f, percentComplete));
                    }
                    foreach (SpriteRenderer s in oldRenderers)
                    {
                        s.color = new Color(s.color.r, s.color.g, s.color.b, Mathf.Lerp(1f, 0f, percentComplete));
                    }

                }
            }

            // Runs every frame so the gem offsets follow the prey while its scale and position
            // change.
            RecalculateTheGemLocations();

            t += Time.deltaTime * speedScale;

            yield return new WaitForEndOfFrame();
        }

        // Final state: background at full alpha, prey snapped to the target, every sprite opaque
        // so the hidden group is ready for reuse, the old group turned off, and the temporary
        // background destroyed.
        newBKG.color = new Color(newBKG.color.r, newBKG.color.g, newBKG.color.b, 1f);
        transform.localScale = finalScale;
        transform.localPosition = finalPosition;

        foreach (SpriteRenderer s in newRenderers)
        {
            s.color = new Color(s.color.r, s.color.g, s.color.b, 1f);
        }
        foreach (SpriteRenderer s in oldRenderers)
        {
            s.color = new Color(s.color.r, s.color.g, s.color.b, 1f);
        }


        oldObj.SetActive(false);
        Destroy(oldBKG.gameObject);

        TransitionScreen.Instance.clickBlocker.SetActive(false);
    }

    /// <summary>
    /// Scales from initialScaleCache rather than ogScale, and shrinks the gem holder by the same
    /// combat factor.
    /// </summary>
    public void CombatResize()
    {
        stat_holder.transform.localScale = new Vector3(gemHolderScaleCache.x / combat_zoom_level, gemHolderScaleCache.y / combat_zoom_level, 1f);
        transform.localScale = new Vector3(initialScaleCache.x * combat_zoom_level, initialScaleCache.y * combat_zoom_level, 1f);
    }

    /// <summary>
    /// Reductions stack before flooring. With player FIRE 12, earth 10, both SPIKES and ARMOR
    /// active during BALL_DEFENSE, and 7 physical damage, 7 becomes 3.5, then 1.75, then 1. With
    /// FIRE 8, the damage becomes 0. A Fire attack removes BALL_DEFENSE but still does full damage
    /// on that hit.
    /// </summary>
    public void CalculateDamage(float damage, string attackType)
    {
        //Check if the ball defense is active


        if (ActiveAbilities.Contains("BALL_DEFENSE"))
        {
            if (attackType == "Physical")
            {
                //Check if the spikes passive is active
                if (ActiveAbilities.Contains("SPIKES"))
                {
                    // Player FIRE at or below the prey's earth blocks physical damage completely;
                    // higher FIRE halves it.
                    if (PlayerAttributes.Instance.GetAttribute("FIRE") <= earth)
                    {
                        damage = 0;
                    }
                    else if (PlayerAttributes.Instance.GetAttribute("FIRE") > earth)
                    {
                        damage = damage * 0.5f;
                    }
                }
            }
            else if (attackType == "Fire")
            {
                //Using a fire attack will deactive the ball defense
                DeactivateAbility("BALL_DEFENSE");
            }
        }

        if (ActiveAbilities.Contains("ARMOR") && attackType == "Physical")
        {
            if (PlayerAttributes.Instance.GetAttribute("FIRE") <= earth)
            {
                damage = 0;
            }
            else if (PlayerAttributes.Instance.GetAttribute("FIRE") > earth)
            {
                //Incoming physical damage is halved
                damage = damage * 0.5f;
            }
        }

        // Floored after all reductions, so 3.5 removes 3 health.
        health -= Mathf.Floor(damage);

        PlayerAttributes.Instance.SetAttribute("ENEMY_HP", health);
    }

    /// <summary>
    /// Does nothing for a name that is not in Abilities, and does nothing if the ability is already
    /// active.
    /// </summary>
    public void ActivateAbility(string ability, int cooldown = 0)
    {
        foreach (string s in Abilities)
        {
            if (s == ability)
            {
                if (!ActiveAbilities.Contains(ability))
                {
                    ActiveAbilities.Add(ability);
                }
                return;
            }
        }
    }

    /// <summary>
    /// Removes only the first match; ActivateAbility never adds duplicates.
    /// </summary>
    public void DeactivateAbility(string ability)
    {
        for (var i = 0; i < ActiveAbilities.Count; i++)
        {
            if (ActiveAbilities[i] == ability)
            {
                ActiveAbilities.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Checks both the bare and the "PASSIVE_" form. Awake strips the prefix from passives, so
    /// after Awake the bare form is what the list holds.
    /// </summary>
    public bool HasAbility(string ability)
    {
        return Abilities.Contains(ability) || Abilities.Contains("PASSIVE_" + ability);
    }

    public bool HasActiveAbility(string ability)
    {
        return ActiveAbilities.Contains(ability) || ActiveAbilities.Contains("PASSIVE_" + ability);
    }

    /// <summary>
    /// Unity calls this when the prey's collider is clicked; it toggles the gems only while
    /// allowGemViewing is true.
    /// </summary>
    void OnMouseDown()
    {
        if (allowGemViewing)
        {
            if (stat_gems_showing)
            {
                HidePreyGems();
            }
            else
            {
                ShowPreyGems();
            }
        }
    }

    /// <summary>
    /// The EventChanger option is raised even when DISABLE_PREY_GEMS is 1; that setting only skips
    /// the animation and the flag change.
    /// </summary>
    public void HidePreyGems()
    {
        if(EventChanger.Instance)
        {
            EventChanger.Instance.ActivateOption("HUNT_PREY_GEMS_HIDE", false);
        }

        if (PlayerAttributes.Instance.GetAttribute("DISABLE_PREY_GEMS") == 1)
        {
            return;
        }

        if (huntingBackground != null)
        {
            RecalculateTheGemLocations();
        }

        // This differs from ShowPreyGems in using MenuTab.Null where ShowPreyGems uses MenuTab.BG.
        stat_holder.GetComponent<UI_Manager>().Animate(UI_Manager.MenuTab.Null, false);
        stat_gems_showing = false;
    }

    public void ShowPreyGems()
    {
        if (EventChanger.Instance)
        {
            EventChanger.Instance.ActivateOption("HUNT_PREY_GEMS_SHOW", false);
        }

        if (PlayerAttributes.Instance.GetAttribute("DISABLE_PREY_GEMS") == 1)
        {
            return;
        }

        if (huntingBackground != null)
        {
            RecalculateTheGemLocations();
        }

        stat_holder.GetComponent<UI_Manager>().Animate(UI_Manager.MenuTab.BG, false);
        // Refreshes every sigil after the gems are asked to show.
        UpdateGems();
        stat_gems_showing = true;


    }

    /// <summary>
    /// For each sigil named FIRE, EARTH, WATER or AIR, the background's world position for that
    /// stat is converted into the gem holder's local space. The holder's own local position is then
    /// subtracted, and the result is stored as the sigil's UI_Object offset. Sigils with other
    /// names are skipped, and huntingBackground must be set.
    /// </summary>
    public void RecalculateTheGemLocations()
    {
        PreyGemSigil[] sigils = stat_holder.GetComponentsInChildren<PreyGemSigil>();
        Vector3 work = stat_holder.transform.localPosition;
        foreach (PreyGemSigil sig in sigils)
        {
            Vector3 transformed = Vector3.zero;
            if (sig.statName == "FIRE")
            {
                transformed = stat_holder.transform.InverseTransformPoint(huntingBackground.firePosition);
            }
            else if (sig.statName == "EARTH")
            {
                transformed = stat_holder.transform.InverseTransformPoint(huntingBackground.earthPosition);
            }
            else if (sig.statName == "WATER")
            {
                transformed = stat_holder.transform.InverseTransformPoint(huntingBackground.waterPosition);
            }
            else if (sig.statName == "AIR")
            {
                transformed = stat_holder.transform.InverseTransformPoint(huntingBackground.airPosition);
            }
            else
            {
                continue;
            }
            // Converting to Vector2 drops the z difference, so only x and y offsets are stored.
            Vector2 offset = transformed - work;
            sig.GetComponent<UI_Object>().positonOffsetX = offset.x;
            sig.GetComponent<UI_Object>().positonOffsetY = offset.y;
        }
    }

    /// <summary>
    /// Forces a refresh of every PreyGemSigil under the gem holder.
    /// </summary>
    public void UpdateGems()
    {
        PreyGemSigil[] sigils = stat_holder.GetComponentsInChildren<PreyGemSigil>();
        foreach (PreyGemSigil sig in sigils)
        {
            sig.ForceUpdate();
        }
    }

}
