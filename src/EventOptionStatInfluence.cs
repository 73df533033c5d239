using UnityEngine;
using System;

/// <summary>
/// Changes one player attribute when a destination is taken, either by setting it or by adding to
/// it.
/// </summary>
[Serializable]
public class EventOptionStatInfluence
{
    public enum InfluenceType
    {
        Set = 0,
        Add = 1
    }

    public string stat;                  // Which stat will be affected when making this choice
    public InfluenceType stat_behavior = InfluenceType.Add;    // Add

    public float stat_influence;         // How much the stat will edited by
    public float stat_multiplier = 1;    // How much the stat will be edited by based on what value it was before (influencer)
    public string stat_influencer = string.Empty;       // The stat that determines the value of the edit
    public bool mirror_as_temporary;
    public int start_from_text_break_number;

    // Constructors
    public EventOptionStatInfluence()
    {
        stat = string.Empty;
        stat_influencer = string.Empty;
    }

    public EventOptionStatInfluence(EventOptionStatInfluence e)
    {
        stat = e.stat;
        stat_influence = e.stat_influence;
        stat_behavior = e.stat_behavior;
        mirror_as_temporary = e.mirror_as_temporary;
        stat_multiplier = e.stat_multiplier;
        stat_influencer = e.stat_influencer;
        start_from_text_break_number = e.start_from_text_break_number;
    }

    public EventOptionStatInfluence(string stat, float influence, InfluenceType type = InfluenceType.Set, string inf = "", float mult = 1)
    {
        this.stat = stat;
        this.stat_influence = influence;
        this.stat_behavior = type;
        this.stat_influencer = inf;
        this.stat_multiplier = mult;
    }

    public void ApplyInfluence()
    {
        // Curly-brace parsing works on local copies, so the stored names keep their placeholders
        // and are resolved again on every call.
        string stat = this.stat;
        string stat_influencer = this.stat_influencer;
        TextParser.ParseCurlyBraces(ref stat);
        TextParser.ParseCurlyBraces(ref stat_influencer);

        // If this a string attribute
        if (stat_influencer != string.Empty && stat_influencer[0] == ',')
        {
            if (stat_behavior == InfluenceType.Add)
                PlayerAttributes.Instance.SetAttribute(stat, PlayerAttributes.Instance.GetAttributeString(stat) + stat_influencer.Substring(1));
            else
                PlayerAttributes.Instance.SetAttribute(stat, stat_influencer.Substring(1));
        }
        // Sets the stat to a string value if the influence is a string attribute
        else if (stat_influencer != string.Empty && PlayerAttributes.Instance.GetAttributeType(stat_influencer) == typeof(string))
        {
            if (stat_behavior == InfluenceType.Add)
                PlayerAttributes.Instance.SetAttribute(stat, PlayerAttributes.Instance.GetAttributeString(stat) + PlayerAttributes.Instance.GetAttributeString(stat_influencer));
            else
                PlayerAttributes.Instance.SetAttribute(stat, PlayerAttributes.Instance.GetAttributeString(stat_influencer));
        }
        else
        {
            // Numeric result is the influencer value times stat_multiplier, plus stat_influence.
            // For example, influencer at 3 with multiplier 2 and influence 1 gives 7.
            float influence_stat = ((stat_influencer == string.Empty) ? 0 : (
                stat_multiplier * PlayerAttributes.Instance.GetAttribute(stat_influencer))) + stat_influence;

            // Get individual behavior type
            if (stat_behavior == InfluenceType.Add)
            {
                // Add builds on the RAW_ value of the stat rather than on its plain value.
                PlayerAttributes.Instance.SetAttribute(stat, PlayerAttributes.Instance.GetAttribute("RAW_" + stat) + influence_stat);

                // TEMP_<stat>_CHANGE adds up this change separately, so it can be shown or undone
                // later.
                if (mirror_as_temporary)
                    PlayerAttributes.Instance.SetAttribute("TEMP_" + stat + "_CHANGE", PlayerAttributes.Instance.GetAttribute("TEMP_" + stat + "_CHANGE") + influence_stat);
            }
            else // set
            {
                PlayerAttributes.Instance.SetAttribute(stat, influence_stat);

                if (mirror_as_temporary)
                    PlayerAttributes.Instance.SetAttribute("TEMP_" + stat + "_CHANGE", influence_stat);
            }
        }
    }
}
