using UnityEngine;
using System;

/// <summary>
/// One AND-group of appearance conditions. An empty group always passes.
/// </summary>
[Serializable]
public class EventOptionAppearanceGroup
{
    public EventOptionStatDependence[] dependencies;       // Conditions that have to be met for this group of requirements to show up.

    // Constructors
    public EventOptionAppearanceGroup()
    {
        dependencies = new EventOptionStatDependence[0];
    }

    public EventOptionAppearanceGroup(EventOptionAppearanceGroup e)
    {
        dependencies = new EventOptionStatDependence[e.dependencies.Length];
        for (int i = 0; i < e.dependencies.Length; i++)
            dependencies[i] = new EventOptionStatDependence(e.dependencies[i]);
    }

    /// <summary>
    /// Keeps the given array rather than copying it, and a null array would fail in StatCheck.
    /// </summary>
    public EventOptionAppearanceGroup(EventOptionStatDependence[] dependencies)
    {
        this.dependencies = dependencies;
    }

    // Helper Functions
    public void AddDependence(EventOptionStatDependence dependence)
    {
        // If currently there is no requirement, directly make a new one of size 1 to accommodate
        if (dependencies.Length == 0)
        {
            dependencies = new EventOptionStatDependence[1];
            dependencies[0] = dependence;
        }
        else // If there is already a requirement save them all then make a new one accordingly
        {
            int size = dependencies.Length;
            EventOptionStatDependence[] temp = new EventOptionStatDependence[size + 1];
            for (int i = 0; i < size; i++)
            {
                temp[i] = dependencies[i];
            }
            temp[size] = dependence;
            dependencies = temp;
        }
    }

    public bool StatCheck()
    {
        // Check every dependency in the list and see if they all check out
        foreach (EventOptionStatDependence e in dependencies)
        {
            if (!e.CalculateOutcome())
                return false;
        }

        return true;
    }
}

// This class wraps each individual dependency up
[Serializable]
public class EventOptionStatDependence
{
    public string stat;                  // Which value in which the player has to fall within to get through this part of the dependency
    public float stat_dependence_min;    // Minimum amount in which the player has to have to get through this part of the dependency
    public float stat_dependence_max;    // Leave it at zero to have it be removed from the equation entirely. Max amount in which the player has to have to get through this part of the dependency
    public float stat_min_multiplier = 1;    // Changes how by how much the stat_min_stat influences the minimum required value
    public string stat_min_stat = string.Empty;          // Which stat can also affect the minimum required stat requirement to pass (if greater than or less than conditions)
    public float stat_max_multiplier = 1;    // Changes how by how much the stat_max_stat influences the minimum required value
    public string stat_max_stat = string.Empty;          // Which stat can also affect the top required value to pass the dependency

    // Constructors
    public EventOptionStatDependence()
    {
        stat = string.Empty;
    }

    public EventOptionStatDependence(EventOptionStatDependence e)
    {
        stat = e.stat;
        stat_dependence_min = e.stat_dependence_min;
        stat_dependence_max = e.stat_dependence_max;
        stat_min_multiplier = e.stat_min_multiplier;
        stat_max_multiplier = e.stat_max_multiplier;
        stat_min_stat = e.stat_min_stat;
        stat_max_stat = e.stat_max_stat;
    }

    public EventOptionStatDependence(
        string stat,
        float stat_dependence_min,
        float stat_dependence_max = 0,
        string stat_min_stat = "",
        float stat_min_multiplier = 1,
        string stat_max_stat = "",
        float stat_max_multiplier = 1)
    {
        this.stat = stat;
        this.stat_dependence_min = stat_dependence_min;
        this.stat_dependence_max = stat_dependence_max;
        this.stat_min_stat = stat_min_stat;
        this.stat_min_multiplier = stat_min_multiplier;
        this.stat_max_stat = stat_max_stat;
        this.stat_max_multiplier = stat_max_multiplier;
    }

    public bool CalculateOutcome()
    {
        // Curly-brace parsing works on local copies, so the stored names keep their placeholders
        // and are resolved again on every call.
        string stat = this.stat;
        string stat_max_stat = this.stat_max_stat;
        string stat_min_stat = this.stat_min_stat;
        TextParser.ParseCurlyBraces(ref stat);
        TextParser.ParseCurlyBraces(ref stat_max_stat);
        TextParser.ParseCurlyBraces(ref stat_min_stat);

        float final_stat = PlayerAttributes.Instance.GetAttribute(stat);

        // A stat_min_stat that starts with a comma switches to a string match: ",a,b" passes when
        // the stat's string value equals "a" or "b", ignoring case. No numeric bound is checked
        // then.
        if (stat_min_stat != string.Empty && stat_min_stat[0] == ',')
        {
            string[] arrayedString = stat_min_stat.Substring(1).Split(',');
            bool hasStat = false;
            for(int i = 0; i < arrayedString.Length; i++)
            {
                if (PlayerAttributes.Instance.GetAttributeString(stat).ToLower() == arrayedString[i].ToLower())
                    hasStat = true;
            }
            return hasStat;
        }

        // The bounds add the multiplied RAW_ value of the modifier stat. For example, min 5 with
        // stat_min_stat STR at RAW 4 and multiplier 2 gives a minimum of 13.
        float stat_max = stat_dependence_max + ((stat_max_stat == string.Empty) ? 0 : ((stat_max_multiplier) * PlayerAttributes.Instance.GetAttribute("RAW_" + stat_max_stat)));
        float stat_min = stat_dependence_min + ((stat_min_stat == string.Empty) ? 0 : ((stat_min_multiplier) * PlayerAttributes.Instance.GetAttribute("RAW_" + stat_min_stat)));

        // A zero max with no max stat means "no upper limit", but only when the minimum is above
        // zero. With min <= 0 the range stays [min, 0].
        if (stat_min > stat_max && stat_dependence_max == 0 && stat_max_stat == string.Empty)
            stat_max = int.MaxValue;

        if (final_stat >= stat_min && final_stat <= stat_max)
        {
            return true;
        }

        return false;
    }
}
