/*
 * Defines one serializable gallery entry: its credits, description, tags, requirements for it to
 * appear, background paths and stat changes to apply. It can be printed as a short text summary or
 * written as a nested XML block. The XML also carries a flag string derived from the still
 * background path.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[System.Serializable]
public class GalleryEntry
{
    public string entryName;

    public string id;

    public string artistCredit;

    public string writingCredit;

    [TextArea()]
    public string desc;

    public List<string> tags;

    public EventOptionStatDependence[] requirementsToAppear;

    public string stillBackgroundPath;

    public string animatedBackgroundPath;

    public EventOptionStatInfluence[] variablesToSet;

    // The file path to the CG that is to make this gallery entry appear in the gallery.
    public string appearanceFlag {
        get {
            return stillBackgroundPath == null ? null : stillBackgroundPath.Replace("/", "_");
        }
    }

    /// <summary>
    /// Multi-line summary of the name, id and the two credits only; the other fields are left out.
    /// </summary>
    public override string ToString()
    {
        return "Name: " + entryName + "\nID: " + id + "\nCredits: \n\tArtist: " + artistCredit + "\n\tWriter:" + writingCredit;
    }

    /// <summary>
    /// Builds the XML by string concatenation, inserting field values as they are with no escaping.
    /// linePrefix goes before every line, and each nesting level adds one more tab. tags,
    /// requirementsToAppear and variablesToSet must be non-null, because foreach over null throws.
    /// </summary>
    public string ToXML(string linePrefix)
    {
        string output = linePrefix + "<gallery_entry>\n";
        output += linePrefix + "\t" + "<name>" + entryName + "</name>\n";
        output += linePrefix + "\t" + "<id>" + id + "</id>\n";
        output += linePrefix + "\t" + "<artist_credit>" + artistCredit + "</artist_credit>\n";
        output += linePrefix + "\t" + "<writing_credit>" + writingCredit + "</writing_credit>\n";
        output += linePrefix + "\t" + "<description>" + desc + "</description>\n";
        output += linePrefix + "\t" + "<tags>\n";
        foreach(string t in tags)
        {
            output += linePrefix + "\t\t" + "<tag>" + t + "</tag>\n";
        }
        output += linePrefix + "\t" + "</tags>\n";
        // A null appearanceFlag concatenates as an empty string, which gives an empty element.
        output += linePrefix + "\t"+"<appearance_flag>" + appearanceFlag + "</appearance_flag>\n";
        output += linePrefix + "\t" + "<requirements_to_appear>\n";
        // Writes one dependence block per requirement with its min and max bounds, multipliers and
        // stats, in array order.
        foreach (var r in requirementsToAppear)
        {
            output += linePrefix + "\t\t" + "<dependence>\n";
            output += linePrefix + "\t\t\t" + "<stat>" + r.stat + "</stat>\n";
            output += linePrefix + "\t\t\t" + "<min>" + r.stat_dependence_min + "</min>\n";
            output += linePrefix + "\t\t\t" + "<min_multiplier>" + r.stat_min_multiplier + "</min_multiplier>\n";
            output += linePrefix + "\t\t\t" + "<min_stat>" + r.stat_min_stat + "</min_stat>\n";
            output += linePrefix + "\t\t\t" + "<max>" + r.stat_dependence_max + "</max>\n";
            output += linePrefix + "\t\t\t" + "<max_multiplier>" + r.stat_max_multiplier + "</max_multiplier>\n";
            output += linePrefix + "\t\t\t" + "<max_stat>" + r.stat_max_stat + "</max_stat>\n";
            output += linePrefix + "\t\t" + "</dependence>\n";
        }
        output += linePrefix + "\t" + "</requirements_to_appear>\n";
        output += linePrefix + "\t" + "<still_background_path>" + stillBackgroundPath + "</still_background_path>\n";
        output += linePrefix + "\t" + "<animated_background_path>" + animatedBackgroundPath + "</animated_background_path>\n";
        output += linePrefix + "\t" + "<variables_to_set>\n";
        foreach (var v in variablesToSet)
        {
            output += linePrefix + "\t\t" + "<influence>\n";
            output += linePrefix + "\t\t\t" + "<stat>" + v.stat + "</stat>\n";
            output += linePrefix + "\t\t\t" + "<influencer>" + v.stat_influencer + "</influencer>\n";
            // Only InfluenceType.Add is written as "add"; every other behavior is written as
            // "set".
            output += linePrefix + "\t\t\t" + "<type>" + (v.stat_behavior == EventOptionStatInfluence.InfluenceType.Add ? "add" : "set") + "</type>\n";
            // Written as lowercase "true"/"false" rather than the "True"/"False" that bool
            // concatenation would give.
            output += linePrefix + "\t\t\t" + "<mirror_as_temporary>" + (v.mirror_as_temporary ? "true" : "false") + "</mirror_as_temporary>\n";
            output += linePrefix + "\t\t\t" + "<multiplier>" + v.stat_multiplier + "</multiplier>\n";
            output += linePrefix + "\t\t\t" + "<offset>" + v.stat_influence + "</offset>\n";
            output += linePrefix + "\t\t" + "</influence>\n";
        }
        output += linePrefix + "\t" + "</variables_to_set>\n";
        output += linePrefix + "</gallery_entry>\n";
        return output;
    }

}
