/*
 * Reads and writes the game's data tables as XML files under one data folder. Each loader opens a
 * fixed file, finds every element with a record tag anywhere in the document, and passes each one
 * to a per-record parser that walks the record's child elements by name. Each saver rebuilds the
 * whole file as indented text and overwrites it. Loaders return null when the file is missing,
 * skip child elements with unknown names, and leave a field at the new object's value when its
 * element is absent. Requirements, influences and destinations are parsed through EventXMLParser.
 * The labyrinth loader alone keeps shared state: a last-write timestamp that lets it skip
 * reparsing an unchanged file.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using System.IO;
using System;


/// <summary>
/// Holds only static members and is never instantiated for its work. Each load method pairs with a
/// save method that writes the same file name. Elements a saver writes must use the names its
/// loader compares against, or the values are silently dropped on the next load.
/// </summary>
public class XMLParser
{
    static Dictionary<string, int> treeDownloadProgressUpdates;
    static Dictionary<string, int> archiveDownloadProgressUpdates;
    #region LoadingXMLData

    public static string GetMainFolder() {
        return Application.dataPath + "/Resources/Main";
    }

    /// <summary>
    /// Returns a formatted list of abilities, or null if there was an error
    /// </summary>
    public static Ability[] GetAbilityList() {
        // The path is rebuilt on every call, so a change to GetMainFolder moves both this loader
        // and SaveAbilityList together.
        string file = GetMainFolder() + "/Data/abilities.xml";
        // A missing file is reported once in the log and turned into a null result instead of an
        // exception. Callers have to handle null separately from an empty array; an empty array
        // means the file exists but holds no ability elements.
        if (!File.Exists(file)) {
            Debug.LogWarning("Error: Cannot find ability list at" + file);
            return null;
        }

        XmlDocument xmlDoc = new XmlDocument();
        // XmlDocument.Load throws if the file is not well-formed XML. Only a missing file is
        // checked beforehand, so a malformed file reaches the caller as an exception.
        xmlDoc.Load(file);
        List<Ability> ret = new List<Ability>();
        // GetElementsByTagName matches elements at any depth in document order, not only direct
        // children of the root. Every element named "ability" in the file becomes one Ability,
        // whatever it is nested under.
        XmlNodeList abilitiesData = xmlDoc.GetElementsByTagName("ability");
        foreach (XmlNode ab in abilitiesData) {

            ret.Add(GetAbility(ab));
        }
        return ret.ToArray();
    }


    /// <summary>
    /// Builds one Ability from an &lt;ability&gt; element by checking each child's name in turn. A
    /// repeated child overwrites the earlier value. An unrecognised child is ignored. A missing
    /// child leaves that field as the new Ability holds it, so arrays such as requirements stay
    /// whatever the constructor gave them.
    /// </summary>
    public static Ability GetAbility(XmlNode ability) {
        Ability ret = new Ability();
        foreach (XmlNode node in ability.ChildNodes) {
            if (node.Name == "ability_id") {
                ret.abilityID = node.InnerText;
            } else if (node.Name == "ability_name") {
                ret.abilityName = EventXMLParser.CleanString(node.InnerText);
            } else if (node.Name == "description") {
                ret.description = EventXMLParser.CleanString(node.InnerText);
            } else if (node.Name == "grade_up") {
                ret.gradeUpText = EventXMLParser.CleanString(node.InnerText);
            } else if (node.Name == "requirements") {
                // The array is sized from the raw child count, so every child node takes one slot
                // and is handed to LoadDependence. An empty <requirements/> gives a zero-length
                // array, not null.
                ret.requirements = new EventOptionStatDependence[node.ChildNodes.Count];
                for (int i = 0; i < node.ChildNodes.Count; i++) {
                    ret.requirements[i] = EventXMLParser.LoadDependence(node.ChildNodes[i]);
                }
            } else if (node.Name == "tags") {
                // A fresh list replaces any previous one, so only the last <tags> element
                // survives. Each child contributes its text regardless of its element name.
                ret.tags = new List<string>();
                for (int i = 0; i < node.ChildNodes.Count; i++) {
                    ret.tags.Add(node.ChildNodes[i].InnerText);
                }

            } else if (node.Name == "activatable") {
                // The comparison is case-sensitive and exact. Only "True" sets the flag; "true",
                // "1" or " True" all give false. Boolean.ToString writes "True", which is what
                // SaveAbilityList emits.
                ret.isActivatable = node.InnerText == "True";
            } else if (node.Name == "costs_to_activate") {
                // One Cost per child of <costs_to_activate>, each parsed by GetCost below. This is
                // the same element form SaveAbilityList writes under <cost>.
                ret.costsToUse = new ActionManager.Cost[node.ChildNodes.Count];
                for (int i = 0; i < node.ChildNodes.Count; i++) {
                    ret.costsToUse[i] = GetCost(node.ChildNodes[i]);
                }
            } else if (node.Name == "influences_on_activate") {
                ret.influencesOnUse = new EventOptionStatInfluence[node.ChildNodes.Count];
                for (int i = 0; i < node.ChildNodes.Count; i++) {
                    ret.influencesOnUse[i] = EventXMLParser.LoadInfluence(node.ChildNodes[i]);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Reads one &lt;cost&gt; element into an ActionManager.Cost. Only "attribute" and "amount" are
    /// read; any other child is skipped. The body matches GetActionCost line for line, so a change
    /// to the cost format has to be made in both.
    /// </summary>
    public static ActionManager.Cost GetCost(XmlNode cost) {
        ActionManager.Cost ret = new ActionManager.Cost();
        foreach (XmlNode node in cost.ChildNodes) {
            if (node.Name == "attribute") {
                ret.attribute = node.InnerText;
            } else if (node.Name == "amount") {
                // float.Parse uses the current culture and throws on empty or non-numeric text. A
                // bad <amount> therefore aborts the whole file load, unlike the TryParse readers
                // further down that keep the default.
                ret.amount = float.Parse(node.InnerText);
            }
        }
        return ret;
    }


    /// <summary>
    /// Returns a formatted list of treasures, or null if there was an error
    /// </summary>
    public static List<TreasureManager.TreasureInformation> GetTreasureList() {
        // Same shape as GetAbilityList, but reads the treasure file and returns a List rather than
        // an array.
        string file = GetMainFolder() + "/Data/treasures.xml";
        // A missing file gives null after one warning, so callers must test for null before
        // iterating.
        if (!File.Exists(file)) {
            Debug.LogWarning("Error: Cannot find ability list at" + file);
            return null;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(file);
        List<TreasureManager.TreasureInformation> ret = new List<TreasureManager.TreasureInformation>();
        // Every "treasure" element at any depth becomes a record, parsed by GetTreasure below.
        XmlNodeList abilitiesData = xmlDoc.GetElementsByTagName("treasure");
        foreach (XmlNode ab in abilitiesData) {
            ret.Add(GetTreasure(ab));
        }
        return ret;
    }

    /// <summary>
    /// Builds a TreasureInformation from a &lt;treasure&gt; element, matching child names one by
    /// one. Unknown names are skipped. A repeated name keeps the last value. The integer and float
    /// fields use Parse, so malformed text throws instead of falling back.
    /// </summary>
    public static TreasureManager.TreasureInformation GetTreasure(XmlNode treasure) {
        TreasureManager.TreasureInformation ret = new TreasureManager.TreasureInformation();
        foreach (XmlNode node in treasure.ChildNodes) {
            if (node.Name == "treasure_id") {
                ret.attribute_id = node.InnerText;
            } else if (node.Name == "treasure_name") {
                ret.name = EventXMLParser.CleanString(node.InnerText);
            } else if (node.Name == "treasure_image") {
                // Both the loaded sprite and the raw name are kept. Resources.Load returns null
                // when no sprite exists at "Treasures/" plus the text. SaveTreasureList then falls
                // back to the stored name, so the name still round-trips even if the sprite is
                // absent.
                ret.imageSprite = Resources.Load<Sprite>("Treasures/" + node.InnerText);
                ret.image = node.InnerText;
            } else if (node.Name == "desc") {
                ret.description = EventXMLParser.CleanString(node.InnerText);
            } else if (node.Name == "researched_desc") {
                ret.researchedDesc = EventXMLParser.CleanString(node.InnerText);
            } else if (node.Name == "depleted_desc") {
                ret.depletedDesc = EventXMLParser.CleanString(node.InnerText);
            } else if (node.Name == "value") {
                ret.value = float.Parse(node.InnerText);
            } else if (node.Name == "stackable") {
                ret.stackable = node.InnerText == "True";
            } else if (node.Name == "activated") {
                // The element name and the field name differ: <activated> fills is_tail_treasure.
                // SaveTreasureList writes the field back under <activated>, so the two must be
                // renamed together.
                ret.is_tail_treasure = node.InnerText == "True";
            } else if (node.Name == "uses") {
                // int.Parse throws on anything but a plain integer, for example "3.0" or an empty
                // element.
                ret.maxUses = int.Parse(node.InnerText);
            } else if (node.Name == "requires_research_to_use") {
                ret.requiresResearchToUse = node.InnerText == "True";
            } else if (node.Name == "researchable") {
                ret.isResearchable = node.InnerText == "True";
            } else if (node.Name == "combat_action") {
                ret.combatAction = node.InnerText == "True";
            } else if (node.Name == "use_message") {
                ret.activationMessage = EventXMLParser.CleanString(node.InnerText);
            } else if (node.Name == "stat_influences") {
                // The <stat_influences> block fills the costs array, one entry per child, each
                // built by GetStatInfluence.
                ret.costs = new TreasureManager.TreasureInformation.Cost[node.ChildNodes.Count];
                for (int i = 0; i < node.ChildNodes.Count; i++) {
                    ret.costs[i] = GetStatInfluence(node.ChildNodes[i]);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Turns one &lt;stat_influence&gt; element into a TreasureInformation.Cost with a frequency, a
    /// list of influences and a list of requirements. Both lists are created before the loop, so a
    /// Cost without those sections still has empty lists rather than nulls. SaveTreasureList
    /// iterates both lists directly.
    /// </summary>
    public static TreasureManager.TreasureInformation.Cost GetStatInfluence(XmlNode cost) {

        TreasureManager.TreasureInformation.Cost ret = new TreasureManager.TreasureInformation.Cost();
        ret.influence = new List<EventOptionStatInfluence>();
        ret.dependences = new List<EventOptionStatDependence>();
        foreach (XmlNode node in cost.ChildNodes) {
            if (node.Name == "frequency") {
                // The frequency text is interpreted by the Cost itself. SaveTreasureList writes it
                // back with GetFrequencyAsString, so those two methods must stay inverse for the
                // value to survive a save and reload.
                ret.SetFrequencyByString(node.InnerText);
            } else if (node.Name == "influences") {
                foreach (XmlNode node2 in node.ChildNodes) {
                    // Each child of <influences> is appended, so several <influences> blocks in
                    // one cost accumulate instead of replacing one another.
                    ret.influence.Add(EventXMLParser.LoadInfluence(node2));
                }
            } else if (node.Name == "requirements") {
                foreach (XmlNode node2 in node.ChildNodes) {
                    ret.dependences.Add(EventXMLParser.LoadDependence(node2));
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns a formatted list of actions, or null if there was an error
    /// </summary>
    public static ActionManager.Action[] GetActionList() {
        // Reads the combat action table into an array, one entry per "action" element found
        // anywhere in the file.
        string file = GetMainFolder() + "/Data/actions.xml";
        // Returns null rather than an empty array when the file is absent.
        if (!File.Exists(file)) {
            Debug.LogWarning("Error: Cannot find action list at " + file);
            return null;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(file);
        List<ActionManager.Action> ret = new List<ActionManager.Action>();
        XmlNodeList actionData = xmlDoc.GetElementsByTagName("action");
        foreach (XmlNode node in actionData) {

            ret.Add(GetAction(node));
        }
        return ret.ToArray();
    }

    /// <summary>
    /// Builds an ActionManager.Action from an &lt;action&gt; element. The array-valued sections
    /// (damages, status effects, costs, flavour texts) are each sized from their child count and
    /// filled in order with a running index. The four effect strings are stored raw for other code
    /// to interpret.
    /// </summary>
    public static ActionManager.Action GetAction(XmlNode action) {
        ActionManager.Action ret = new ActionManager.Action();
        foreach (XmlNode node in action.ChildNodes) {
            if (node.Name == "action_id") {
                ret.actionID = node.InnerText;
            } else if (node.Name == "action_name") {
                ret.actionName = EventXMLParser.CleanString(node.InnerText);
            } else if (node.Name == "attribute_type") {
                // The attribute text is handed to the Action to map. SaveCombatActions writes it
                // back through GetStatName, so that pair decides whether the attribute survives a
                // round trip.
                ret.SetAttackAttribute(node.InnerText);
            } else if (node.Name == "icon") {
                // The element holds a full Resources path, not just a name. SaveCombatActions
                // rebuilds that path from a fixed folder plus the sprite's name. Unity returns
                // null when nothing is found at the path, so an unknown icon leaves the field
                // null.
                ret.icon = Resources.Load<Sprite>(node.InnerText);
            } else if (node.Name == "tags") {
                ret.tags = new List<string>();
                foreach (XmlNode node2 in node.ChildNodes) {
                    ret.tags.Add(node2.InnerText);
                }
            } else if (node.Name == "description") {
                ret.description = EventXMLParser.CleanString(node.InnerText);
            } else if (node.Name == "damages") {
                // i follows foreach over the same ChildNodes whose Count sized the array, so it
                // stays within bounds. For three <damage> children, i runs 0, 1, 2.
                ret.damages = new ActionManager.Damage[node.ChildNodes.Count];
                int i = 0;
                foreach (XmlNode node2 in node.ChildNodes) {
                    ret.damages[i] = GetDamage(node2);
                    i++;
                }
            } else if (node.Name == "status_effects") {
                // Children of <status_effects> become Influencers via GetInfluencer. The element
                // name, not the field name influences, is what SaveCombatActions writes.
                ret.influences = new ActionManager.Influencer[node.ChildNodes.Count];
                int i = 0;
                foreach (XmlNode node2 in node.ChildNodes) {
                    ret.influences[i] = GetInfluencer(node2);
                    i++;
                }
            } else if (node.Name == "costs") {
                ret.costs = new ActionManager.Cost[node.ChildNodes.Count];
                int i = 0;
                foreach (XmlNode node2 in node.ChildNodes) {
                    ret.costs[i] = GetActionCost(node2);
                    i++;
                }
            } else if (node.Name == "ignore_punctuation") {
                // Like every flag in this class, only the exact text "True" sets it.
                ret.ignorePunctuation = node.InnerText == "True";
            } else if (node.Name == "player_flavor_texts") {
                ret.playerflavorTexts = new string[node.ChildNodes.Count];
                int i = 0;
                foreach (XmlNode node2 in node.ChildNodes) {
                    // Each flavour text is cleaned on load. SaveCombatActions escapes it on save,
                    // so the text stored in memory is the cleaned form.
                    ret.playerflavorTexts[i] = EventXMLParser.CleanString(node2.InnerText);
                    i++;
                }
            } else if (node.Name == "player_bonus_text") {
                ret.playerBonusText = EventXMLParser.CleanString(node.InnerText);
            } else if (node.Name == "enemy_flavor_texts") {
                ret.enemyflavorTexts = new string[node.ChildNodes.Count];
                int i = 0;
                foreach (XmlNode node2 in node.ChildNodes) {
                    ret.enemyflavorTexts[i] = EventXMLParser.CleanString(node2.InnerText);
                    i++;
                }
            } else if (node.Name == "enemy_bonus_text") {
                ret.enemyBonusText = EventXMLParser.CleanString(node.InnerText);
            } else if (node.Name == "replace_with_bonus_text") {
                ret.replaceWithBonusText = node.InnerText == "True";
            } else if (node.Name == "pre_effect") {
                // The pre, core, bonus and after effect strings are copied without cleaning, and
                // are written back without escaping.
                ret.preEffectString = node.InnerText;
            } else if (node.Name == "core_effect") {
                ret.coreEffectString = node.InnerText;
            } else if (node.Name == "bonus_effect") {
                ret.bonusEffectString = node.InnerText;
            } else if (node.Name == "after_effect") {
                ret.afterEffectString = node.InnerText;
            }
        }

        return ret;
    }

    /// <summary>
    /// Reads a damage description from any node whose children use the damage element names. Both
    /// the &lt;damage&gt; entries of an action and a status effect's &lt;damage&gt; block pass
    /// through here. A repeated child overwrites the earlier one.
    /// </summary>
    public static ActionManager.Damage GetDamage(XmlNode damage) {
        ActionManager.Damage ret = new ActionManager.Damage();
        foreach (XmlNode node in damage.ChildNodes) {
            if (node.Name == "damage_attribute") {
                ret.damageAttribute = node.InnerText;
            } else if (node.Name == "multiplier") {
                // float.Parse throws on text it cannot read, so a malformed multiplier stops the
                // whole load.
                ret.multiplier = float.Parse(node.InnerText);
            } else if (node.Name == "damage_type") {
                // The damage type text is converted by the Damage itself. SaveCombatActions and
                // SaveStatusEffects write attackType back into this same element.
                ret.SetDamageType(node.InnerText);
            } else if (node.Name == "is_bonus_damage") {
                ret.isBonus = node.InnerText == "True";
            } else if (node.Name == "is_non_bonus_damage") {
                ret.nonBonus = node.InnerText == "True";
            } else if (node.Name == "targets_self") {
                ret.targetsSelf = node.InnerText == "True";
            } else if (node.Name == "damage_cap") {
                // A DamageCap is created only when <damage_cap> is present. Otherwise the field
                // keeps whatever the new Damage holds. Both save methods dereference damageCap
                // unconditionally, so a damage without a cap can only be saved if the constructor
                // already supplies one.
                ret.damageCap = new ActionManager.DamageCap();
                foreach (XmlNode node2 in node.ChildNodes) {
                    if (node2.Name == "damage_cap_attribute") {
                        ret.damageCap.damageAttribute = node2.InnerText;
                    } else if (node2.Name == "damage_cap_multiplier") {
                        ret.damageCap.multiplier = float.Parse(node2.InnerText);
                    }
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Builds an ActionManager.Influencer from one &lt;status_effect&gt; child of an action. The
    /// id, flags and argument string are copied, with duration parsed as an integer.
    /// </summary>
    public static ActionManager.Influencer GetInfluencer(XmlNode influencer) {
        ActionManager.Influencer ret = new ActionManager.Influencer();
        foreach (XmlNode node in influencer.ChildNodes) {
            if (node.Name == "influence_id") {
                ret.influenceID = node.InnerText;
            } else if (node.Name == "duration") {
                // int.Parse throws on non-integer text, so a duration must be written as a whole
                // number, for example "2" and not "2.0".
                ret.duration = int.Parse(node.InnerText);
            } else if (node.Name == "is_bonus_effect") {
                ret.isBonus = node.InnerText == "True";
            } else if (node.Name == "is_non_bonus_effect") {
                ret.nonBonus = node.InnerText == "True";
            } else if (node.Name == "targets_self") {
                ret.targetsSelf = node.InnerText == "True";
            } else if (node.Name == "arguments") {
                // The arguments are stored as raw text, unparsed and uncleaned, and written back
                // unescaped by SaveCombatActions.
                ret.arguments = node.InnerText;
            }
        }

        return ret;
    }

    /// <summary>
    /// Reads an action's &lt;cost&gt; element. Its logic is identical to GetCost, so the ability
    /// and action cost formats can only stay compatible if both are edited together.
    /// </summary>
    public static ActionManager.Cost GetActionCost(XmlNode cost) {
        ActionManager.Cost ret = new ActionManager.Cost();
        foreach (XmlNode node in cost.ChildNodes) {
            if (node.Name == "attribute") {
                ret.attribute = node.InnerText;
            } else if (node.Name == "amount") {
                ret.amount = float.Parse(node.InnerText);
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns a formatted list of status effects, or null if there was an error
    /// </summary>
    public static StatusEffectsManager.StatusEffect[] GetStatusEffectsList() {
        // Loads the status effect table, one StatusEffect per "status_effect" element found
        // anywhere in the file.
        string file = GetMainFolder() + "/Data/status_effects.xml";
        // Null, not an empty array, signals a missing file.
        if (!File.Exists(file)) {
            Debug.LogWarning("Error: Cannot find status effects list at " + file);
            return null;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(file);
        List<StatusEffectsManager.StatusEffect> ret = new List<StatusEffectsManager.StatusEffect>();
        XmlNodeList effectNodes = xmlDoc.GetElementsByTagName("status_effect");
        foreach (XmlNode node in effectNodes) {

            ret.Add(GetStatusEffect(node));
        }
        return ret.ToArray();
    }

    /// <summary>
    /// Builds a StatusEffect from a &lt;status_effect&gt; element. It reads flags, stat modifiers,
    /// an optional damage block and three destination lists; the destinations are loaded through
    /// EventXMLParser.LoadDestination.
    /// </summary>
    public static StatusEffectsManager.StatusEffect GetStatusEffect(XmlNode statusEffect) {
        StatusEffectsManager.StatusEffect ret = new StatusEffectsManager.StatusEffect();
        foreach (XmlNode node in statusEffect.ChildNodes) {
            if (node.Name == "id") {
                ret.effectID = node.InnerText;
            } else if (node.Name == "desc") {
                ret.descriptionText = EventXMLParser.CleanString(node.InnerText);
            } else if (node.Name == "affects_attributes") {
                ret.affectsAttributes = node.InnerText == "True";
            } else if (node.Name == "affects_health") {
                ret.affectsHealth = node.InnerText == "True";
            } else if (node.Name == "special_effect") {
                ret.special = node.InnerText == "True";
            } else if (node.Name == "is_injury_state") {
                ret.injuryState = node.InnerText == "True";
            } else if (node.Name == "stat_modifiers") {
                // One StatAndEffect per child of <stat_modifiers>, each parsed by
                // GetStatusEffectStats.
                ret.statEffects = new StatusEffectsManager.StatusEffect.StatAndEffect[node.ChildNodes.Count];
                int i=0;
                foreach (XmlNode node2 in node.ChildNodes) {
                    ret.statEffects[i] = GetStatusEffectStats(node2);
                    i++;
                }
            } else if (node.Name == "damage") {
                // The <damage> node itself is passed, because its children carry the damage
                // element names GetDamage expects. No wrapping <damage> child is needed here,
                // unlike inside an action's <damages> list.
                ret.damage = GetDamage(node);
            } else if (node.Name == "special_effects_destinations") {
                // Special, on-apply and on-remove destinations are three separately sized arrays.
                // An absent section leaves that array as the constructor made it, while an empty
                // section gives a zero-length array.
                ret.specialEffectsDest = new EventDestination[node.ChildNodes.Count];
                int i=0;
                foreach (XmlNode node2 in node.ChildNodes) {
                    ret.specialEffectsDest[i] = EventXMLParser.LoadDestination(node2);
                    i++;
                }
            } else if (node.Name == "on_apply_destinations") {
                ret.onApplyDest = new EventDestination[node.ChildNodes.Count];
                int i = 0;
                foreach (XmlNode node2 in node.ChildNodes) {
                    ret.onApplyDest[i] = EventXMLParser.LoadDestination(node2);
                    i++;
                }
            } else if (node.Name == "on_remove_destinations") {
                ret.onRemoveDest = new EventDestination[node.ChildNodes.Count];
                int i = 0;
                foreach (XmlNode node2 in node.ChildNodes) {
                    ret.onRemoveDest[i] = EventXMLParser.LoadDestination(node2);
                    i++;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Reads one &lt;stat_modifier&gt; into a stat name, a numeric modifier and an additive flag.
    /// </summary>
    public static StatusEffectsManager.StatusEffect.StatAndEffect GetStatusEffectStats(XmlNode statAndEffect) {
        StatusEffectsManager.StatusEffect.StatAndEffect ret = new StatusEffectsManager.StatusEffect.StatAndEffect();
        foreach (XmlNode node in statAndEffect.ChildNodes) {
            if (node.Name == "stat") {
                ret.stat = node.InnerText;
            } else if (node.Name == "modifier") {
                // The element is named "modifier" but fills the effect field. float.Parse throws
                // on malformed text.
                ret.effect = float.Parse(node.InnerText);
            } else if (node.Name == "is_additive") {
                // The additive flag is set only by the exact text "True"; any other value leaves
                // it false.
                ret.isAdditive = node.InnerText == "True";
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns a formatted list of prey mastery data, or null if there was an error
    /// </summary>
    public static PreyMasteryManager.mastery[] GetMasteryData() {
        // Loads the prey mastery table, one record per "mastery" element.
        string file = GetMainFolder() + "/Data/mastery_data.xml";
        // A missing file returns null after a warning.
        if (!File.Exists(file)) {
            Debug.LogWarning("Error: Cannot find status effects list at " + file);
            return null;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(file);
        List<PreyMasteryManager.mastery> ret = new List<PreyMasteryManager.mastery>();
        XmlNodeList abilitiesData = xmlDoc.GetElementsByTagName("mastery");
        foreach (XmlNode node in abilitiesData) {

            ret.Add(GetMasteryData(node));
        }
        return ret.ToArray();
    }

    /// <summary>
    /// Overload taking one &lt;mastery&gt; node. It fills the id checked for mastery, the prey
    /// name, the poem text and a list of influences.
    /// </summary>
    public static PreyMasteryManager.mastery GetMasteryData(XmlNode mastery) {
        PreyMasteryManager.mastery ret = new PreyMasteryManager.mastery();
        foreach (XmlNode node in mastery.ChildNodes) {
            if (node.Name == "mastery_id") {
                // <mastery_id> fills mastery_to_check. SaveMasteryData writes that field back
                // under the same element name.
                ret.mastery_to_check = node.InnerText;
            } else if (node.Name == "prey_name") {
                ret.prey_name = EventXMLParser.CleanString(node.InnerText);
            } else if (node.Name == "mastery_poem") {
                ret.text = EventXMLParser.CleanString(node.InnerText);
            } else if (node.Name == "influences") {
                // Influences are sized from the child count and loaded through
                // EventXMLParser.LoadInfluence in order.
                ret.influences = new EventOptionStatInfluence[node.ChildNodes.Count];
                int i = 0;
                foreach (XmlNode node2 in node.ChildNodes) {
                    ret.influences[i] = EventXMLParser.LoadInfluence(node2);
                    i++;
                }
            }

        }
        return ret;
    }

    /// <summary>
    /// Loads hunting grounds into a List rather than an array; every "hunting_ground" element found
    /// becomes one entry.
    /// </summary>
    public static List<HuntingGroundDataHolder.HuntingGroundData> GetHuntingGroundData() {
        string file = GetMainFolder() + "/Data/hunting_ground_data.xml";
        // Null is the missing-file signal here too.
        if (!File.Exists(file)) {
            Debug.LogWarning("Error: Cannot find hunting ground data list at " + file);
            return null;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(file);
        List<HuntingGroundDataHolder.HuntingGroundData> ret = new List<HuntingGroundDataHolder.HuntingGroundData>();
        XmlNodeList hgNodes = xmlDoc.GetElementsByTagName("hunting_ground");
        foreach (XmlNode node in hgNodes) {

            ret.Add(GetHuntingGroundData(node));
        }
        return ret;
    }

    /// <summary>
    /// Builds one hunting ground: its id, two event body texts, and a prey list with a probability
    /// for each entry.
    /// </summary>
    public static HuntingGroundDataHolder.HuntingGroundData GetHuntingGroundData(XmlNode hgData) {
        HuntingGroundDataHolder.HuntingGroundData ret = new HuntingGroundDataHolder.HuntingGroundData();
        // Enumerating an XmlNode directly walks its child nodes, the same sequence as ChildNodes.
        foreach (XmlNode node in hgData) {
            if (node.Name == "hunting_ground_id") {
                ret.id = node.InnerText;
            } else if (node.Name == "event_body") {
                ret.eventBody = EventXMLParser.CleanString(node.InnerText);
            } else if (node.Name == "hunt_complete_event_body") {
                ret.eventBody_finished = EventXMLParser.CleanString(node.InnerText);
            } else if (node.Name == "prey_list") {
                // Each child of <prey_list> becomes one PreyListEntry, whatever its element name;
                // only its prey_id and prey_probability children are read.
                ret.possiblePreyList = new HuntingGroundEventGenerator.PreyListEntry[node.ChildNodes.Count];
                int i=0;
                foreach (XmlNode entryNode in node.ChildNodes) {
                    HuntingGroundEventGenerator.PreyListEntry entry = new HuntingGroundEventGenerator.PreyListEntry();
                    foreach (XmlNode field in entryNode.ChildNodes) {
                        if (field.Name == "prey_id") {
                            entry.preyID = field.InnerText;
                        } else if (field.Name == "prey_probability") {
                            // float.Parse throws on malformed text, so one bad probability fails
                            // the whole file load. The probabilities are stored as written,
                            // without normalising.
                            entry.probability = float.Parse(field.InnerText);
                        }
                    }
                    ret.possiblePreyList[i] = entry;
                    i++;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Loads gallery entries into a List, one for each "gallery_entry" element.
    /// </summary>
    public static List<GalleryEntry> GetGalleryEntries() {
        // A missing file returns null after a warning.
        string file = GetMainFolder() + "/Data/gallery.xml";
        if (!File.Exists(file)) {
            Debug.LogWarning("Error: Cannot find gallery data list at " + file);
            return null;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(file);
        List<GalleryEntry> entryList = new List<GalleryEntry>();
        XmlNodeList hgNodes = xmlDoc.GetElementsByTagName("gallery_entry");
        foreach (XmlNode node in hgNodes) {

            entryList.Add(GetGalleryEntry(node));
        }
        return entryList;
    }

    /// <summary>
    /// Builds a GalleryEntry from its name, id, credits, description, tags, appearance
    /// requirements, background paths and variables to set. Text fields are cleaned; ids and paths
    /// are copied raw.
    /// </summary>
    public static GalleryEntry GetGalleryEntry(XmlNode galleryEntry) {
        GalleryEntry ret = new GalleryEntry();
        foreach (XmlNode node in galleryEntry) {
            if (node.Name == "name") {
                ret.entryName = EventXMLParser.CleanString(node.InnerText);
            } else if (node.Name == "id") {
                ret.id = node.InnerText;
            } else if (node.Name == "artist_credit") {
                ret.artistCredit = EventXMLParser.CleanString(node.InnerText);
            }else if (node.Name == "writing_credit") {
                ret.writingCredit = EventXMLParser.CleanString(node.InnerText);
            }else if (node.Name == "description") {
                ret.desc = EventXMLParser.CleanString(node.InnerText);
            }else if (node.Name == "tags") {
                ret.tags = new List<string>();
                foreach (XmlNode node2 in node.ChildNodes) {
                    // Unlike the tag readers for abilities and actions, this one keeps only
                    // children named "tag", so any other child of <tags> is skipped.
                    if(node2.Name == "tag") {
                        ret.tags.Add(node2.InnerText);
                    }
                }
            } else if (node.Name == "requirements_to_appear") {
                // Each requirement is loaded through EventXMLParser.LoadDependence into a
                // fixed-size array, one per child.
                ret.requirementsToAppear = new EventOptionStatDependence[node.ChildNodes.Count];
                int i = 0;
                foreach (XmlNode node2 in node.ChildNodes) {
                    ret.requirementsToAppear[i] = EventXMLParser.LoadDependence(node2);
                    i++;
                }
            } else if (node.Name == "still_background_path") {
                ret.stillBackgroundPath = node.InnerText;
            } else if (node.Name == "animated_background_path") {
                ret.animatedBackgroundPath = node.InnerText;
            } else if (node.Name == "variables_to_set") {
                // variablesToSet holds influences, parsed the same way as other influence lists.
                ret.variablesToSet = new EventOptionStatInfluence[node.ChildNodes.Count];
                int i = 0;
                foreach (XmlNode node2 in node.ChildNodes) {
                    ret.variablesToSet[i] = EventXMLParser.LoadInfluence(node2);
                    i++;
                }
            }

        }
        return ret;
    }

    /// <summary>
    /// Builds a StatusMessageGroup for each "status_group" element, with a name, requirements and a
    /// list of messages. There is no matching save method.
    /// </summary>
    public static List<StatusMessageGroup> GetStatusMessages() {
        string file = GetMainFolder() + "/Data/status_messages.xml";
        if (!File.Exists(file)) {
            Debug.LogWarning("Error: Cannot find status message data list at " + file);
            return null;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(file);
        List<StatusMessageGroup> entryList = new List<StatusMessageGroup>();
        XmlNodeList statusGroups = xmlDoc.GetElementsByTagName("status_group");
        foreach (XmlNode node in statusGroups) {
            // A new group is created per element and added even if it has no recognised children,
            // so an empty <status_group/> still yields an entry.
            StatusMessageGroup ret = new StatusMessageGroup();
            foreach (XmlNode node2 in node) {
                if(node2.Name == "name") {
                    ret.name = node2.InnerText;
                } else if(node2.Name == "requirements") {
                    foreach (XmlNode node3 in node2) {
                        // Add is called on the group's requirements and entries without creating
                        // them first, so StatusMessageGroup must supply non-null lists.
                        ret.requirements.Add(EventXMLParser.LoadDependence(node3));
                    }
                } else if(node2.Name == "statuses") {
                    foreach (XmlNode node3 in node2) {
                        // Each child of <statuses> becomes one entry via GetStatusMessage,
                        // whatever its own element name.
                        ret.entries.Add(GetStatusMessage(node3));
                    }
                }
            }
            entryList.Add(ret);
        }
        return entryList;
    }

    /// <summary>
    /// Reads one status message: its text, kept uncleaned, and the requirements that gate it. The
    /// requirements list must already exist on a new StatusMessageEntry.
    /// </summary>
    public static StatusMessageEntry GetStatusMessage(XmlNode status) {
        StatusMessageEntry ret = new StatusMessageEntry();
        foreach (XmlNode node in status) {
            if (node.Name == "message") {
                ret.message = node.InnerText;
            }else if (node.Name == "requirements") {
                foreach (XmlNode node2 in node) {
                    ret.requirements.Add(EventXMLParser.LoadDependence(node2));
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Builds a single DeathMessages object in two passes over the file. The first collects every
    /// "title" element; the second collects every "status_group" element.
    /// </summary>
    public static DeathMessages GetDeathInformation() {
        string file = GetMainFolder() + "/Data/death_information.xml";
        if (!File.Exists(file)) {
            // A missing file returns null rather than an empty DeathMessages.
            Debug.LogWarning("Error: Cannot find status message data list at " + file);
            return null;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(file);
        DeathMessages ret = new DeathMessages();
        // Titles are found at any depth, so a "title" element anywhere in the file is picked up,
        // in document order.
        XmlNodeList titleNodes = xmlDoc.GetElementsByTagName("title");
        foreach (XmlNode node in titleNodes) {
            // Each title keeps its message and its requirements; the requirements list must
            // already exist on a new DeathMessageTitle.
            DeathMessageTitle title = new DeathMessageTitle();
            foreach (XmlNode node2 in node.ChildNodes) {
                if(node2.Name == "message") {
                    title.message = node2.InnerText;
                }else if(node2.Name == "requirements") {
                    foreach (XmlNode node3 in node2) {
                        title.requirements.Add(EventXMLParser.LoadDependence(node3));
                    }
                }
            }
            ret.titles.Add(title);
        }

        // The second pass runs over the same document independently of the first, so the two
        // element kinds can appear in any order in the file.
        XmlNodeList statusGroupNodes = xmlDoc.GetElementsByTagName("status_group");
        foreach (XmlNode node in statusGroupNodes) {
            DeathMessageStatusGroup group = new DeathMessageStatusGroup();
            foreach (XmlNode node2 in node.ChildNodes) {
                if(node2.Name == "name") {
                    group.name = node2.InnerText;
                } else if(node2.Name == "requirements") {
                    foreach (XmlNode node3 in node2) {
                        group.requirements.Add(EventXMLParser.LoadDependence(node3));
                    }
                }else if(node2.Name == "statuses") {
                    foreach (XmlNode node3 in node2) {
                        group.statuses.Add(GetDeathStatusMessage(node3));
                    }
                }
            }
            ret.status_groups.Add(group);
        }
        return ret;
    }

    /// <summary>
    /// Reads one death status message and its gating requirements. It mirrors GetStatusMessage but
    /// returns a DeathMessageStatus.
    /// </summary>
    public static DeathMessageStatus GetDeathStatusMessage(XmlNode status) {
        DeathMessageStatus ret = new DeathMessageStatus();
        foreach (XmlNode node in status) {
            if (node.Name == "message") {
                ret.message = node.InnerText;
            } else if (node.Name == "requirements") {
                foreach (XmlNode node2 in node) {
                    ret.requirements.Add(EventXMLParser.LoadDependence(node2));
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Loads prey definitions into a List, one for each "prey_data" element.
    /// </summary>
    public static List<PreyDataHolder.PreyData> GetPreyDataList() {
        // Each call rereads the file; no cached copy is kept.
        string file = GetMainFolder() + "/Data/prey_data.xml";
        if (!File.Exists(file)) {
            Debug.LogWarning("Error: Cannot find prey data list at " + file);
            return null;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(file);
        List < PreyDataHolder.PreyData > ret = new List<PreyDataHolder.PreyData>();
        XmlNodeList dataNodes = xmlDoc.GetElementsByTagName("prey_data");
        foreach (XmlNode node in dataNodes) {
            ret.Add(GetPreyData(node));
        }

        return ret;
    }

    /// <summary>
    /// Builds one PreyData. Numeric fields use TryParse, so unreadable text leaves the field at its
    /// previous value instead of throwing. List fields are replaced whenever their element appears,
    /// and ambush_offset is read as a nested vector.
    /// </summary>
    public static PreyDataHolder.PreyData GetPreyData(XmlNode preyData) {
        PreyDataHolder.PreyData prey = new PreyDataHolder.PreyData();
        foreach (XmlNode node in preyData) {
            if(node.Name == "name") {
                prey.name = EventXMLParser.CleanString(node.InnerText);
            } else if(node.Name == "id") {
                // Ids are upper-cased with spaces turned into underscores, so "wild boar" becomes
                // "WILD_BOAR". Lookups by id must use this normalised form.
                prey.id = node.InnerText.ToUpper().Replace(" ", "_");
            } else if (node.Name == "air") {
                // When TryParse fails, statVal is not copied to the field, so prey.air keeps its
                // earlier value. For example, "abc" leaves air unchanged instead of setting it to
                // 0.
                float statVal = 0f;
                if (float.TryParse(node.InnerText, out statVal)) {
                    prey.air = statVal;
                }
            }else if(node.Name == "fire") {
                float statVal = 0f;
                if (float.TryParse(node.InnerText, out statVal)) {
                    prey.fire = statVal;
                }
            }else if(node.Name == "water") {
                float statVal = 0f;
                if (float.TryParse(node.InnerText, out statVal)) {
                    prey.water = statVal;
                }
            }else if(node.Name == "earth") {
                float statVal = 0f;
                if (float.TryParse(node.InnerText, out statVal)) {
                    prey.earth = statVal;
                }
            } else if (node.Name == "size") {
                int statVal = 0;
                if (int.TryParse(node.InnerText, out statVal)) {
                    prey.size = statVal;
                }
            } else if (node.Name == "type") {
                int statVal = 0;
                if (int.TryParse(node.InnerText, out statVal)) {
                    prey.type = statVal;
                }
            } else if (node.Name == "article") {
                int statVal = 0;
                if(int.TryParse(node.InnerText, out statVal)) {
                    prey.article = statVal;
                }
            } else if(node.Name == "mastery") {
                prey.mastery = node.InnerText;
            } else if(node.Name == "mastery_sprite") {
                prey.mastery_sprite = node.InnerText;
            } else if(node.Name == "scent") {
                prey.scent = EventXMLParser.CleanString(node.InnerText);
            } else if(node.Name == "abilities") {
                // A new list replaces any earlier abilities, taking each child's text regardless
                // of its element name.
                prey.abilities = new List<string>();
                foreach (XmlNode node2 in node.ChildNodes) {
                    prey.abilities.Add(node2.InnerText);
                }
            } else if(node.Name == "end_combat_health_ratio") {
                float statVal = 0f;
                if (float.TryParse(node.InnerText, out statVal)) {
                    prey.end_combat_health_ratio = statVal;
                }
            } else if(node.Name == "opening_actions") {
                prey.opener = new List<string>();
                foreach (XmlNode node2 in node.ChildNodes) {
                    prey.opener.Add(node2.InnerText);
                }
            } else if (node.Name == "start_at_first_action") {
                // Only "True" sets the flag. SavePreyData writes the element only when the flag is
                // true, and then Boolean.ToString gives exactly that text.
                prey.start_at_first_action = node.InnerText == "True";
            } else if (node.Name == "combat_actions") {
                prey.actions = new List<string>();
                foreach (XmlNode node2 in node.ChildNodes) {
                    prey.actions.Add(node2.InnerText);
                }
            } else if(node.Name == "health_percent_for_phase_two") {
                // The phase-two threshold is kept as read; SavePreyData writes it only when
                // phase-two actions exist.
                float statVal = 0f;
                if (float.TryParse(node.InnerText, out statVal)) {
                    prey.health_percent_for_phase_2 = statVal;
                }
            } else if(node.Name == "phase_two_combat_actions") {
                prey.phase_2_actions = new List<string>();
                foreach (XmlNode node2 in node.ChildNodes) {
                    prey.phase_2_actions.Add(node2.InnerText);
                }
            } else if(node.Name == "summoned_creature_name") {
                prey.summoned_creature_name = node.InnerText;
            } else if(node.Name == "combat_position") {
                int statVal = 0;
                if (int.TryParse(node.InnerText, out statVal)) {
                    prey.combat_position = statVal;
                }
            } else if(node.Name == "combat_size_mod") {
                float statVal = 0f;
                if (float.TryParse(node.InnerText, out statVal)) {
                    prey.combat_size_mod = statVal;
                }
            } else if(node.Name == "far_size_mod") {
                float statVal = 0f;
                if (float.TryParse(node.InnerText, out statVal)) {
                    prey.far_size_mod = statVal;
                }
            } else if(node.Name == "near_size_mod") {
                float statVal = 0f;
                if (float.TryParse(node.InnerText, out statVal)) {
                    prey.near_size_mod = statVal;
                }
            } else if(node.Name == "immediate_size_mod") {
                float statVal = 0f;
                if (float.TryParse(node.InnerText, out statVal)) {
                    prey.immediate_size_mod = statVal;
                }
            } else if(node.Name == "alternate_location_id") {
                prey.alternate_location_id = node.InnerText;
            } else if(node.Name == "ambush_offset") {
                // The nested <x>, <y>, <z> children are read by XMLToVector3; any missing axis
                // stays 0.
                prey.ambush_offset = XMLToVector3(node);
            } else if(node.Name == "chase_height_offset") {
                float statVal = 0f;
                if (float.TryParse(node.InnerText, out statVal)) {
                    prey.chase_height_offset = statVal;
                }
            } else if(node.Name == "success_location") {
                prey.success_location = node.InnerText;
            }

        }

        return prey;
    }

    /// <summary>
    /// Loads every labyrinth definition into an array, using a timestamp cache. When fromInspector
    /// is false and the file's UTC last-write time equals the one stored on
    /// LabyrinthDataHolder.Instance, the holder's labyrinths array is returned unparsed. Otherwise
    /// the file is parsed in full. LabyrinthDataHolder.Instance must be non-null whenever
    /// fromInspector is false.
    /// </summary>
    public static LabyrinthDataHolder.LabyrinthData[] GetLabyrinthData(bool fromInspector = false) {
        string file = GetMainFolder() + "/Data/labyrinth_data.xml";
        // The result list is allocated before the existence check, so it is discarded when the
        // method returns null or the cached array.
        List<LabyrinthDataHolder.LabyrinthData> dataList = new List<LabyrinthDataHolder.LabyrinthData>();
        if (!File.Exists(file)) {
            Debug.LogWarning("Error: Cannot find labyrinth data list at " + file);
            return null;
        }
        // The cached array is whatever the holder's labyrinths field holds; this method never
        // assigns it. The cache is only correct if the caller stores the returned array there
        // after a fresh load.
        if(!fromInspector && DateTime.Equals(File.GetLastWriteTimeUtc(file), LabyrinthDataHolder.Instance.lastWriteTime)) {
            Debug.Log("File at " + file + " has not been updated since last load. Using cached version");
            return LabyrinthDataHolder.Instance.labyrinths;
        }
        if (!fromInspector) {
            // The stamp is recorded before parsing, so if Load throws on malformed XML, the next
            // call with an unchanged file takes the cache path. Calls from the inspector neither
            // read nor update the stamp.
            LabyrinthDataHolder.Instance.lastWriteTime = File.GetLastWriteTimeUtc(file);
        }
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(file);
        XmlNodeList labNodes = xmlDoc.GetElementsByTagName("labyrinth_data");
        foreach (XmlNode node in labNodes) {
            LabyrinthDataHolder.LabyrinthData data = new LabyrinthDataHolder.LabyrinthData();
            
            foreach (XmlNode node2 in node.ChildNodes) {
                switch (node2.Name) {
                    case "name":
                        data.name = node2.InnerText;
                        break;
                    case "rooms":
                        // Rooms are parsed by GetLabyrinthRooms, which returns a List.
                        data.rooms = GetLabyrinthRooms(node2);

                        break;
                    case "steps_in_day":
                        // intVal is declared inside this case but belongs to the whole switch
                        // block's scope. maxEncounterLevel reuses it below, and the out argument
                        // assigns it before any read.
                        int intVal;
                        if (int.TryParse(node2.InnerText, out intVal)) {
                            data.steps_in_day = intVal;
                        }
                        break;
                    case "defaultRoom":
                        data.defaultRoom = node2.InnerText;
                        break;
                    case "labyrinthRoomPrefix":
                        data.labyrinthRoomPrefix = node2.InnerText;
                        break;
                    case "combatBkgName":
                        data.combatBkgName = node2.InnerText;
                        break;
                    case "combatNamePrefix":
                        data.combatNamePrefix = node2.InnerText;
                        break;
                    case "baseEncounterRate":
                        // floatVal is also scoped to the whole switch. encounterIncreaseRate and
                        // each encounterRate reuse it, so moving the declaration into a nested
                        // block would break those later cases at compile time.
                        float floatVal;
                        if (float.TryParse(node2.InnerText, out floatVal)) {
                            data.baseEncounterRate = floatVal;
                        }
                        break;
                    case "encounterIncreaseRate":
                        if (float.TryParse(node2.InnerText, out floatVal)) {
                            data.encounterIncreaseRate = floatVal;
                        }
                        break;
                    case "maxEncounterLevel":
                        if (int.TryParse(node2.InnerText, out intVal)) {
                            data.maxEncounterLevel = intVal;
                        }
                        break;
                    case "encounterFXIntensity":
                        // The curve node is handed over as is; NodeToAnimationCurve descends into
                        // a nested <animation_curve> if one is present, which matches what
                        // SaveLabyrinthData writes.
                        data.encounterFXIntensity = NodeToAnimationCurve(node2);
                        break;
                    case "encounterTables":
                        // Each child of <encounterTables> becomes one EncounterTable whatever its
                        // element name. Its name defaults to an empty string when <tableName> is
                        // missing.
                        List<LabyrinthManager.EncounterTable> tables = new List<LabyrinthManager.EncounterTable>();
                        foreach (XmlNode tableNode in node2.ChildNodes) {
                            string tableName = string.Empty;
                            List<LabyrinthManager.EncounterTable.EncounterEntity> encounters = new List<LabyrinthManager.EncounterTable.EncounterEntity>();
                            foreach (XmlNode tableData in tableNode.ChildNodes) {
                                if(tableData.Name == "tableName") {
                                    tableName = tableData.InnerText;
                                }
                                if(tableData.Name == "encounters") {
                                    // Each child of <encounters> becomes one EncounterEntity. A
                                    // rate that fails to parse leaves the entity's encounterRate
                                    // as constructed.
                                    foreach (XmlNode encounterNode in tableData.ChildNodes) {
                                        LabyrinthManager.EncounterTable.EncounterEntity entity = new LabyrinthManager.EncounterTable.EncounterEntity();
                                        foreach (XmlNode encounterData in encounterNode.ChildNodes) {
                                            switch (encounterData.Name) {
                                                case "encounterName":
                                                    entity.encounterName = encounterData.InnerText;
                                                    break;
                                                case "encounterRate":
                                                    if (float.TryParse(encounterData.InnerText, out floatVal)) {
                                                        entity.encounterRate = floatVal;
                                                    }
                                                    break;
                                                case "encounterID":
                                                    entity.encounterID = encounterData.InnerText;
                                                    break;
                                                case "encounter_end_location":
                                                    entity.encounter_end_location = encounterData.InnerText;
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        encounters.Add(entity);
                                    }
                                }
                            }
                            // The table is built through its constructor from the name and a copy
                            // of the gathered encounters as an array.
                            tables.Add(new LabyrinthManager.EncounterTable(tableName, encounters.ToArray()));
                        }
                        data.encounterTables = tables.ToArray();
                        break;
                    
                    case "newDay":
                        data.newDay = node2.InnerText;
                        break;
                    case "newDayText":
                        data.newDayText = EventXMLParser.CleanString(node2.InnerText);
                        break;
                    case "bgpath":
                        data.bgpath = node2.InnerText;
                        break;
                    case "effectRoot":
                        data.effectRoot = node2.InnerText;
                        break;
                    case "fleeLocation":
                        data.fleeLocation = node2.InnerText;
                        break;
                    case "regularTransition":
                        data.regularTransition = node2.InnerText;
                        break;
                    case "combatTransition":
                        data.combatTransition = node2.InnerText;
                        break;
                    case "baseText":
                        List<string> baseText = new List<string>();
                        foreach (XmlNode baseTextNode in node2.ChildNodes) {
                            // Each child of <baseText> contributes one cleaned string, in document
                            // order.
                            baseText.Add(EventXMLParser.CleanString(baseTextNode.InnerText));
                        }
                        data.baseText = baseText.ToArray();
                        break;
                    case "musicName":
                        data.musicName = node2.InnerText;
                        break;
                    case "musicEffectName":
                        data.musicEffectName = node2.InnerText;
                        break;
                    case "baseAmbName":
                        data.baseAmbName = node2.InnerText;
                        break;
                    case "baseAmbEffectName":
                        data.baseAmbEffectName = node2.InnerText;
                        break;
                    case "moveName":
                        data.moveName = node2.InnerText;
                        break;
                    case "moveEffectName":
                        data.moveEffectName = node2.InnerText;
                        break;
                    case "fName":
                        data.fName = node2.InnerText;
                        break;
                    case "muteAmbName":
                        data.muteAmbName = node2.InnerText;
                        break;
                    case "muteMusName":
                        data.muteMusName = node2.InnerText;
                        break;
                    default:
                        break;
                }
            }
            
            dataList.Add(data);
        }
        return dataList.ToArray();
    }

    /// <summary>
    /// Builds the room list from the children of a &lt;rooms&gt; element, one room per child
    /// whatever its name. Each room reads its name, encounter table, message, effect, background,
    /// path flag, options and f_param.
    /// </summary>
    public static List<LabyrinthRoom> GetLabyrinthRooms(XmlNode roomsNode) {
        List<LabyrinthRoom> roomList = new List<LabyrinthRoom>();
        foreach (XmlNode node in roomsNode.ChildNodes) {
            LabyrinthRoom room = new LabyrinthRoom();
            foreach (XmlNode roomNode in node.ChildNodes) {
                switch (roomNode.Name) {
                    case "name":
                        room.name = roomNode.InnerText;
                        break;
                    case "encounter_table":
                        room.encounter_table = roomNode.InnerText;
                        break;
                    case "roomMessage":
                        room.roomMessage = EventXMLParser.CleanString(roomNode.InnerText);
                        break;
                    case "effect":
                        room.effect = roomNode.InnerText;
                        break;
                    case "backgroundName":
                        room.backgroundName = roomNode.InnerText;
                        break;
                    case "useBGPath":
                        bool boolVal;
                        // bool.TryParse ignores case and surrounding whitespace, so "True", "true"
                        // and " TRUE " all parse. Unlike the "True" comparisons elsewhere,
                        // unreadable text leaves useBGPath unchanged.
                        if (bool.TryParse(roomNode.InnerText, out boolVal)) {
                            room.useBGPath = boolVal;
                        }
                        break;
                    case "labyrinth_options":
                        List<LabyrinthRoom.LabyrinthOption> options = new List<LabyrinthRoom.LabyrinthOption>();
                        foreach (XmlNode option in roomNode.ChildNodes) {
                            // Every child of <labyrinth_options> becomes an option via GetOption,
                            // whatever its element name.
                            LabyrinthRoom.LabyrinthOption opt = GetOption(option);
                            options.Add(opt);
                        }
                        room.labyrinthOptions = options.ToArray();
                        break;
                    case "f_param":
                        // floatVal here is separate from the one in GetLabyrinthData; TryParse
                        // failure keeps the room's f_param.
                        float floatVal = 0;
                        if (float.TryParse(roomNode.InnerText, out floatVal)) {
                            room.f_param = floatVal;
                        }
                        break;
                    default:
                        break;
                }
            }
            roomList.Add(room);
        }
        return roomList;
    }

    /// <summary>
    /// Reads one labyrinth option: a base piece name and a list of destination collections. Each
    /// collection holds a destination loaded by EventXMLParser.LoadDestination, a piece name and a
    /// desired background.
    /// </summary>
    public static LabyrinthRoom.LabyrinthOption GetOption(XmlNode node) {
        LabyrinthRoom.LabyrinthOption option = new LabyrinthRoom.LabyrinthOption();
        foreach (XmlNode optionNode in node.ChildNodes) {
            if (optionNode.Name == "basePiece") {
                option.basePiece = optionNode.InnerText;
            }
            // These are independent ifs, not an else-if chain, but a node's name can match at most
            // one of them. Each <destinations> element replaces the option's array.
            if (optionNode.Name == "destinations") {
                List<LabyrinthRoom.LabyrinthOption.LabyrinthDestinationCollection> destinations = new List<LabyrinthRoom.LabyrinthOption.LabyrinthDestinationCollection>();
                foreach (XmlNode destinationNode in optionNode.ChildNodes) {
                    LabyrinthRoom.LabyrinthOption.LabyrinthDestinationCollection destination = new LabyrinthRoom.LabyrinthOption.LabyrinthDestinationCollection();
                    foreach (XmlNode destinationCollectionNode in destinationNode.ChildNodes) {
                        switch (destinationCollectionNode.Name) {
                            case "destination":
                                // The <destination> element itself is passed to LoadDestination,
                                // which reads its children.
                                destination.destination = EventXMLParser.LoadDestination(destinationCollectionNode);
                                break;
                            case "piece":
                                destination.piece = destinationCollectionNode.InnerText;
                                break;
                            case "desiredBG":
                                destination.desiredBG = destinationCollectionNode.InnerText;
                                break;
                            default:
                                break;
                        }
                    }
                    destinations.Add(destination);
                }
                option.destinations = destinations.ToArray();
            }
        }
        return option;
    }

    #endregion

    #region SavingXMLData
    /// <summary>
    /// Writes the abilities table as XML text and overwrites abilities.xml with it. requirements,
    /// tags, costsToUse and influencesOnUse are all enumerated directly, so each must be non-null
    /// even when empty. Names and descriptions are written without escaping.
    /// </summary>
    public static void SaveAbilityList(Ability[] abilities) {
        // The output is built by string concatenation, so the file is only written after every
        // ability has been rendered. An exception part way through leaves the existing file
        // untouched.
        string output = "<abilities>\n";
        foreach (Ability ability in abilities) {
            output += "\t<ability>\n";
            output += "\t\t<ability_id>" + ability.abilityID + "</ability_id>\n";
            output += "\t\t<ability_name>" + ability.abilityName + "</ability_name>\n";
            output += "\t\t<description>" + ability.description + "</description>\n";
            output += "\t\t<grade_up>" + ability.gradeUpText + "</grade_up>\n";
            output += "\t\t<requirements>\n";
            // Each requirement writes all seven dependence fields, including unused ones, so a
            // reload reproduces every value.
            foreach (EventOptionStatDependence req in ability.requirements) {
                output += "\t\t\t<dependence>\n";
                output += "\t\t\t\t<stat>" + req.stat + "</stat>\n";
                output += "\t\t\t\t<min>" + req.stat_dependence_min + "</min>\n";
                output += "\t\t\t\t<min_multiplier>" + req.stat_min_multiplier + "</min_multiplier>\n";
                output += "\t\t\t\t<min_stat>" + req.stat_min_stat + "</min_stat>\n";
                output += "\t\t\t\t<max>" + req.stat_dependence_max + "</max>\n";
                output += "\t\t\t\t<max_multiplier>" + req.stat_max_multiplier + "</max_multiplier>\n";
                output += "\t\t\t\t<max_stat>" + req.stat_max_stat + "</max_stat>\n";
                output += "\t\t\t</dependence>\n";
            }
            output += "\t\t</requirements>\n";
            output += "\t\t<tags>\n";
            foreach (string tag in ability.tags) {
                output += "\t\t\t<tag>" + tag + "</tag>\n";
            }
            output += "\t\t</tags>\n";
            // Boolean.ToString produces "True" or "False", which is the exact text GetAbility
            // compares against.
            output += "\t\t<activatable>" + ability.isActivatable + "</activatable>\n";
            output += "\t\t<costs_to_activate>\n";
            foreach (ActionManager.Cost cost in ability.costsToUse) {
                output += "\t\t\t<cost>\n";
                output += "\t\t\t\t<attribute>" + cost.attribute + "</attribute>\n";
                // Floats concatenate with the current culture's formatting, the same culture
                // float.Parse uses on load.
                output += "\t\t\t\t<amount>" + cost.amount + "</amount>\n";
                output += "\t\t\t</cost>\n";
            }
            output += "\t\t</costs_to_activate>\n";
            output += "\t\t<influences_on_activate>\n";
            foreach (EventOptionStatInfluence influence in ability.influencesOnUse) {
                output += "\t\t\t<influence>\n";
                output += "\t\t\t\t<stat>" + influence.stat + "</stat>\n";
                output += "\t\t\t\t<influencer>" + influence.stat_influencer + "</influencer>\n";
                // The influence type is written as "add" when stat_behavior is Add and as "set"
                // for any other value.
                output += "\t\t\t\t<type>" + (influence.stat_behavior == EventOptionStatInfluence.InfluenceType.Add ? "add" : "set") + "</type>\n";
                output += "\t\t\t\t<mirror_as_temporary>" + (influence.mirror_as_temporary ? "true" : "false") + "</mirror_as_temporary>\n";
                output += "\t\t\t\t<multiplier>" + influence.stat_multiplier + "</multiplier>\n";
                output += "\t\t\t\t<offset>" + influence.stat_influence + "</offset>\n";
                output += "\t\t\t</influence>\n";
            }
            output += "\t\t</influences_on_activate>\n";
            output += "\t</ability>\n";
        }
        output += "</abilities>\n";
        // WriteAllText replaces the whole file. Records not in the passed array are removed from
        // disk.
        File.WriteAllText(GetMainFolder() + "/Data/abilities.xml", output);
    }

    /// <summary>
    /// Writes every treasure back to treasures.xml under the element names GetTreasure reads. The
    /// description, researched description, depleted description and use message go through
    /// EscapeCharacters.
    /// </summary>
    public static void SaveTreasureList(TreasureManager.TreasureInformation[] treasures) {
        string output = "<treasures>\n";
        foreach (TreasureManager.TreasureInformation treasure in treasures) {
            output += "\t<treasure>\n";
            output += "\t\t<treasure_name>" + treasure.name + "</treasure_name>\n";
            output += "\t\t<treasure_id>" + treasure.attribute_id + "</treasure_id>\n";
            // The sprite's asset name is preferred when a sprite is loaded, otherwise the stored
            // image string. GetTreasure prefixes "Treasures/" again on load.
            output += "\t\t<treasure_image>" + (treasure.imageSprite == null ? treasure.image : treasure.imageSprite.name) + "</treasure_image>\n";
            output += "\t\t<desc>" + EventXMLParser.EscapeCharacters(treasure.description) + "</desc>\n";
            output += "\t\t<researched_desc>" + EventXMLParser.EscapeCharacters(treasure.researchedDesc) + "</researched_desc>\n";
            output += "\t\t<depleted_desc>" + EventXMLParser.EscapeCharacters(treasure.depletedDesc) + "</depleted_desc>\n";
            output += "\t\t<value>" + treasure.value + "</value>\n";
            output += "\t\t<stackable>" + treasure.stackable + "</stackable>\n";
            // is_tail_treasure goes back under <activated>, the name GetTreasure reads it from.
            output += "\t\t<activated>" + treasure.is_tail_treasure + "</activated>\n";
            output += "\t\t<uses>" + treasure.maxUses + "</uses>\n";
            output += "\t\t<requires_research_to_use>" + treasure.requiresResearchToUse + "</requires_research_to_use>\n";
            output += "\t\t<researchable>" + treasure.isResearchable + "</researchable>\n";
            output += "\t\t<combat_action>" + treasure.combatAction + "</combat_action>\n";
            output += "\t\t<use_message>" + EventXMLParser.EscapeCharacters(treasure.activationMessage) + "</use_message>\n";
            output += "\t\t<stat_influences>\n";
            foreach (TreasureManager.TreasureInformation.Cost cost in treasure.costs) {
                output += "\t\t\t<stat_influence>\n";
                // Frequency is written with GetFrequencyAsString so that SetFrequencyByString can
                // read it back.
                output += "\t\t\t\t<frequency>" + cost.GetFrequencyAsString() + "</frequency>\n";
                output += "\t\t\t\t<influences>\n";
                foreach (EventOptionStatInfluence influence in cost.influence) {
                    output += "\t\t\t\t\t<influence>\n";
                    output += "\t\t\t\t\t\t<stat>" + influence.stat + "</stat>\n";
                    output += "\t\t\t\t\t\t<influencer>" + influence.stat_influencer + "</influencer>\n";
                    output += "\t\t\t\t\t\t<type>" + (influence.stat_behavior == EventOptionStatInfluence.InfluenceType.Add ? "add" : "set") + "</type>\n";
                    output += "\t\t\t\t\t\t<mirror_as_temporary>" + (influence.mirror_as_temporary ? "true" : "false") + "</mirror_as_temporary>\n";
                    output += "\t\t\t\t\t\t<multiplier>" + influence.stat_multiplier + "</multiplier>\n";
                    output += "\t\t\t\t\t\t<offset>" + influence.stat_influence + "</offset>\n";
                    output += "\t\t\t\t\t</influence>\n";
                }
                output += "\t\t\t\t</influences>\n";
                output += "\t\t\t\t<requirements>\n";
                // cost.dependences is enumerated directly; GetStatInfluence always creates it, but
                // a Cost built elsewhere must also set it.
                foreach (EventOptionStatDependence requirement in cost.dependences) {
                    output += "\t\t\t\t\t<dependence>\n";
                    output += "\t\t\t\t\t\t<stat>" + requirement.stat + "</stat>\n";
                    output += "\t\t\t\t\t\t<min>" + requirement.stat_dependence_min + "</min>\n";
                    output += "\t\t\t\t\t\t<min_multiplier>" + requirement.stat_min_multiplier + "</min_multiplier>\n";
                    output += "\t\t\t\t\t\t<min_stat>" + requirement.stat_min_stat + "</min_stat>\n";
                    output += "\t\t\t\t\t\t<max>" + requirement.stat_dependence_max + "</max>\n";
                    output += "\t\t\t\t\t\t<max_multiplier>" + requirement.stat_max_multiplier + "</max_multiplier>\n";
                    output += "\t\t\t\t\t\t<max_stat>" + requirement.stat_max_stat + "</max_stat>\n";
                    output += "\t\t\t\t\t</dependence>\n";
                }
                output += "\t\t\t\t</requirements>\n";
                output += "\t\t\t</stat_influence>\n";

            }
            output += "\t\t</stat_influences>\n";

            output += "\t</treasure>\n";
        }
        output += "</treasures>\n";
        File.WriteAllText(GetMainFolder() + "/Data/treasures.xml", output);
    }

    /// <summary>
    /// Writes the action table to actions.xml. tags, damages, influences, costs and both flavour
    /// text arrays are enumerated directly, so each must be non-null. Only the descriptive texts
    /// are escaped.
    /// </summary>
    public static void SaveCombatActions(ActionManager.Action[] actions) {
        string output = "<actions>\n";
        foreach (ActionManager.Action action in actions) {
            output += "\t<action>\n";
            output += "\t\t<action_name>" + action.actionName + "</action_name>\n";
            output += "\t\t<action_id>" + action.actionID + "</action_id>\n";
            // GetStatName gives the text written as attribute_type, which SetAttackAttribute
            // parses on load.
            output += "\t\t<attribute_type>" + action.GetStatName() + "</attribute_type>\n";
            output += "\t\t<tags>\n";
            foreach (string tag in action.tags) {
                output += "\t\t\t<tag>" + tag + "</tag>\n";
            }
            output += "\t\t</tags>\n";
            // The fixed folder is prefixed to the sprite's name so that GetAction's Resources.Load
            // finds it again. Without an icon the literal text "null" is written.
            output += "\t\t<icon>" + (action.icon != null ? "UI/Combat UI/elementbuttons/" + action.icon.name : "null") + "</icon>\n";
            output += "\t\t<damages>\n";
            foreach (ActionManager.Damage damage in action.damages) {
                output += "\t\t\t<damage>\n";
                output += "\t\t\t\t<damage_attribute>" + damage.damageAttribute + "</damage_attribute>\n";
                output += "\t\t\t\t<multiplier>" + damage.multiplier + "</multiplier>\n";
                // attackType is concatenated with its default string form, and SetDamageType reads
                // it back on load.
                output += "\t\t\t\t<damage_type>" + damage.attackType + "</damage_type>\n";
                output += "\t\t\t\t<is_bonus_damage>" + damage.isBonus + "</is_bonus_damage>\n";
                output += "\t\t\t\t<is_non_bonus_damage>" + damage.nonBonus + "</is_non_bonus_damage>\n";
                output += "\t\t\t\t<targets_self>" + damage.targetsSelf + "</targets_self>\n";
                output += "\t\t\t\t<damage_cap>\n";
                // damageCap is dereferenced for every damage, so it must be non-null for each
                // entry.
                output += "\t\t\t\t\t<damage_cap_attribute>" + damage.damageCap.damageAttribute + "</damage_cap_attribute>\n";
                output += "\t\t\t\t\t<damage_cap_multiplier>" + damage.damageCap.multiplier + "</damage_cap_multiplier>\n";
                output += "\t\t\t\t</damage_cap>\n";
                output += "\t\t\t</damage>\n";
            }
            output += "\t\t</damages>\n";
            output += "\t\t<status_effects>\n";
            foreach (ActionManager.Influencer influence in action.influences) {
                output += "\t\t\t<status_effect>\n";
                output += "\t\t\t\t<influence_id>" + influence.influenceID + "</influence_id>\n";
                output += "\t\t\t\t<duration>" + influence.duration + "</duration>\n";
                output += "\t\t\t\t<is_bonus_effect>" + influence.isBonus + "</is_bonus_effect>\n";
                output += "\t\t\t\t<is_non_bonus_effect>" + influence.nonBonus + "</is_non_bonus_effect>\n";
                output += "\t\t\t\t<targets_self>" + influence.targetsSelf + "</targets_self>\n";
                output += "\t\t\t\t<arguments>" + influence.arguments + "</arguments>\n";
                output += "\t\t\t</status_effect>\n";
            }
            output += "\t\t</status_effects>\n";
            output += "\t\t<costs>\n";
            foreach (ActionManager.Cost cost in action.costs) {
                output += "\t\t\t<cost>\n";
                output += "\t\t\t\t<attribute>" + cost.attribute + "</attribute>\n";
                output += "\t\t\t\t<amount>" + cost.amount + "</amount>\n";
                output += "\t\t\t</cost>\n";
            }
            output += "\t\t</costs>\n";
            output += "\t\t<ignore_punctuation>" + action.ignorePunctuation + "</ignore_punctuation>\n";
            
            // Escaping is applied to description, flavour and bonus texts; GetAction cleans these
            // same elements on load.
            output += "\t\t<description>" + EventXMLParser.EscapeCharacters(action.description) + "</description>\n";
            output += "\t\t<player_flavor_texts>\n";
            foreach(string str in action.playerflavorTexts) {
                output += "\t\t\t<player_flavor_text>" + EventXMLParser.EscapeCharacters(str) + "</player_flavor_text>\n";
            }
            output += "\t\t</player_flavor_texts>\n";
            output += "\t\t<player_bonus_text>" + EventXMLParser.EscapeCharacters(action.playerBonusText) + "</player_bonus_text>\n";
            output += "\t\t<enemy_flavor_texts>\n";
            foreach (string str in action.enemyflavorTexts) {
                output += "\t\t\t<enemy_flavor_text>" + EventXMLParser.EscapeCharacters(str) + "</enemy_flavor_text>\n";
            }
            output += "\t\t</enemy_flavor_texts>\n";
            output += "\t\t<enemy_bonus_text>" + EventXMLParser.EscapeCharacters(action.enemyBonusText) + "</enemy_bonus_text>\n";
            output += "\t\t<pre_effect>" + action.preEffectString + "</pre_effect>\n";
            output += "\t\t<core_effect>" + action.coreEffectString + "</core_effect>\n";
            output += "\t\t<bonus_effect>" + action.bonusEffectString + "</bonus_effect>\n";
            output += "\t\t<after_effect>" + action.afterEffectString + "</after_effect>\n";
            output += "\t</action>\n";
        }
        output += "</actions>\n";
        File.WriteAllText(GetMainFolder() + "/Data/actions.xml", output);
    }

    /// <summary>
    /// Writes the status effect table to status_effects.xml, with the damage block and the three
    /// destination lists rendered inline. statEffects, the three destination arrays, and each
    /// destination's stat_check, influences and effects_to_apply are enumerated directly, so none
    /// may be null.
    /// </summary>
    public static void SaveStatusEffects(StatusEffectsManager.StatusEffect[] statusEffects) {
        string output = "<status_effects>\n";
        foreach (StatusEffectsManager.StatusEffect effect in statusEffects) {
            output += "\t<status_effect>\n";
            output += "\t\t<id>" + effect.effectID + "</id>\n";
            output += "\t\t<desc>" + EventXMLParser.EscapeCharacters(effect.descriptionText) + "</desc>\n";
            output += "\t\t<affects_attributes>" + effect.affectsAttributes + "</affects_attributes>\n";
            output += "\t\t<affects_health>" + effect.affectsHealth + "</affects_health>\n";
            output += "\t\t<special_effect>" + effect.special + "</special_effect>\n";
            output += "\t\t<is_injury_state>" + effect.injuryState + "</is_injury_state>\n";
            output += "\t\t<stat_modifiers>\n";
            foreach (StatusEffectsManager.StatusEffect.StatAndEffect stat in effect.statEffects) {
                output += "\t\t\t<stat_modifier>\n";
                output += "\t\t\t\t<stat>" + stat.stat + "</stat>\n";
                output += "\t\t\t\t<modifier>" + stat.effect + "</modifier>\n";
                output += "\t\t\t\t<is_additive>" + stat.isAdditive + "</is_additive>\n";
                output += "\t\t\t</stat_modifier>\n";
            }
            output += "\t\t</stat_modifiers>\n";
            output += "\t\t<damage>\n";
            // effect.damage and its damageCap are both dereferenced, so every status effect must
            // carry a damage object with a cap, even if unused.
            output += "\t\t\t<damage_attribute>" + effect.damage.damageAttribute + "</damage_attribute>\n";
            output += "\t\t\t<multiplier>" + effect.damage.multiplier + "</multiplier>\n";
            output += "\t\t\t<damage_type>" + effect.damage.attackType + "</damage_type>\n";
            output += "\t\t\t<is_bonus_damage>" + effect.damage.isBonus + "</is_bonus_damage>\n";
            output += "\t\t\t<is_non_bonus_damage>" + effect.damage.nonBonus + "</is_non_bonus_damage>\n";
            output += "\t\t\t<targets_self>" + effect.damage.targetsSelf + "</targets_self>\n";
            output += "\t\t\t<damage_cap>\n";
            output += "\t\t\t\t<damage_cap_attribute>" + effect.damage.damageCap.damageAttribute + "</damage_cap_attribute>\n";
            output += "\t\t\t\t<damage_cap_multiplier>" + effect.damage.damageCap.multiplier + "</damage_cap_multiplier>\n";
            output += "\t\t\t</damage_cap>\n";
            output += "\t\t</damage>\n";
            output += "\t\t<special_effects_destinations>\n";
            // Each destination writes its id, transition, start-on-break number, dependencies,
            // influences and visual effects. The other two destination loops below repeat this
            // layout exactly.
            foreach (EventDestination destination in effect.specialEffectsDest) {
                output += "\t\t\t<destination>\n";
                output += "\t\t\t\t<destination_id>" + destination.destination_ID + "</destination_id>\n";
                output += "\t\t\t\t<transition>" + destination.transition_type + "</transition>\n";
                output += "\t\t\t\t<start_on_break>" + destination.start_on_break_number + "</start_on_break>\n";
                output += "\t\t\t\t<dependencies>\n";
                foreach (EventOptionStatDependence requirement in destination.stat_check) {
                    output += "\t\t\t\t\t<dependence>\n";
                    output += "\t\t\t\t\t\t<stat>" + requirement.stat + "</stat>\n";
                    
                    output += "\t\t\t\t\t\t<min>" + requirement.stat_dependence_min + "</min>\n";
                    output += "\t\t\t\t\t\t<min_multiplier>" + requirement.stat_min_multiplier + "</min_multiplier>\n";
                    output += "\t\t\t\t\t\t<min_stat>" + requirement.stat_min_stat + "</min_stat>\n";
                    output += "\t\t\t\t\t\t<max>" + requirement.stat_dependence_max + "</max>\n";
                    output += "\t\t\t\t\t\t<max_multiplier>" + requirement.stat_max_multiplier + "</max_multiplier>\n";
                    output += "\t\t\t\t\t\t<max_stat>" + requirement.stat_max_stat + "</max_stat>\n";
                    output += "\t\t\t\t\t</dependence>\n";
                }
                output += "\t\t\t\t</dependencies>\n";
                output += "\t\t\t\t<influences>\n";
                foreach (EventOptionStatInfluence influence in destination.influences) {
                    output += "\t\t\t\t\t<influence>\n";
                    output += "\t\t\t\t\t\t\t<stat>" + influence.stat + "</stat>\n";
                    output += "\t\t\t\t\t<influencer>" + influence.stat_influencer + "</influencer>\n";
                    output += "\t\t\t\t\t\t\t<type>" + (influence.stat_behavior == EventOptionStatInfluence.InfluenceType.Add ? "add" : "set") + "</type>\n";
                    output += "\t\t\t\t\t\t\t<mirror_as_temporary>" + (influence.mirror_as_temporary ? "true" : "false") + "</mirror_as_temporary>\n";
                    output += "\t\t\t\t\t\t\t<multiplier>" + influence.stat_multiplier + "</multiplier>\n";
                    output += "\t\t\t\t\t\t\t<offset>" + influence.stat_influence + "</offset>\n";
                    output += "\t\t\t\t\t</influence>\n";
                }
                output += "\t\t\t\t</influences>\n";
                output += "\t\t\t\t<effects>\n";
                // Each visual effect writes its name, start delay and id.
                foreach (FXEffect fxEffect in destination.effects_to_apply) {
                    output += "\t\t\t\t\t<effect>\n";
                    output += "\t\t\t\t\t\t\t<effect_name>" + fxEffect.effect_name + "</effect_name>\n";
                    output += "\t\t\t\t\t\t\t<delay_time>" + fxEffect.start_delay + "</delay_time>\n";
                    output += "\t\t\t\t\t\t\t<effect_id>" + fxEffect.effect_id + "</effect_id>\n";
                    output += "\t\t\t\t\t</effect>\n";
                }
                output += "\t\t\t\t</effects>\n";
                output += "\t\t\t</destination>\n";

            }
            output += "\t\t</special_effects_destinations>\n";
            output += "\t\t<on_apply_destinations>\n";
            // Same layout as the special effects destinations, written under
            // <on_apply_destinations> for the onApplyDest array.
            foreach (EventDestination destination in effect.onApplyDest) {
                output += "\t\t\t<destination>\n";
                output += "\t\t\t\t<destination_id>" + destination.destination_ID + "</destination_id>\n";
                output += "\t\t\t\t<transition>" + destination.transition_type + "</transition>\n";
                output += "\t\t\t\t<start_on_break>" + destination.start_on_break_number + "</start_on_break>\n";
                output += "\t\t\t\t<dependencies>\n";
                foreach (EventOptionStatDependence requirement in destination.stat_check) {
                    output += "\t\t\t\t\t<dependence>\n";
                    output += "\t\t\t\t\t\t<stat>" + requirement.stat + "</stat>\n";

                    output += "\t\t\t\t\t\t<min>" + requirement.stat_dependence_min + "</min>\n";
                    output += "\t\t\t\t\t\t<min_multiplier>" + requirement.stat_min_multiplier + "</min_multiplier>\n";
                    output += "\t\t\t\t\t\t<min_stat>" + requirement.stat_min_stat + "</min_stat>\n";
                    output += "\t\t\t\t\t\t<max>" + requirement.stat_dependence_max + "</max>\n";
                    output += "\t\t\t\t\t\t<max_multiplier>" + requirement.stat_max_multiplier + "</max_multiplier>\n";
                    output += "\t\t\t\t\t\t<max_stat>" + requirement.stat_max_stat + "</max_stat>\n";
                    output += "\t\t\t\t\t</dependence>\n";
                }
                output += "\t\t\t\t</dependencies>\n";
                output += "\t\t\t\t<influences>\n";
                foreach (EventOptionStatInfluence influence in destination.influences) {
                    output += "\t\t\t\t\t<influence>\n";
                    output += "\t\t\t\t\t\t\t<stat>" + influence.stat + "</stat>\n";
                    output += "\t\t\t\t\t<influencer>" + influence.stat_influencer + "</influencer>\n";
                    output += "\t\t\t\t\t\t\t<type>" + (influence.stat_behavior == EventOptionStatInfluence.InfluenceType.Add ? "add" : "set") + "</type>\n";
                    output += "\t\t\t\t\t\t\t<mirror_as_temporary>" + (influence.mirror_as_temporary ? "true" : "false") + "</mirror_as_temporary>\n";
                    output += "\t\t\t\t\t\t\t<multiplier>" + influence.stat_multiplier + "</multiplier>\n";
                    output += "\t\t\t\t\t\t\t<offset>" + influence.stat_influence + "</offset>\n";
                    output += "\t\t\t\t\t</influence>\n";
                }
                output += "\t\t\t\t</influences>\n";
                output += "\t\t\t\t<effects>\n";
                foreach (FXEffect fxEffect in destination.effects_to_apply) {
                    output += "\t\t\t\t\t<effect>\n";
                    output += "\t\t\t\t\t\t\t<effect_name>" + fxEffect.effect_name + "</effect_name>\n";
                    output += "\t\t\t\t\t\t\t<delay_time>" + fxEffect.start_delay + "</delay_time>\n";
                    output += "\t\t\t\t\t\t\t<effect_id>" + fxEffect.effect_id + "</effect_id>\n";
                    output += "\t\t\t\t\t</effect>\n";
                }
                output += "\t\t\t\t</effects>\n";
                output += "\t\t\t</destination>\n";

            }
            output += "\t\t</on_apply_destinations>\n";
            output += "\t\t<on_remove_destinations>\n";
            // Same layout again, for onRemoveDest, matching the element name GetStatusEffect
            // reads.
            foreach (EventDestination destination in effect.onRemoveDest) {
                output += "\t\t\t<destination>\n";
                output += "\t\t\t\t<destination_id>" + destination.destination_ID + "</destination_id>\n";
                output += "\t\t\t\t<transition>" + destination.transition_type + "</transition>\n";
                output += "\t\t\t\t<start_on_break>" + destination.start_on_break_number + "</start_on_break>\n";
                output += "\t\t\t\t<dependencies>\n";
                foreach (EventOptionStatDependence requirement in destination.stat_check) {
                    output += "\t\t\t\t\t<dependence>\n";
                    output += "\t\t\t\t\t\t<stat>" + requirement.stat + "</stat>\n";

                    output += "\t\t\t\t\t\t<min>" + requirement.stat_dependence_min + "</min>\n";
                    output += "\t\t\t\t\t\t<min_multiplier>" + requirement.stat_min_multiplier + "</min_multiplier>\n";
                    output += "\t\t\t\t\t\t<min_stat>" + requirement.stat_min_stat + "</min_stat>\n";
                    output += "\t\t\t\t\t\t<max>" + requirement.stat_dependence_max + "</max>\n";
                    output += "\t\t\t\t\t\t<max_multiplier>" + requirement.stat_max_multiplier + "</max_multiplier>\n";
                    output += "\t\t\t\t\t\t<max_stat>" + requirement.stat_max_stat + "</max_stat>\n";
                    output += "\t\t\t\t\t</dependence>\n";
                }
                output += "\t\t\t\t</dependencies>\n";
                output += "\t\t\t\t<influences>\n";
                foreach (EventOptionStatInfluence influence in destination.influences) {
                    output += "\t\t\t\t\t<influence>\n";
                    output += "\t\t\t\t\t\t\t<stat>" + influence.stat + "</stat>\n";
                    output += "\t\t\t\t\t<influencer>" + influence.stat_influencer + "</influencer>\n";
                    output += "\t\t\t\t\t\t\t<type>" + (influence.stat_behavior == EventOptionStatInfluence.InfluenceType.Add ? "add" : "set") + "</type>\n";
                    output += "\t\t\t\t\t\t\t<mirror_as_temporary>" + (influence.mirror_as_temporary ? "true" : "false") + "</mirror_as_temporary>\n";
                    output += "\t\t\t\t\t\t\t<multiplier>" + influence.stat_multiplier + "</multiplier>\n";
                    output += "\t\t\t\t\t\t\t<offset>" + influence.stat_influence + "</offset>\n";
                    output += "\t\t\t\t\t</influence>\n";
                }
                output += "\t\t\t\t</influences>\n";
                output += "\t\t\t\t<effects>\n";
                foreach (FXEffect fxEffect in destination.effects_to_apply) {
                    output += "\t\t\t\t\t<effect>\n";
                    output += "\t\t\t\t\t\t\t<effect_name>" + fxEffect.effect_name + "</effect_name>\n";
                    output += "\t\t\t\t\t\t\t<delay_time>" + fxEffect.start_delay + "</delay_time>\n";
                    output += "\t\t\t\t\t\t\t<effect_id>" + fxEffect.effect_id + "</effect_id>\n";
                    output += "\t\t\t\t\t</effect>\n";
                }
                output += "\t\t\t\t</effects>\n";
                output += "\t\t\t</destination>\n";

            }
            output += "\t\t</on_remove_destinations>\n";
            output += "\t</status_effect>\n";
        }
        output += "</status_effects>\n";
        File.WriteAllText(GetMainFolder() + "/Data/status_effects.xml", output);
    }

    /// <summary>
    /// Writes the mastery table to mastery_data.xml with the root &lt;masteries&gt;; the loader
    /// only looks for &lt;mastery&gt; elements, so the root name is not read. influences must be
    /// non-null.
    /// </summary>
    public static void SaveMasteryData(PreyMasteryManager.mastery[] masteries) {
        string output = "<masteries>\n";
        foreach (PreyMasteryManager.mastery mastery in masteries) {
            output += "\t<mastery>\n";

            // mastery_to_check goes back under <mastery_id>, the name GetMasteryData reads it
            // from.
            output += "\t\t<mastery_id>" +  mastery.mastery_to_check+ "</mastery_id>\n";
            output += "\t\t<prey_name>" + mastery.prey_name + "</prey_name>\n";
            output += "\t\t<influences>\n";
            foreach (EventOptionStatInfluence influence in mastery.influences) {
                output += "\t\t\t<influence>\n";
                output += "\t\t\t\t<stat>" + influence.stat + "</stat>\n";
                output += "\t\t\t\t<influencer>" + influence.stat_influencer + "</influencer>\n";
                output += "\t\t\t\t<type>" + (influence.stat_behavior == EventOptionStatInfluence.InfluenceType.Add ? "add" : "set") + "</type>\n";
                output += "\t\t\t\t<mirror_as_temporary>" + (influence.mirror_as_temporary ? "true" : "false") + "</mirror_as_temporary>\n";
                output += "\t\t\t\t<multiplier>" + influence.stat_multiplier + "</multiplier>\n";
                output += "\t\t\t\t<offset>" + influence.stat_influence + "</offset>\n";
                output += "\t\t\t</influence>\n";
            }
            output += "\t\t</influences>\n";
            // The poem is written last and unescaped, while the loader cleans it.
            output += "\t\t<mastery_poem>" + mastery.text + "</mastery_poem>\n";
            output += "\t</mastery>\n";
        }
        output += "</masteries>\n";
        File.WriteAllText(GetMainFolder() + "/Data/mastery_data.xml", output);
    }

    /// <summary>
    /// Writes hunting grounds to hunting_ground_data.xml. Each prey entry is written as
    /// &lt;prey_list_entry&gt;; the loader accepts any child name there. possiblePreyList must be
    /// non-null.
    /// </summary>
    public static void SaveHuntingGroundData(HuntingGroundDataHolder.HuntingGroundData[] hgData) {
        string output = "<hunting_grounds>\n";
        foreach(HuntingGroundDataHolder.HuntingGroundData hg in hgData) {
            output += "\t<hunting_ground>\n";
            output += "\t\t<hunting_ground_id>" +  hg.id+ "</hunting_ground_id>\n";
            output += "\t\t<event_body>" + hg.eventBody + "</event_body>\n";
            output += "\t\t<hunt_complete_event_body>" + hg.eventBody_finished + "</hunt_complete_event_body>\n";
            output += "\t\t<prey_list>\n";
            foreach (HuntingGroundEventGenerator.PreyListEntry pd in hg.possiblePreyList) {
                output += "\t\t\t<prey_list_entry>\n";
                output += "\t\t\t\t<prey_id>" + pd.preyID + "</prey_id>\n";
                // Probabilities are written in the current culture's float format, which
                // float.Parse expects on load.
                output += "\t\t\t\t<prey_probability>" + pd.probability + "</prey_probability>\n";
                output += "\t\t\t</prey_list_entry>\n";
            }
            output += "\t\t</prey_list>\n";
            output += "\t</hunting_ground>\n";
        }
        output += "</hunting_grounds>\n";
        File.WriteAllText(GetMainFolder() + "/Data/hunting_ground_data.xml", output);

    }

    /// <summary>
    /// Each entry renders itself through ToXML with one tab of indent, so the gallery format is
    /// defined by GalleryEntry rather than here.
    /// </summary>
    public static void SaveGalleryData(List <GalleryEntry> galleryEntries) {
        string output = "<gallery_entries>\n";
        foreach(GalleryEntry ge in galleryEntries) {
            output += ge.ToXML("\t");
        }
        output += "</gallery_entries>\n";
        File.WriteAllText(GetMainFolder() + "/Data/gallery.xml", output);
    }

    /// <summary>
    /// Writes prey definitions to prey_data.xml. The id, name, stats, size, type, article, mastery
    /// fields, scent, combat actions, position and size mods are always written; other fields are
    /// left out when null, empty, zero or false. The loader then leaves those fields at their
    /// defaults.
    /// </summary>
    public static void SavePreyData(List<PreyDataHolder.PreyData> data) {
        string output = "<prey_data_list>\n";
        foreach (PreyDataHolder.PreyData prey in data) {
            output += "\t<prey_data>\n";

            // The id is written as stored; GetPreyData upper-cases it and replaces spaces on the
            // next load.
            output += "\t\t<id>" + prey.id + "</id>\n";
            output += "\t\t<name>" + prey.name + "</name>\n";
            output += "\t\t<air>" + prey.air + "</air>\n";
            output += "\t\t<fire>" + prey.fire + "</fire>\n";
            output += "\t\t<water>" + prey.water + "</water>\n";
            output += "\t\t<earth>" + prey.earth + "</earth>\n";
            output += "\t\t<size>" + prey.size + "</size>\n";
            output += "\t\t<type>" + prey.type + "</type>\n";
            output += "\t\t<article>" + prey.article + "</article>\n";
            output += "\t\t<mastery>" + prey.mastery + "</mastery>\n";
            output += "\t\t<mastery_sprite>" + prey.mastery_sprite + "</mastery_sprite>\n";
            output += "\t\t<scent>" + prey.scent + "</scent>\n";

            // actions has to be non-null, because foreach is used on it directly; the optional
            // lists are left out when null or empty.
            if (prey.abilities != null && prey.abilities.Count != 0) {
                output += "\t\t<abilities>\n";
                foreach(string ability in prey.abilities) {
                    output += "\t\t\t<ability>" + ability + "</ability>\n";
                }
                output += "\t\t</abilities>\n";
            }

            // A ratio of exactly 0 is omitted, and on reload the field keeps the new PreyData's
            // value.
            if(prey.end_combat_health_ratio != 0) {
                output += "\t\t<end_combat_health_ratio>" + prey.end_combat_health_ratio + "</end_combat_health_ratio>\n";
            }

            if (prey.opener != null && prey.opener.Count != 0) {
                output += "\t\t<opening_actions>\n";
                foreach(string action in prey.opener) {
                    output += "\t\t\t<action>" + action + "</action>\n";
                }
                output += "\t\t</opening_actions>\n";
            }

            // The element is written only when true, so a false flag loads back as the default.
            if (prey.start_at_first_action) {
                output += "\t\t<start_at_first_action>" + prey.start_at_first_action + "</start_at_first_action>\n";
            }
            
            output += "\t\t<combat_actions>\n";
            foreach (string action in prey.actions) {
                output += "\t\t\t<action>" + action + "</action>\n";
            }
            output += "\t\t</combat_actions>\n";

            if (prey.phase_2_actions != null && prey.phase_2_actions.Count != 0) {
                // The phase-two threshold is written only together with phase-two actions, so a
                // threshold with an empty action list is dropped.
                output += "\t\t<health_percent_for_phase_two>" + prey.health_percent_for_phase_2 + "</health_percent_for_phase_two>\n";
                output += "\t\t<phase_two_combat_actions>\n";
                foreach (string action in prey.phase_2_actions) {
                    output += "\t\t\t<action>" + action + "</action>\n";
                }
                output += "\t\t</phase_two_combat_actions>\n";
            }

            // Only an exactly empty string is skipped; a null name passes this test and
            // concatenates as an empty element.
            if (prey.summoned_creature_name != string.Empty) {
                output += "\t\t<summoned_creature_name>" + prey.summoned_creature_name + "</summoned_creature_name>\n";
            }

            output += "\t\t<combat_position>" + prey.combat_position + "</combat_position>\n";
            output += "\t\t<combat_size_mod>" + prey.combat_size_mod + "</combat_size_mod>\n";
            output += "\t\t<far_size_mod>" + prey.far_size_mod + "</far_size_mod>\n";
            output += "\t\t<near_size_mod>" + prey.near_size_mod + "</near_size_mod>\n";
            output += "\t\t<immediate_size_mod>" + prey.immediate_size_mod + "</immediate_size_mod>\n";
            output += "\t\t<alternate_location_id>" + prey.alternate_location_id + "</alternate_location_id>\n";
            if(prey.ambush_offset != Vector3.zero) {
                // Vector3ToXML emits <vector> tags, and the replacement renames both at once:
                // "<vector>" becomes "<ambush_offset>" and "</vector>" becomes "</ambush_offset>",
                // because both contain "vector>". A zero vector is omitted, and XMLToVector3
                // already defaults it to zero.
                output += Vector3ToXML(prey.ambush_offset, "\t\t").Replace("vector>", "ambush_offset>");
            }

            if (prey.chase_height_offset != 0) {
                output += "\t\t<chase_height_offset>" + prey.chase_height_offset + "</chase_height_offset>\n";
            }
            
            // As with summoned_creature_name, only an exactly empty string is omitted.
            if(prey.success_location != string.Empty) {
                output += "\t\t<success_location>" + prey.success_location + "</success_location>\n";
            }

            output += "\t</prey_data>\n";
        }
        output += "</prey_data_list>\n";
        System.IO.File.WriteAllText(GetMainFolder() + "/Data/prey_data.xml", output);
    }

    /// <summary>
    /// Writes every labyrinth to labyrinth_data.xml in the element layout GetLabyrinthData and
    /// GetLabyrinthRooms read. The file's last-write time changes as a result, so the next
    /// non-inspector load reparses instead of using the cache. rooms, labyrinthOptions,
    /// destinations, encounterTables, encounters, baseText and encounterFXIntensity must all be
    /// non-null.
    /// </summary>
    public static void SaveLabyrinthData(LabyrinthDataHolder.LabyrinthData[] labyrinthData) {
        string output = "<labyrinth_data_list>\n";
        foreach(LabyrinthDataHolder.LabyrinthData data in labyrinthData) {
            output += "\t<labyrinth_data>\n";

            output += "\t\t<name>" + data.name + "</name>\n";

            output += "\t\t<rooms>\n";
            foreach(LabyrinthRoom room in data.rooms) {
                output += "\t\t\t<room>\n";

                output += "\t\t\t\t<name>" + room.name + "</name>\n";
                output += "\t\t\t\t<encounter_table>" + room.encounter_table + "</encounter_table>\n";
                output += "\t\t\t\t<roomMessage>" + room.roomMessage + "</roomMessage>\n";
                output += "\t\t\t\t<effect>" + room.effect + "</effect>\n";
                output += "\t\t\t\t<backgroundName>" + room.backgroundName + "</backgroundName>\n";
                // bool.ToString gives "True" or "False", which bool.TryParse in GetLabyrinthRooms
                // accepts.
                output += "\t\t\t\t<useBGPath>" + room.useBGPath.ToString() + "</useBGPath>\n";
                output += "\t\t\t\t<labyrinth_options>\n";
                foreach(LabyrinthRoom.LabyrinthOption opt in room.labyrinthOptions) {
                    output += "\t\t\t\t\t<option>\n";
                    output += "\t\t\t\t\t\t<basePiece>" + opt.basePiece + "</basePiece>\n";
                    output += "\t\t\t\t\t\t<destinations>\n";
                    foreach (LabyrinthRoom.LabyrinthOption.LabyrinthDestinationCollection destination in opt.destinations) {
                        output += "\t\t\t\t\t\t\t<destination_collection>\n";
                        output += "\t\t\t\t\t\t\t\t<destination>\n";
                        // Only the destination id and its dependencies are written for a room
                        // destination; anything else LoadDestination can read is not saved here.
                        output += "\t\t\t\t\t\t\t\t\t<destination_id>" + destination.destination.destination_ID + "</destination_id>\n";
                        output += "\t\t\t\t\t\t\t\t\t<dependencies>\n";
                        foreach(EventOptionStatDependence dep in destination.destination.stat_check) {
                            output += "\t\t\t\t\t\t\t\t\t\t<dependence>\n";
                            output += "\t\t\t\t\t\t\t\t\t\t\t<stat>" + dep.stat + "</stat>\n";
                            // Max is written before min here, unlike the other savers. The element
                            // order does not matter to a name-based reader.
                            output += "\t\t\t\t\t\t\t\t\t\t\t<max>" + dep.stat_dependence_max + "</max>\n";
                            output += "\t\t\t\t\t\t\t\t\t\t\t<min>" + dep.stat_dependence_min + "</min>\n";
                            output += "\t\t\t\t\t\t\t\t\t\t\t<max_multiplier>" + dep.stat_max_multiplier + "</max_multiplier>\n";
                            output += "\t\t\t\t\t\t\t\t\t\t\t<min_multiplier>" + dep.stat_min_multiplier + "</min_multiplier>\n";
                            output += "\t\t\t\t\t\t\t\t\t\t\t<max_stat>" + dep.stat_max_stat + "</max_stat>\n";
                            output += "\t\t\t\t\t\t\t\t\t\t\t<min_stat>" + dep.stat_min_stat + "</min_stat>\n";
                            output += "\t\t\t\t\t\t\t\t\t\t</dependence>\n";
                        }
                        output += "\t\t\t\t\t\t\t\t\t</dependencies>\n";
                        output += "\t\t\t\t\t\t\t\t</destination>\n";
                        output += "\t\t\t\t\t\t\t\t<piece>" + destination.piece + "</piece>\n";
                        output += "\t\t\t\t\t\t\t\t<desiredBG>" + destination.desiredBG + "</desiredBG>\n";
                        output += "\t\t\t\t\t\t\t</destination_collection>\n";
                    }
                    output += "\t\t\t\t\t\t</destinations>\n";
                    output += "\t\t\t\t\t</option>\n";
                }
                output += "\t\t\t\t</labyrinth_options>\n";
                output += "\t\t\t\t<f_param>" + room.f_param.ToString() + "</f_param>\n";
                output += "\t\t\t</room>\n";
            }
            
            output += "\t\t</rooms>\n";

            output += "\t\t<steps_in_day>" + data.steps_in_day.ToString() + "</steps_in_day>\n";
            output += "\t\t<defaultRoom>" + data.defaultRoom + "</defaultRoom>\n";
            output += "\t\t<labyrinthRoomPrefix>" + data.labyrinthRoomPrefix + "</labyrinthRoomPrefix>\n";
            output += "\t\t<combatBkgName>" + data.combatBkgName + "</combatBkgName>\n";
            output += "\t\t<combatNamePrefix>" + data.combatNamePrefix + "</combatNamePrefix>\n";
            output += "\t\t<baseEncounterRate>" + data.baseEncounterRate.ToString() + "</baseEncounterRate>\n";
            output += "\t\t<encounterIncreaseRate>" + data.encounterIncreaseRate.ToString() + "</encounterIncreaseRate>\n";
            output += "\t\t<maxEncounterLevel>" + data.maxEncounterLevel.ToString() + "</maxEncounterLevel>\n";
            output += "\t\t<encounterFXIntensity>\n";
            // Depth 3 with the name wrapper places <animation_curve> one tab inside
            // <encounterFXIntensity>. NodeToAnimationCurve expects that wrapper when it recurses.
            output += AnimationCurveToXML(data.encounterFXIntensity, 3, true);
            output += "\t\t</encounterFXIntensity>\n";
            output += "\t\t<encounterTables>\n";
            // Each table is written as <encounterTable>; the loader reads any child name under
            // <encounterTables>.
            foreach(LabyrinthManager.EncounterTable table in data.encounterTables) {
                output += "\t\t\t<encounterTable>\n";
                output += "\t\t\t\t<tableName>" + table.tableName + "</tableName>\n";
                output += "\t\t\t\t<encounters>\n";
                foreach(LabyrinthManager.EncounterTable.EncounterEntity encounter in table.encounters) {
                    output += "\t\t\t\t\t<encounter>\n";
                    output += "\t\t\t\t\t\t<encounterName>" + encounter.encounterName + "</encounterName>\n";
                    output += "\t\t\t\t\t\t<encounterRate>" + encounter.encounterRate.ToString() + "</encounterRate>\n";
                    output += "\t\t\t\t\t\t<encounterID>" + encounter.encounterID + "</encounterID>\n";
                    output += "\t\t\t\t\t\t<encounter_end_location>" + encounter.encounter_end_location + "</encounter_end_location>\n";
                    output += "\t\t\t\t\t</encounter>\n";
                }
                output += "\t\t\t\t</encounters>\n";
                output += "\t\t\t</encounterTable>\n";
            }
            output += "\t\t</encounterTables>\n";
            output += "\t\t<newDay>" + data.newDay + "</newDay>\n";
            output += "\t\t<newDayText>" + data.newDayText + "</newDayText>\n";
            output += "\t\t<bgpath>" + data.bgpath + "</bgpath>\n";
            output += "\t\t<effectRoot>" + data.effectRoot + "</effectRoot>\n";
            output += "\t\t<fleeLocation>" + data.fleeLocation + "</fleeLocation>\n";
            output += "\t\t<regularTransition>" + data.regularTransition + "</regularTransition>\n";
            output += "\t\t<combatTransition>" + data.combatTransition + "</combatTransition>\n";
            output += "\t\t<baseText>\n";
            // Base text lines are written unescaped, while the loader cleans them on the way in.
            foreach(string text in data.baseText) {
                output += "\t\t\t<text>" + text + "</text>\n";
            }
            output += "\t\t</baseText>\n";
            output += "\t\t<musicName>" + data.musicName + "</musicName>\n";
            output += "\t\t<musicEffectName>" + data.musicEffectName + "</musicEffectName>\n";
            output += "\t\t<baseAmbName>" + data.baseAmbName + "</baseAmbName>\n";
            output += "\t\t<baseAmbEffectName>" + data.baseAmbEffectName + "</baseAmbEffectName>\n";
            output += "\t\t<moveName>" + data.moveName + "</moveName>\n";
            output += "\t\t<moveEffectName>" + data.moveEffectName + "</moveEffectName>\n";
            output += "\t\t<fName>" + data.fName + "</fName>\n";
            output += "\t\t<muteAmbName>" + data.muteAmbName + "</muteAmbName>\n";
            output += "\t\t<muteMusName>" + data.muteMusName + "</muteMusName>\n";

            output += "\t</labyrinth_data>\n";
        }
        output += "</labyrinth_data_list>\n";
        File.WriteAllText(GetMainFolder()+"/Data/labyrinth_data.xml", output);
    }

    /// <summary>
    /// Renders an AnimationCurve as indented XML: depth tabs of indentation, an optional
    /// &lt;animation_curve&gt; wrapper, one &lt;keyframe&gt; per key with tangents, weights, time,
    /// value and weighted mode, then both wrap modes as integers. NodeToAnimationCurve reads the
    /// same layout.
    /// </summary>
    public static string AnimationCurveToXML(AnimationCurve curve, int depth=0, bool includeName=true) {
        string tabs = string.Empty;
        // With depth 3, tabs starts as three tab characters; the wrapper is written at that level.
        for(int i = 0; i<depth; i++) {
            tabs += "\t";
        }
        string ret = string.Empty;
        // With the wrapper, the body is indented one level deeper. At depth 3, <keyframes> sits at
        // four tabs and each keyframe's fields at six.
        if (includeName) {
            ret += tabs + "<animation_curve>\n";
            tabs += "\t";
        }
        ret += tabs + "<keyframes>\n";
        foreach(Keyframe key in curve.keys) {
            ret += tabs + "\t<keyframe>\n";
            ret += tabs + "\t\t<intangent>" + key.inTangent + "</intangent>\n";
            ret += tabs + "\t\t<inweight>" + key.inWeight + "</inweight>\n";
            ret += tabs + "\t\t<outtangent>" + key.outTangent + "</outtangent>\n";
            ret += tabs + "\t\t<outweight>" + key.outWeight + "</outweight>\n";
            ret += tabs + "\t\t<time>" + key.time + "</time>\n";
            ret += tabs + "\t\t<value>" + key.value + "</value>\n";
            // Enums are written as their integer values, so NodeToAnimationCurve casts the numbers
            // back to WeightedMode and WrapMode.
            ret += tabs + "\t\t<weightedMode>" + (int)key.weightedMode + "</weightedMode>\n";
            ret += tabs + "\t</keyframe>\n";
        }
        ret += tabs + "</keyframes>\n";
        ret += tabs + "<postwrapmode>" + (int)curve.postWrapMode + "</postwrapmode>\n";
        ret += tabs + "<prewrapmode>" + (int)curve.preWrapMode + "</prewrapmode>\n";
        if (includeName) {
            // Removing one tab restores the wrapper's level before the closing tag. This only runs
            // when the tab was added above, so the string is never shortened below its starting
            // depth.
            tabs = tabs.Substring(1);
            ret += tabs + "</animation_curve>\n";
        }
        return ret;
    }

    /// <summary>
    /// Builds an AnimationCurve from either a node containing &lt;animation_curve&gt; or the
    /// curve's own node. Keyframes are added in document order and the wrap modes are set from
    /// their integer values. Fields that fail to parse keep the Keyframe default.
    /// </summary>
    public static AnimationCurve NodeToAnimationCurve(XmlNode xmlCurve) {
        AnimationCurve curve = new AnimationCurve();
        float val;
        int intVal;
        foreach(XmlNode node in xmlCurve) {
            // Finding a wrapper returns the curve parsed from inside it at once. Any sibling after
            // the wrapper is ignored, and keys already read from earlier siblings are discarded.
            if(node.Name == "animation_curve") {
                return NodeToAnimationCurve(node);
            }else if(node.Name == "keyframes") {
                foreach (XmlNode node2 in node) {
                    // new Keyframe() starts with every field zero, so a missing <time> or <value>
                    // adds a key at time 0 or value 0.
                    Keyframe keyframe = new Keyframe();
                    foreach (XmlNode node3 in node2) {
                        if (node3.Name == "intangent") {
                            if(float.TryParse(node3.InnerText, out val)) {
                                keyframe.inTangent = val;
                            }
                        }else if (node3.Name == "inweight") {
                            if(float.TryParse(node3.InnerText, out val)) {
                                keyframe.inWeight = val;
                            }
                        }else if (node3.Name == "outtangent") {
                            if(float.TryParse(node3.InnerText, out val)) {
                                keyframe.outTangent = val;
                            }
                        }else if (node3.Name == "outweight") {
                            if(float.TryParse(node3.InnerText, out val)) {
                                keyframe.outWeight = val;
                            }
                        }else if (node3.Name == "time") {
                            if(float.TryParse(node3.InnerText, out val)) {
                                keyframe.time = val;
                            }
                        }else if (node3.Name == "value") {
                            if(float.TryParse(node3.InnerText, out val)) {
                                keyframe.value = val;
                            }
                        }else if (node3.Name == "weightedMode") {
                            if(int.TryParse(node3.InnerText, out intVal)) {
                                // The integer is cast without range checking, matching the (int)
                                // cast used when saving.
                                keyframe.weightedMode = (WeightedMode)intVal;
                            }
                        }
                    }
                    // AddKey inserts by time; a key whose time equals an existing key's is not
                    // added.
                    curve.AddKey(keyframe);
                }
            }
            else if(node.Name == "postwrapmode") {
                if(int.TryParse(node.InnerText, out intVal)) {
                    // The wrap mode integers come from AnimationCurveToXML's (int) casts.
                    curve.postWrapMode = (WrapMode)intVal;
                }
            }else if(node.Name == "prewrapmode") {
                if(int.TryParse(node.InnerText, out intVal)) {
                    curve.preWrapMode = (WrapMode)intVal;
                }
            }
        }
        return curve;
    }

    /// <summary>
    /// Writes x, y and z inside &lt;vector&gt; tags, each line starting with linePrefix.
    /// SavePreyData renames the tags afterwards, so this generic tag name is never seen in the prey
    /// file.
    /// </summary>
    public static string Vector3ToXML(Vector3 vector, string linePrefix) {
        string ret = linePrefix + "<vector>\n";
        ret += linePrefix + "\t<x>" + vector.x + "</x>\n";
        ret += linePrefix + "\t<y>" + vector.y + "</y>\n";
        ret += linePrefix + "\t<z>" + vector.z + "</z>\n";
        ret += linePrefix + "</vector>\n";
        return ret;
    }

    /// <summary>
    /// Reads x, y and z children by name into a vector starting at zero. Missing or unreadable axes
    /// stay 0, so an empty element gives Vector3.zero.
    /// </summary>
    public static Vector3 XMLToVector3(XmlNode xmlVector) {
        Vector3 ret = Vector3.zero;
        float floatVal;
        foreach(XmlNode node in xmlVector.ChildNodes) {
            if(node.Name == "x") {
                if(float.TryParse(node.InnerText, out floatVal)) {
                    ret.x = floatVal;
                }
            }else if(node.Name == "y") {
                if(float.TryParse(node.InnerText, out floatVal)) {
                    ret.y = floatVal;
                }
            }else if(node.Name == "z") {
                if(float.TryParse(node.InnerText, out floatVal)) {
                    ret.z = floatVal;
                }
            }
        }
        return ret;
    }


    #endregion
}
