/*
 * Stores the player's named attributes, temporary attributes and treasure holdings, and routes
 * reads and writes through one string-keyed flag language. Names are upper-cased with spaces
 * turned into underscores, and the first underscore-separated word is a prefix such as TREASURE,
 * TEMP, DISABLE, ENV, RAW, GLOBAL or CEIL. That prefix picks the backing store or the manager
 * singleton that answers, for example TreasureManager, PreyEnvironmentManager, SettingsManager or
 * the status effects component. Every successful set marks the attributes dirty and records the
 * name; a coroutine started in Awake fires both change events once at the end of that frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

public class PlayerAttributes : MonoBehaviour
{
    /// <summary>
    /// Singleton handle assigned in Awake; if several of these components wake, the last one to run
    /// Awake is the one kept here.
    /// </summary>
    public static PlayerAttributes Instance;

    /// <summary>
    /// Treasures the player holds, keyed by the treasure name with any TREASURE_, USES_ or
    /// RESEARCHED_ prefix already stripped.
    /// </summary>
    public Dictionary<string, TreasureManager.LocalTreasureData> player_treasures;
    /// <summary>
    /// Values written under a TEMP_ prefix, stored without that prefix; a value may be a float or a
    /// string depending on which SetAttribute overload wrote it.
    /// </summary>
    public Hashtable temporary_attributes;
    /// <summary>
    /// Main store for plain attribute names; like the temporary table, it can hold boxed floats or
    /// strings under the same kind of key.
    /// </summary>
    public Hashtable attributes;
    /// <summary>
    /// Names whose non-raw reads are passed through the status effects component before being
    /// returned.
    /// </summary>
    public List<string> attributesAffectedByStatusEffects;
    /// <summary>
    /// Names whose non-raw reads get the friendship strength added, after any status effect
    /// adjustment.
    /// </summary>
    public List<string> attributesAffectedByFriendship;

    /// <summary>
    /// Seeds the status-effect list in Awake; the friendship list holds the same four names in a
    /// different order.
    /// </summary>
    public string[] attrTemp = new string[] { "FIRE", "WATER", "EARTH", "AIR" };

    /// <summary>
    /// Fetched from the same GameObject in Awake; used for APPLY_EFFECT, REMOVE_EFFECT, HASSTATUS_
    /// and the non-raw adjustment of elemental values.
    /// </summary>
    public StatusEffectsManager statusEffects;
    public HealthManager hp;

    /// <summary>
    /// Per-name min and max limits, consulted only when a plain float attribute is written.
    /// </summary>
    public AttributeHardCap cap;
    
    [System.Serializable]
    public class AttributeChangedEvent : UnityEvent<string>
    {
    }
    /// <summary>
    /// Fired with the single string STATS_CHANGED once per frame in which any set happened.
    /// </summary>
    public AttributeChangedEvent attributeEvent;

    /// <summary>
    /// Normalised names set since the last pulse; names are appended without a duplicate check, so
    /// one name can appear several times.
    /// </summary>
    private List<string> changedThisFrame;

	public class AttributesChangedEvent : UnityEvent<string[]> { }
	/// <summary>
	/// Created in Awake and fired after attributeEvent with the array of names collected during the
	/// frame.
	/// </summary>
	public AttributesChangedEvent attributesChangedEvent;

    /// <summary>
    /// Dirty flag raised by both SetAttribute overloads and cleared by the pulse coroutine.
    /// </summary>
    private bool attributeChanged;

    void Awake()
    {
        Instance = this;
        // Every store is created here, so other components should not read or write attributes
        // before this Awake has run.
        attributes = new Hashtable();
        temporary_attributes = new Hashtable();
        player_treasures = new Dictionary<string, TreasureManager.LocalTreasureData>();
        statusEffects = this.GetComponent<StatusEffectsManager>();
        attributesAffectedByStatusEffects = new List<string>(attrTemp);
        attributesAffectedByFriendship = new List<string> { "FIRE", "WATER", "AIR", "EARTH" };
        cap = this.GetComponent<AttributeHardCap>();

        changedThisFrame = new List<string>();

        attributesChangedEvent = new AttributesChangedEvent();

        // Starts the end-of-frame loop that batches change notifications for the lifetime of this
        // component.
        StartCoroutine(PulseIfAttributesChanged());
    }

    [ContextMenu("PrintAllTreasures")]
    public void PrintAllTreasures()
    {
        // Editor helper that logs each held treasure name with its amount.
        foreach(KeyValuePair<string, TreasureManager.LocalTreasureData> kvp in player_treasures)
        {
            Debug.Log("Treasure: " + kvp.Key + " x" + kvp.Value.amount);
        }
    }

    /// <summary>
    /// Writes a numeric flag and returns the value that took effect, or -1 for an empty name, for a
    /// new treasure with no TreasureInformation, and on most ENV paths. The bulk commands return
    /// before any prefix parsing. RAW_ is then stripped, and the remaining first word selects the
    /// treasure, disable, environment, temporary or plain-attribute handling.
    /// </summary>
    public float SetAttribute(string flag_name, float flag_value)
    {
        try
        {
            // Any exception from the assertion only pauses the editor through Debug.Break and logs
            // the name; the write still goes ahead.
            AssertAttribute(flag_name);
        }
        catch (System.Exception e)
        {
            Debug.Break();
            Debug.Log(flag_name);
        }
        if (flag_name == string.Empty)
        {
            return -1;
        }
        // Normalises the name, so "fire mastery" and "FIRE_MASTERY" address the same key.
        flag_name = flag_name.ToUpper().Replace(" ", "_");
        attributeChanged = true;
        // The name is queued for the pulse before any prefix handling, so bulk commands and RAW_
        // or TEMP_ names are reported in their full normalised form.
        changedThisFrame.Add(flag_name);

        if (flag_name == "CLEAR_ALL_TEMPORARY_ATTRIBUTES")
        {
            ClearAllTemporaryAttributes();
            return flag_value;
        }

        if (flag_name == "REMOVE_ALL_TREASURES")
        {
            ClearAllTreasures();
            return flag_value;
        }

        if (flag_name == "CLEAR_ALL_ATTRIBUTES")
        {
            ClearAllPlayerAttributes();
            return flag_value;
        }

        if (flag_name == "DESTROY_ALL_EFFECTS")
        {
            FXManager.Instance.RemoveAllEffects();
            return flag_value;
        }

        string[] split_by = flag_name.Split('_');
        string announce = split_by[0];

        // Replace removes every occurrence of RAW_, not only the leading one, before the prefix is
        // read again.
        if (announce == "RAW")
        {
            flag_name = flag_name.Replace("RAW_", string.Empty);
            announce = flag_name.Split('_')[0];
        }


        if (announce == "TREASURE")
        {
            // Drops the TREASURE_ word; for TREASURE_GOLD_COIN the key becomes GOLD_COIN and its
            // first word GOLD matches neither USES nor RESEARCHED, so the amount branch is chosen.
            flag_name = flag_name.Substring(flag_name.IndexOf("_") + 1);

            string treasure_announce = flag_name.Split('_')[0];

            TreasureManager.LocalTreasureData treasure_data = new TreasureManager.LocalTreasureData(0, false, 0);
            // Branch 0 sets the amount, 1 sets the remaining uses, and 2 sets the researched flag.
            int branch_direction = -1;
            if (treasure_announce == "USES")
            {
                flag_name = flag_name.Substring(flag_name.IndexOf("_") + 1);
                branch_direction = 1;
            }
            else if (treasure_announce == "RESEARCHED")
            {
                flag_name = flag_name.Substring(flag_name.IndexOf("_") + 1);
                branch_direction = 2;
            }
            else
            {
                branch_direction = 0;
            }

            if (player_treasures.ContainsKey(flag_name))
            {
                // Setting an amount of zero removes the treasure: TreasureManager is told, the
                // entry is dropped, and OnChange costs are applied.
                if (branch_direction == 0 && flag_value == 0)
                {
                    TreasureManager.Instance.RemovePlayerTreasure(flag_name);
                    player_treasures.Remove(flag_name);
                    TreasureManager.Instance.GetTreasureInformation(flag_name).ApplyCostsOn(TreasureManager.TreasureInformation.CostFrequency.OnChange);
                }
                else
                {
                    // A new data object is built from the stored fields and then written back, so
                    // fields the chosen branch does not touch keep their old values.
                    treasure_data.amount = player_treasures[flag_name].amount;
                    treasure_data.isResearched = player_treasures[flag_name].isResearched;
                    treasure_data.usesRemaining = player_treasures[flag_name].usesRemaining;


                    switch (branch_direction)
                    {
                        case 0:
                            // TreasureManager is given only the difference; holding 3 and setting
                            // 5 earns 2, while setting 1 passes -2.
                            TreasureManager.Instance.EarnTreasure(flag_name, flag_value - treasure_data.amount);
                            treasure_data.amount = flag_value;
                            // An amount change also marks the treasure researched when the player
                            // has the PSYCHOMETRY ability or the treasure is not researchable.
                            if (AbilityManager.Instance.HasAbility("PSYCHOMETRY") || !TreasureManager.Instance.IsResearchable(flag_name))
                            {
                                treasure_data.isResearched = true;
                                TreasureManager.Instance.ResearchTreasure(flag_name, true);
                            }
                            break;
                        case 1:
                            treasure_data.usesRemaining = flag_value;
                            break;
                        case 2:
                            // Only exactly 1 counts as researched; any other value clears the
                            // flag.
                            treasure_data.isResearched = (flag_value == 1);
                            TreasureManager.Instance.ResearchTreasure(flag_name, (flag_value == 1));
                            break;
                    }
                    player_treasures[flag_name] = treasure_data;

                    if (branch_direction == 0)
                    {
                        TreasureManager.Instance.GetTreasureInformation(flag_name).ApplyCostsOn(TreasureManager.TreasureInformation.CostFrequency.OnChange);
                    }
                }


                return flag_value;
            }

            // A zero amount for a treasure that is not held goes through the same removal calls as
            // a held one.
            if (branch_direction == 0 && flag_value == 0)
            {
                TreasureManager.Instance.RemovePlayerTreasure(flag_name);
                player_treasures.Remove(flag_name);
                TreasureManager.Instance.GetTreasureInformation(flag_name).ApplyCostsOn(TreasureManager.TreasureInformation.CostFrequency.OnChange);
            }
            else
            {


                TreasureManager.TreasureInformation treas_info_temp = TreasureManager.Instance.GetTreasureInformation(flag_name);
                // Without treasure information a new entry cannot get its maxUses, so the write is
                // refused with -1.
                if (treas_info_temp == null)
                {
                    return -1;
                }

                treasure_data.amount = 0;
                treasure_data.isResearched = false;
                // A new entry starts unowned and unresearched, with uses at the treasure's
                // maximum.
                treasure_data.usesRemaining = treas_info_temp.maxUses;

                switch (branch_direction)
                {
                    case 0:
                        treasure_data.amount = flag_value;
                        TreasureManager.Instance.EarnTreasure(flag_name, treasure_data.amount);
                        if (AbilityManager.Instance.HasAbility("PSYCHOMETRY") || !TreasureManager.Instance.IsResearchable(flag_name))
                        {
                            treasure_data.isResearched = true;
                            TreasureManager.Instance.ResearchTreasure(flag_name, true);
                        }
                        break;
                    case 1:
                        // Uses are added on top of the maximum here; with maxUses 3,
                        // TREASURE_USES_X set to 2 stores 5.
                        treasure_data.usesRemaining += flag_value;
                        break;
                    case 2:
                        treasure_data.isResearched = (flag_value == 1);
                        break;
                }
                player_treasures.Add(flag_name, treasure_data);

                // OnChange costs run only when the amount was written, not for uses or research.
                if (branch_direction == 0)
                {
                    TreasureManager.Instance.GetTreasureInformation(flag_name).ApplyCostsOn(TreasureManager.TreasureInformation.CostFrequency.OnChange);
                }
            }
            return flag_value;
        }

        if (announce == "DISABLE")
        {
            // new_flag_name is the name without DISABLE_, and its first word picks the kind of
            // target.
            string new_flag_name = flag_name.Substring(flag_name.IndexOf("_") + 1);
            string disable_flag_name = new_flag_name.Split('_')[0];

            // Disable flags are stored as 1 when the value is positive and 0 otherwise, under the
            // full DISABLE_ name.
            if (disable_flag_name == "ABILITY")
            {
                if (attributes.ContainsKey(flag_name))
                {
                    attributes[flag_name] = flag_value > 0 ? 1.0f : 0.0f;
                }
                else
                {
                    attributes.Add(flag_name, flag_value > 0 ? 1.0f : 0.0f);
                }
            }
            else if (disable_flag_name == "ABILITYTAG")
            {
                // A tag disables every matching ability; DISABLE_ABILITYTAG_MELEE writes
                // DISABLE_ABILITY_<name> for each ability that FindAllWithTag returns for MELEE.
                string[] abilities_to_disable = AbilityManager.Instance.FindAllWithTag(new_flag_name.Substring(new_flag_name.IndexOf("_") + 1));
                foreach (string ability_to_disable in abilities_to_disable)
                {
                    string construct_flag_name = "DISABLE_ABILITY_" + ability_to_disable;
                    if (attributes.ContainsKey(construct_flag_name))
                    {
                        attributes[construct_flag_name] = flag_value > 0 ? 1.0f : 0.0f;
                    }
                    else
                    {
                        attributes.Add(construct_flag_name, flag_value > 0 ? 1.0f : 0.0f);
                    }
                }
            }
            else if (disable_flag_name == "ACTION")
            {
                if (attributes.ContainsKey(flag_name))
                {
                    attributes[flag_name] = flag_value > 0 ? 1.0f : 0.0f;
                }
                else
                {
                    attributes.Add(flag_name, flag_value > 0 ? 1.0f : 0.0f);
                }
            }
            else if (disable_flag_name == "ACTIONTAG")
            {
                // Same expansion for combat actions: each action carrying the tag gets its own
                // DISABLE_ACTION_<name> entry.
                string[] actions_to_disable = CombatActionHolder.Instance.GetAllActionsWithTag(new_flag_name.Substring(new_flag_name.IndexOf("_") + 1));
                foreach (string action_to_disable in actions_to_disable)
                {
                    string construct_flag_name = "DISABLE_ACTION_" + action_to_disable;
                    if (attributes.ContainsKey(construct_flag_name))
                    {
                        attributes[construct_flag_name] = flag_value > 0 ? 1.0f : 0.0f;
                    }
                    else
                    {
                        attributes.Add(construct_flag_name, flag_value > 0 ? 1.0f : 0.0f);
                    }
                }
            }
            else if (disable_flag_name == "MENU")
            {
                if (attributes.ContainsKey(flag_name))
                {
                    attributes[flag_name] = flag_value > 0 ? 1.0f : 0.0f;
                }
                else
                {
                    attributes.Add(flag_name, flag_value > 0 ? 1.0f : 0.0f);
                }
            }
            else
            {
                if (attributes.ContainsKey(flag_name))
                {
                    attributes[flag_name] = flag_value > 0 ? 1.0f : 0.0f;
                }
                else
                {
                    attributes.Add(flag_name, flag_value > 0 ? 1.0f : 0.0f);
                }
            }
        }
        else if (announce == "ENV")
        {
            // ENV flags are forwarded to PreyEnvironmentManager and are not stored in the
            // attributes table.
            string[] flag_name_split = flag_name.Split('_');
            if (flag_name_split.Length > 1)
            {
                if (flag_name_split[1] == "HGDEPLETION")
                {
                    // Pads the parts with empty strings up to four, so ENV_HGDEPLETION_X passes X
                    // and an empty string as the two lookup arguments.
                    while (flag_name_split.Length < 4)
                    {
                        string[] temp_arr = new string[flag_name_split.Length + 1];
                        flag_name_split.CopyTo(temp_arr, 0);
                        temp_arr[temp_arr.Length - 1] = string.Empty;
                        flag_name_split = temp_arr;
                    }
                    // The value is truncated toward zero to an int, so 2.9 becomes 2.
                    PreyEnvironmentManager.Instance.SetDepletionLevel(flag_name_split[2], flag_name_split[3], (int)flag_value);
                    return flag_value;
                }
                else if (flag_name_split[1] == "HGRESETTIME")
                {
                    while (flag_name_split.Length < 4)
                    {
                        string[] temp_arr = new string[flag_name_split.Length + 1];
                        flag_name_split.CopyTo(temp_arr, 0);
                        temp_arr[temp_arr.Length - 1] = string.Empty;
                        flag_name_split = temp_arr;
                    }
                    PreyEnvironmentManager.Instance.SetDepletionResetTime(flag_name_split[2], flag_name_split[3], (int)flag_value);
				}
				else if (flag_name_split[1] == "HGPERMANENTDEPLETION")
				{
					while (flag_name_split.Length < 4)
					{
						string[] temp_arr = new string[flag_name_split.Length + 1];
						flag_name_split.CopyTo(temp_arr, 0);
						temp_arr[temp_arr.Length - 1] = string.Empty;
						flag_name_split = temp_arr;
					}
					PreyEnvironmentManager.Instance.SetPermanentDepletionLevel(flag_name_split[2], flag_name_split[3], (int)flag_value);
				}
			}
            return -1;
        }
        else if (announce == "TEMP")
        {
            // Stores under the name without TEMP_, so TEMP_COUNTER and a plain COUNTER are
            // separate entries.
            flag_name = flag_name.Substring(flag_name.IndexOf("_") + 1);
            if (temporary_attributes.ContainsKey(flag_name))
            {
                temporary_attributes[flag_name] = flag_value;
                return flag_value;
            }
            temporary_attributes.Add(flag_name, flag_value);
        }
        else if (announce == "SETTING")
        {
            // User settings cannot be written through this path; the call is logged and nothing is
            // stored.
            Debug.LogWarning("Attempting to set a user setting, denying call.\nTried to change " + flag_name);
            return flag_value;
        }
        else
        {
            // Clamps to the hard cap before storing; with a range of 0 to 100, writing 150 stores
            // 100.
            if(cap.HasHardcap(flag_name))
            {
                float max = cap.GetMax(flag_name);
                float min = cap.GetMin(flag_name);

                if(flag_value > max)
                {
                    flag_value = max;
                }
                if(flag_value < min)
                {
                    flag_value = min;
                }
            }

            float healthUnscaled = 1;

            if(flag_name == "EARTH")
            {
                // Keeps current health in proportion to the raw EARTH value, read before EARTH
                // changes, with both clamped to at least 1; HEALTH 30 with RAW_EARTH 10 gives 3.
                healthUnscaled = (Mathf.Max(GetAttribute("HEALTH"), 1)/ Mathf.Max(GetAttribute("RAW_EARTH"), 1));
            }

            if (attributes.ContainsKey(flag_name))
            {
                attributes[flag_name] = flag_value;
            }
            else
            {
                attributes.Add(flag_name, flag_value);
            }

            if(flag_name == "EARTH")
            {
                // Runs after EARTH is stored; continuing the example, setting EARTH to 12 writes
                // HEALTH as 36, and that nested write goes through the HEALTH hard cap.
                SetAttribute("HEALTH", GetAttribute("RAW_EARTH") * healthUnscaled);
            }
            
            if(flag_name.EndsWith("_MASTERY"))
            {
                // Reaching 20 sets the global stat that PreyMasteryManager maps to this mastery's
                // base name.
                if(flag_value >= 20)
                {
                    GlobalAttributes.Instance.SetAttribute(PreyMasteryManager.Instance.GetMasteryStatForEvent(flag_name.Replace("_MASTERY", string.Empty)), 1);
                }
                
                // Refreshes the knowledge view only when it exists and its UI element is active.
                if(KnowledgeManager.Instance != null && KnowledgeManager.Instance.gameObject.GetComponent<UI_Object>().element && KnowledgeManager.Instance.gameObject.GetComponent<UI_Object>().element.isActive)
                {
                    KnowledgeManager.Instance.SendToMiddleManager(KnowledgeManager.Instance.current_prey);
                    KnowledgeManager.Instance.gameObject.GetComponent<MiddleManager>().ReDisplay();
                }

                GameObject eventUi = GameObject.FindWithTag("EventUI");

                // The gain animation is queued only while the event UI is active and the new value
                // is at most 20.
                if (eventUi != null && eventUi.activeSelf == true && flag_value <= 20)
                {
                    StartCoroutine(MasteryWaitForOpenDrawer(flag_name));
                }
            }

            
        }
        return flag_value;
    }

    /// <summary>
    /// String-valued counterpart of the float setter. It handles the same bulk commands and the
    /// RAW_ and TEMP_ prefixes, turns APPLY_EFFECT and REMOVE_EFFECT into status effect calls, and
    /// stores anything else as a string in the attributes table. It does not handle treasures,
    /// DISABLE_, ENV_ or hard caps.
    /// </summary>
    public string SetAttribute(string flag_name, string flag_value)
    {
        try
        {
            AssertAttribute(flag_name);
        }
        catch (System.Exception e)
        {
            Debug.Break();
            Debug.Log(flag_name);
        }
        if(flag_name == string.Empty)
        {
            return string.Empty;
        }
        flag_name = flag_name.ToUpper().Replace(" ", "_");
        attributeChanged = true;
        changedThisFrame.Add(flag_name);
            
        if(flag_name == "CLEAR_ALL_TEMPORARY_ATTRIBUTES")
        {
            ClearAllTemporaryAttributes();
            return flag_value;
        }

        if (flag_name == "REMOVE_ALL_TREASURES")
        {
            ClearAllTreasures();
            return flag_value;
        }

        if (flag_name == "CLEAR_ALL_ATTRIBUTES")
        {
            ClearAllPlayerAttributes();
            return flag_value;
        }

        string[] split_by = flag_name.Split('_');
        string announce = split_by[0];

        if(announce == "RAW")
        {
            flag_name = flag_name.Replace("RAW_", string.Empty);
            announce = flag_name.Split('_')[0];
        }

        if (announce == "TEMP")
        {
            flag_name = flag_name.Substring(flag_name.IndexOf("_") + 1);
            if (temporary_attributes.ContainsKey(flag_name))
            {
                temporary_attributes[flag_name] = flag_value;
                return flag_value;
            }
            temporary_attributes.Add(flag_name, flag_value);
            return flag_value;
        }
        else if (announce == "SETTING")
        {
            Debug.LogWarning("Attempting to set a user setting, denying call.\nTried to change " + flag_name);
        }
        if (flag_name == "APPLY_EFFECT")
        {
            // The value has the form a;b;c. The third part has its curly braces resolved in place
            // and must then parse as a float; too few parts or an unparsable number is caught and
            // only logged.
            string[] apply_args = flag_value.Split(';');
            try
            {
                TextParser.ParseCurlyBraces(ref apply_args[2]);
                statusEffects.AddEffect(apply_args[0], apply_args[1], float.Parse(apply_args[2]), string.Empty);
            }
            catch
            {
                Debug.LogWarning("Invalid status effect layout: " + flag_value);
            }
        }
        else if (flag_name == "REMOVE_EFFECT")
        {
            // The value itself names the effect to remove; nothing is stored.
            statusEffects.RemoveEffect(flag_value);
        }
        else
        {
            if (attributes.ContainsKey(flag_name))
            {
                attributes[flag_name] = flag_value;
            }
            else
            {
                attributes.Add(flag_name, flag_value);
            }
        }
        return flag_value;
    }

    /// <summary>
    /// Reads a numeric value, returning 0 for anything unknown. CEIL_, FLOOR_ and ROUND_ recurse on
    /// the rest and round the result. TREASURE_, TEMP_, GLOBAL_, KILLS_, ENV_, SETTING_, HASSTATUS_
    /// and HASABILITY_ are answered by their stores or managers. Plain names read the attributes
    /// table, and unless RAW_ was given, elemental values are adjusted by status effects and
    /// friendship.
    /// </summary>
    public float GetAttribute(string flag_name)
    {
        try
        {
            AssertAttribute(flag_name);
        }
        catch (System.Exception e)
        {
            Debug.Break();
            Debug.Log(flag_name);
        }
        flag_name = flag_name.ToUpper().Replace(" ", "_");

        string[] split_by = flag_name.Split('_');
        // A name with no underscore gets an empty prefix, which keeps single-word names such as
        // RANDOM out of the prefix branches.
        string announce = split_by.Length > 1? split_by[0]: string.Empty;

        if (announce == "CEIL")
        {
            // Prefixes nest through recursion; CEIL_TEMP_X reads TEMP_X and rounds it up.
            return Mathf.Ceil(GetAttribute(flag_name.Replace("CEIL_", string.Empty)));
        }
        else if (announce == "FLOOR")
        {
            return Mathf.Floor(GetAttribute(flag_name.Replace("FLOOR_", string.Empty)));
        }
        else if (announce == "ROUND")
        {
            return Mathf.Round(GetAttribute(flag_name.Replace("ROUND_", string.Empty)));
        }

        bool raw = false;
        if (announce == "RAW")
        {
            raw = true;
            flag_name = flag_name.Replace("RAW_", string.Empty);
            announce = flag_name.Split('_')[0];
        }

        if (announce == "TREASURE")
        {
            flag_name = flag_name.Substring(flag_name.IndexOf("_") + 1);

            string find_announce = flag_name.Split('_')[0];
            if (find_announce == "USES" || find_announce == "RESEARCHED")
            {
                flag_name = flag_name.Substring(flag_name.IndexOf("_") + 1);
            }

            if (player_treasures.ContainsKey(flag_name))
            {
                if (find_announce == "USES")
                {
                    return player_treasures[flag_name].usesRemaining;
                }
                else if (find_announce == "RESEARCHED")
                {
                    if (AbilityManager.Instance.HasAbility("PSYCHOMETRY")
                        || !TreasureManager.Instance.IsResearchable(flag_name))
                    {
                        // Reading the researched flag can itself mark the treasure researched when
                        // PSYCHOMETRY is held or the treasure is not researchable.
                        player_treasures[flag_name].isResearched = true;

                    }
                    return player_treasures[flag_name].isResearched ? 1 : 0;
                }
                return player_treasures[flag_name].amount;
            }
            // Treasures not held read as 0 for amount, uses and researched alike.
            return 0;
        }
        else if (announce == "TEMP")
        {
            flag_name = flag_name.Substring(flag_name.IndexOf("_") + 1);
            if (temporary_attributes.ContainsKey(flag_name))
            {
                // A string stored under a temporary name reads as 1, which lets numeric checks
                // treat it as present.
                if (temporary_attributes[flag_name].GetType().Equals(typeof(string)))
                {
                    return 1;
                }
                return (float)temporary_attributes[flag_name];
            }

            return 0;
        }
        else if (announce == "GLOBAL")
        {
            flag_name = flag_name.Replace("GLOBAL_", string.Empty);
            return GlobalAttributes.Instance.GetAttribute(flag_name);
        }
        else if(announce == "KILLS")
        {
            string[] combinedArg = flag_name.Split('_');
            // Pads the parts with empty strings up to four, so KILLS_A calls GetPreyKills with A
            // and two empty strings.
            while(combinedArg.Length < 4)
            {
                string[] temp_arr = new string[combinedArg.Length + 1];
                combinedArg.CopyTo(temp_arr, 0);
                temp_arr[temp_arr.Length - 1] = string.Empty;
                combinedArg = temp_arr;
            }
            return PreyEnvironmentManager.Instance.GetPreyKills(combinedArg[1], combinedArg[2], combinedArg[3]);

		}
		else if (announce == "ENV")
		{
			string[] split_direction = flag_name.Split('_');
			if (split_direction.Length > 1)
			{
				if (split_direction[1] == "HGDEPLETION")
				{
					while (split_direction.Length < 4)
					{
						string[] temp_arr = new string[split_direction.Length + 1];
						split_direction.CopyTo(temp_arr, 0);
						temp_arr[temp_arr.Length - 1] = string.Empty;
						split_direction = temp_arr;
					}
					return PreyEnvironmentManager.Instance.GetDepletionLevel(split_direction[2], split_direction[3]);
				}
				else if (split_direction[1] == "HGRESETTIME")
				{
					while (split_direction.Length < 4)
					{
						string[] temp_arr = new string[split_direction.Length + 1];
						split_direction.CopyTo(temp_arr, 0);
						temp_arr[temp_arr.Length - 1] = string.Empty;
						split_direction = temp_arr;
					}
					return PreyEnvironmentManager.Instance.GetDepletionResetTime(split_direction[2], split_direction[3]);
				}
				else if (split_direction[1] == "HGPERMANENTDEPLETION")
				{
					while (split_direction.Length < 4)
					{
						string[] temp_arr = new string[split_direction.Length + 1];
						split_direction.CopyTo(temp_arr, 0);
						temp_arr[temp_arr.Length - 1] = string.Empty;
						split_direction = temp_arr;
					}
					return PreyEnvironmentManager.Instance.GetPermanentDepletionLevel(split_direction[2], split_direction[3]);
				}
                else if (split_direction[1] == "KILLS")
                {
                    // The kill lookup inside ENV needs three arguments after ENV_KILLS_, so it
                    // pads to five parts.
                    while (split_direction.Length < 5)
                    {
                        string[] temp_arr = new string[split_direction.Length + 1];
                        split_direction.CopyTo(temp_arr, 0);
                        temp_arr[temp_arr.Length - 1] = string.Empty;
                        split_direction = temp_arr;
                    }
                    return PreyEnvironmentManager.Instance.GetPreyKills(split_direction[2], split_direction[3], split_direction[4]);
                }
                
            }
            // Any other ENV_ name drops the ENV_ word and is read again as an ordinary flag.
            return Instance.GetAttribute(flag_name.Substring(flag_name.IndexOf('_') + 1));
        }
        else if (announce == "SETTING")
        {
            flag_name = flag_name.Substring(flag_name.IndexOf("_") + 1);
            return SettingsManager.Instance.GetUserPref(flag_name);
        }
        else if(announce == "HASSTATUS")
        {
            flag_name = flag_name.Substring(flag_name.IndexOf("_") + 1);
            return statusEffects.HasEffect(flag_name) ? 1 : 0;
        }
        else if(announce == "HASABILITY")
        {
            flag_name = flag_name.Substring(flag_name.IndexOf("_") + 1);
            return AbilityManager.Instance.HasAbility(flag_name) ? 1 : 0;
        }
        else if(flag_name == "FRIENDSHIP_DERIVED_FRIENDS")
        {
            // Derived from the stored FRIENDSHIP_TOTAL and FRIENDSHIP_STRENGTH values rather than
            // from a stored entry.
            return RachelFriendshipManager.GetNumberOfFriends(Instance.GetAttribute("FRIENDSHIP_TOTAL"), Instance.GetAttribute("FRIENDSHIP_STRENGTH"));
        }
        else if (flag_name == "RANDOM")
        {
            // Returns a fresh value in [0, 1] on every read.
            return UnityEngine.Random.Range(0.0f, 1.0f);
        }

        if (attributes.ContainsKey(flag_name))
        {
            // Strings stored by the string setter read as 1 in numeric context.
            if (attributes[flag_name].GetType().Equals(typeof(string)))
            {
                return 1;
            }
            if(!raw)
            {
                float force_return = (float)attributes[flag_name];

                if(attributesAffectedByStatusEffects.Contains(flag_name))
                {
                    // The status effects component turns the stored base value into the effective
                    // one.
                    force_return = statusEffects.GetActualAttribute(flag_name, force_return);
                }
                if(attributesAffectedByFriendship.Contains(flag_name))
                {
                    force_return += RachelFriendshipManager.GetFriendStrength(Instance.GetAttribute("FRIENDSHIP_TOTAL"), Instance.GetAttribute("FRIENDSHIP_STRENGTH"));
                }

                return force_return;
            }
            // Raw reads skip both adjustments; a value that cannot be unboxed as a float logs its
            // type and reads as 0.
            try
            {
                return (float)attributes[flag_name];
            }
            catch
            {
                Debug.Log(attributes[flag_name].GetType());
                return 0;
            }
        }
        return 0;
    }

    /// <summary>
    /// Text counterpart of GetAttribute that returns an empty string for unknown names. It handles
    /// TREASURE_, TEMP_, SETTING_ and plain names. For floats it applies the same status effect and
    /// friendship adjustments, and it returns stored strings unchanged.
    /// </summary>
    public string GetAttributeString(string flag_name)
    {
        try
        {
            AssertAttribute(flag_name);
        }
        catch (System.Exception e)
        {
            Debug.Break();
            Debug.Log(flag_name);
        }
        flag_name = flag_name.ToUpper().Replace(" ", "_");
        // Unlike GetAttribute, the first word is taken even when there is no underscore, so a
        // single-word name is its own prefix; for a plain name this makes no difference.
        string announce = flag_name.Split('_')[0];

        if (announce == "CEIL")
        {
            // The rounding prefixes are stripped and the rest is read without rounding.
            return GetAttributeString(flag_name.Replace("CEIL_", string.Empty));
        }
        else if (announce == "FLOOR")
        {
            return GetAttributeString(flag_name.Replace("FLOOR_", string.Empty));
        }
        else if (announce == "ROUND")
        {
            return GetAttributeString(flag_name.Replace("ROUND_", string.Empty));
        }

        bool raw = false;
        if (announce == "RAW")
        {
            raw = true;
            flag_name = flag_name.Replace("RAW_", string.Empty);
            announce = flag_name.Split('_')[0];
        }

        if (announce == "TREASURE")
        {
            flag_name = flag_name.Substring(flag_name.IndexOf("_") + 1);

            string find_announce = flag_name.Split('_')[0];
            if (find_announce == "USES" || find_announce == "RESEARCHED")
            {
                flag_name = flag_name.Substring(flag_name.IndexOf("_") + 1);
            }

            if (player_treasures.ContainsKey(flag_name))
            {
                if (find_announce == "USES")
                {
                    return player_treasures[flag_name].usesRemaining.ToString();
                }
                else if (find_announce == "RESEARCHED")
                {
                    // Reports the stored flag as 1 or 0; unlike GetAttribute, this read does not
                    // mark the treasure researched.
                    return (player_treasures[flag_name].isResearched == true ? 1 : 0).ToString();
                }
                return player_treasures[flag_name].amount.ToString();
            }
            return string.Empty;
        }
        else if (announce == "TEMP")
        {
            flag_name = flag_name.Substring(flag_name.IndexOf("_") + 1);
            if (temporary_attributes.ContainsKey(flag_name))
            {
                if (temporary_attributes[flag_name].GetType().Equals(typeof(string)))
                {
                    return (string)temporary_attributes[flag_name];
                }
                return temporary_attributes[flag_name].ToString();
            }

            return string.Empty;
        }
        else if (announce == "SETTING")
        {
            flag_name = flag_name.Substring(flag_name.IndexOf("_") + 1);
            return SettingsManager.Instance.GetUserPref(flag_name).ToString();
        }
        else if (attributes.ContainsKey(flag_name))
        {
            if (attributes[flag_name].GetType().Equals(typeof(string)))
            {
                return (string)attributes[flag_name];
            }
            else if (!raw)
            {
                float force_string = (float)attributes[flag_name];
                if (attributesAffectedByStatusEffects.Contains(flag_name))
                {
                    force_string = statusEffects.GetActualAttribute(flag_name, force_string);
                }
                if(attributesAffectedByFriendship.Contains(flag_name))
                {
                    force_string += RachelFriendshipManager.GetFriendStrength(Instance.GetAttribute("FRIENDSHIP_TOTAL"), Instance.GetAttribute("FRIENDSHIP_STRENGTH"));
                }
                return force_string.ToString();
            }

            return attributes[flag_name].ToString();
        }
        return string.Empty;
    }

    /// <summary>
    /// The name is used as given, without upper-casing, so callers must pass the normalised form.
    /// Treasure and ENV names always report float, and unknown names report null.
    /// </summary>
    public System.Type GetAttributeType(string flag_name)
    {
        string announce = flag_name.Split('_')[0];

        if (announce == "TREASURE")
        {
            return typeof(float);
        }
        else if (announce == "TEMP")
        {
            flag_name = flag_name.Substring(flag_name.IndexOf("_") + 1);
            if (temporary_attributes.ContainsKey(flag_name))
            {
                return temporary_attributes[flag_name].GetType();
            }

            return null;
        }
        else if (announce == "ENV")
        {
            return typeof(float);
        }
        else if (attributes.ContainsKey(flag_name))
        {
            return attributes[flag_name].GetType();
        }
        return null;
    }

    public string GetAttributeTypeAsString(string flag_name)
    {
        System.Type strat = GetAttributeType(flag_name);

        // Maps the type to a short label; any type other than float or string, including null,
        // gives "null".
        if(strat == typeof(float))
        {
            return "float";
        }
        else if(strat == typeof(string))
        {
            return "string";
        }
        return "null";
    }

    /// <summary>
    /// Builds MULTIPLIER_&lt;STAT&gt;_ plus DEPENDENCY for no change, BONUS for a gain or PENALTY
    /// for a loss, and returns 1 plus the stored value. GetMultiplier("fire", 5) with
    /// MULTIPLIER_FIRE_BONUS at 0.25 returns 1.25, and a missing entry returns 1.
    /// </summary>
    public float GetMultiplier(string stat, float stat_change = 0.0f)
    {
        string construct = "MULTIPLIER_" + stat.ToUpper();
        if(stat_change == 0)
        {
            construct += "_DEPENDENCY";
        }
        else if(stat_change > 0)
        {
            construct += "_BONUS";
        }
        else
        {
            construct += "_PENALTY";
        }
        if(attributes.ContainsKey(construct))
        {
            // The stored entry must be a float; a string under this key would fail the unboxing
            // cast.
            return 1.0f + (float)attributes[construct];
        }
        return 1.0f;
    }

    public Dictionary<string, TreasureManager.LocalTreasureData> GetAllInList(string list_name)
    {
        if(list_name.ToLower() == "treasure")
        {
            // Returns the live dictionary itself, so changes made by the caller affect the
            // player's holdings directly.
            return player_treasures;
        }
        return null;
    }

    /// <summary>
    /// Turns a flag name into title-cased words; "HEAVY_WOOL_COAT" becomes "Heavy Wool Coat", with
    /// the trailing space removed at the end.
    /// </summary>
    public static string RelaxString(string input)
    {
        input = input.Replace("_", " ").ToLower();
        string[] temp_split = input.Split(' ');
        input = string.Empty;
        foreach (string word in temp_split)
        {
            input += char.ToUpper(word[0]) + word.Substring(1) + " ";
        }
        return input.Substring(0, input.Length - 1);
    }

    public void ClearAllTemporaryAttributes()
    {
        // Swaps in a new table, so any reference to the old table held elsewhere keeps the old
        // entries.
        temporary_attributes = new Hashtable();
    }

    public void ClearAllTreasures()
    {
        // TreasureManager is told about each held treasure before the local dictionary is
        // replaced.
        foreach(string tresure_name in player_treasures.Keys)
        {
            TreasureManager.Instance.RemovePlayerTreasure(tresure_name);
        }
        player_treasures = new Dictionary<string, TreasureManager.LocalTreasureData>();
    }

    public void ClearAllPlayerAttributes()
    {
        // Clears temporary values, then treasures, then the main table; the status effects
        // component and other managers are left untouched.
        ClearAllTemporaryAttributes();
        ClearAllTreasures();
        attributes = new Hashtable();
    }

    private void AssertAttribute(string flag_name)
    {
    }

    /// <summary>
    /// Checks once per frame at end of frame and, if anything was set, fires the STATS_CHANGED
    /// event followed by the batched names. A fresh list replaces the old one so that array can be
    /// handled by listeners. Sets made by those listeners raise the flag again and are reported on
    /// the next frame.
    /// </summary>
    IEnumerator PulseIfAttributesChanged()
    {
        while(true)
        {
            if(attributeChanged)
            {
                attributeEvent.Invoke("STATS_CHANGED");
                attributeChanged = false;
                attributesChangedEvent.Invoke(changedThisFrame.ToArray());
                changedThisFrame = new List<string>();
            }

            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator MasteryWaitForOpenDrawer(string flag_name)
    {
        // Needs a GameObject tagged DrawerBase with an AnimationQueue, and waits frame by frame
        // until that drawer has visually entered.
        GameObject drawer = GameObject.FindWithTag("DrawerBase");
        AnimationQueue drawerQ = drawer.GetComponent<AnimationQueue>();

        while (!drawerQ.isEnteredVisually)
        {
            yield return new WaitForEndOfFrame();
        }

        // Starts the mastery-gain effect only after the drawer is shown and hands its animator the
        // mastery name without the _MASTERY suffix.
        GameObject masteryEffect = FXManager.Instance.StartEffect("PreyMasteryGain", string.Empty, string.Empty);
        var animator = masteryEffect.GetComponent<MasteryGainAnimator>();

        animator.Initialize(flag_name.Replace("_MASTERY", string.Empty));

    }
}
