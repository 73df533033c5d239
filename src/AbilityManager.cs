/*
 * Loads the ability list from XML at startup, indexes it by ID, and answers which abilities the
 * player holds and can pay for. An ability counts as held when the player attribute
 * "DISABLE_ABILITY_" plus its ID is zero and every one of its stat requirements passes. Activation
 * also needs each cost attribute to cover its amount. Using an ability applies its influences and
 * then deducts its costs. Instance and the map are set in Start, so nothing may query this before
 * Start has run. A few hard-coded Activate methods read and write player attributes directly.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Xml.Serialization;

[System.Serializable]
public class Ability
{
    public string abilityName;
    public string abilityID;
    [TextArea]
    public string description;
    [TextArea]
    public string gradeUpText;
    
    public EventOptionStatDependence[] requirements;
    public List<string> tags;

    public bool isActivatable;
    public ActionManager.Cost[] costsToUse;
    public EventOptionStatInfluence[] influencesOnUse;

    /// <summary>
    /// Every collection starts empty, so an Ability built without requirements, costs, influences
    /// or tags can still be looped over. XmlSerializer also calls this parameterless constructor.
    /// </summary>
    public Ability()
    {
        requirements = new EventOptionStatDependence[0];
        costsToUse = new ActionManager.Cost[0];
        influencesOnUse = new EventOptionStatInfluence[0];
        tags = new List<string>();
    }
}

public class AbilityManager : MonoBehaviour
{
    public Ability[] abilities;
    /// <summary>
    /// Maps an ability ID to its index in abilities. It is built in Start and used by every
    /// ID-based lookup.
    /// </summary>
    public Dictionary<string, int> abilityMap;

    public static AbilityManager Instance;
    
    // Start is called before the first frame update
    private void Start()
    {
        Instance = this;
        abilities = XMLParser.GetAbilityList();
        abilityMap = new Dictionary<string, int>();

        for(int i = 0; i < abilities.Length; i++)
        {
            // Dictionary.Add throws on a repeated ID, so two abilities sharing an ID stop the map
            // from being finished.
            abilityMap.Add(abilities[i].abilityID, i);
        }
    }

    public Ability GetAbilityById(string abilityID)
    {
        // An ID missing from the map throws KeyNotFoundException rather than returning null.
        return abilities[abilityMap[abilityID]];
    }

    public List<Ability> GetActiveAbilities()
    {
        List<Ability> ret = new List<Ability>();
        for(int i = 0; i < abilities.Length; i++)
        {
            if(HasAbility(abilities[i]))
            {
                ret.Add(abilities[i]);
            }
        }
        return ret;
    }

    public List<Ability> GetActiveAbilities(string stat)
    {
        List<Ability> ret = new List<Ability>();
        for (int i = 0; i < abilities.Length; i++)
        {
            if(RequiresStat(abilities[i].requirements, stat) && HasAbility(abilities[i]))
            {
                ret.Add(abilities[i]);
            }
        }
        return ret;
    }


    public bool HasAbility(string abilityID)
    {
        // The map check runs first, so an unknown ID returns false instead of throwing on the
        // lookup below.
        if (abilityMap.ContainsKey(abilityID) && PlayerAttributes.Instance.GetAttribute("DISABLE_ABILITY_" + abilityID) == 0.0f)
        {
            return StatCheck(abilities[abilityMap[abilityID]].requirements);
        }
        else { return false; }
    }

    public bool HasAbility(Ability ability)
    {
        // Unlike the ID overload, this one skips the map check and works on the object it is
        // given.
        if (PlayerAttributes.Instance.GetAttribute("DISABLE_ABILITY_" + ability.abilityID) == 0.0f)
        {
            return StatCheck(ability.requirements);
        }
        else { return false; }
    }

    public bool CanActivate(string abilityID)
    {
        if (abilityMap.ContainsKey(abilityID) && HasAbility(abilityID))
        {
            ActionManager.Cost[] costs = abilities[abilityMap[abilityID]].costsToUse;
            foreach (ActionManager.Cost c in costs)
            {
                // Any one attribute below its amount refuses activation, and an empty cost list
                // always allows it. Example: a cost of ENERGY 15 with ENERGY at 14 returns false.
                if(PlayerAttributes.Instance.GetAttribute(c.attribute) < c.amount)
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    public void UseAbility(string abilityID)
    {
        if(abilityMap.ContainsKey(abilityID))
        {
            Ability ability = abilities[abilityMap[abilityID]];

            // Influences are applied before costs are deducted. Neither step checks CanActivate,
            // so callers decide whether the player may pay.
            foreach(EventOptionStatInfluence influence in ability.influencesOnUse)
            {
                influence.ApplyInfluence();
            }
            foreach (ActionManager.Cost c in ability.costsToUse)
            {
                PlayerAttributes.Instance.SetAttribute(c.attribute, PlayerAttributes.Instance.GetAttribute(c.attribute) - c.amount);
            }
        }
    }

    public string[] FindAllWithTag(string tag)
    {
        List<string> ret = new List<string>();
        // IDs come back in array order, and a tag no ability carries gives an empty array.
        foreach(Ability ability in abilities)
        {
            if(ability.tags.Contains(tag))
            {
                ret.Add(ability.abilityID);
            }
        }
        return ret.ToArray();
    }

    #region Debug
    [ContextMenu("Print Abilities")]
    public void PrintActiveAbilities()
    {
        List<Ability> availableAbilities = GetActiveAbilities();
        foreach(Ability ability in availableAbilities)
        {
            Debug.Log(ability.abilityName);
        }
    }
    #endregion
    public bool RequiresStat(EventOptionStatDependence[] requirements, string stat)
    {
        for (int i = 0; i < requirements.Length; i++)
        {
            // Matches the stat exactly or with "RAW_" added on either side. Example: stat
            // "RAW_WILL" matches a requirement on "WILL" because "RAW_" + "WILL" equals it.
            if (requirements[i].stat == stat || requirements[i].stat == "RAW_" + stat || "RAW_" + requirements[i].stat == stat)
            {
                return true;
            }
        }
        //Otherwise return
        return false;
    }

    public bool StatCheck(EventOptionStatDependence[] stat_check)
    {
        // An empty requirement list passes, and the first failing requirement returns false at
        // once.
        for (int i = 0; i < stat_check.Length; i++)
        {
            if (!stat_check[i].CalculateOutcome())
            {
                return false;
            }
        }
        return true;
    }

    #region Do Abilities

    /// <summary>
    /// Acts only when HEALTH is strictly above 10; at exactly 10 nothing changes.
    /// </summary>
    public void ActivateConsumeSelf()
    {
        //Need to have enough health
        if (PlayerAttributes.Instance.GetAttribute("HEALTH") > 10f)
        {
            //Cost 10 health
            PlayerAttributes.Instance.SetAttribute("DAMAGE_FORCED", 10f);
            //Gain 20 energy
            PlayerAttributes.Instance.SetAttribute("ENERGY", PlayerAttributes.Instance.GetAttribute("ENERGY") + 20f);
        }
        else
        {
            //Do nothing.
        }

    }


    public void ActivateConsumeTreasure()
    {
        float shinSpent = PlayerAttributes.Instance.GetAttribute("TREASURE_SHIN");
        // Example: TREASURE_SHIN 14 clamps to 10, which adds 20 ENERGY and leaves 4 treasure. A
        // negative balance clamps to 0 and changes nothing.
        shinSpent = Mathf.Clamp(shinSpent, 0f, 10f);
        PlayerAttributes.Instance.SetAttribute("ENERGY", PlayerAttributes.Instance.GetAttribute("ENERGY") + 2f * shinSpent);
        PlayerAttributes.Instance.SetAttribute("TREASURE_SHIN", PlayerAttributes.Instance.GetAttribute("TREASURE_SHIN") - shinSpent);
    }

    public void ActivateAlterSize()
    {
        float size = PlayerAttributes.Instance.GetAttribute("SIZE");
    }

    /// <summary>
    /// At exactly 15 ENERGY the check fails, so the subtraction below always leaves ENERGY above
    /// zero.
    /// </summary>
    public void ActivateIntuition()
    {
        //Needs more than 15 energy
        if (PlayerAttributes.Instance.GetAttribute("ENERGY") > 15f)
        {
            PlayerAttributes.Instance.SetAttribute("TEMP_USED_INTUITION", 1f);
            PlayerAttributes.Instance.SetAttribute("ENERGY", PlayerAttributes.Instance.GetAttribute("ENERGY") - 15f);
        }
        else
        {
        }
    }
    #endregion

    #region XML Parsing
    
    [ContextMenu("Save Abilities To XML")]
    public void SaveAllAbilitiesToXML()
    {
        // Writes the in-memory abilities array back out through XMLParser.
        XMLParser.SaveAbilityList(abilities);
    }
    #endregion
}
