/*
 * Builds the end-of-run merit screen when the scene starts. It deletes the save if the player has
 * died, writes the element mastery lines, and stores run totals as TEMP_ and HEARTBONE_ attributes
 * in PlayerAttributes. It then loads the death messages and picks text by checking
 * EventOptionStatDependence requirements against those attributes. The title is the first title
 * whose requirements all pass, and the details gather one message from each passing status group.
 * The totals are stored before any requirement is checked, so requirements can test this run's
 * counts.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class MeritScreenManager : MonoBehaviour
{
    public DeathMessages deathMessages;

    public TextMeshPro title;
    public TextMeshPro details;
    public TextMeshPro elements;

    /// <summary>
    /// Indexed by the floored mastery grade, so index 0 is unused; a grade below 1 prints "no"
    /// instead of indexing.
    /// </summary>
    public string[] numericDescriptors = new string[] { string.Empty, "first", "second", "third", "fourth", "fifth", "sixth", "seventh", "eighth", "ninth", "tenth" };

    void Start()
    {
        int deaths = Mathf.RoundToInt(PlayerAttributes.Instance.GetAttribute("DEATH"));

        // Cleared before the details loop, which uses an empty details.text to decide whether a
        // separator is needed.
        title.text = string.Empty;
        details.text = string.Empty;
        
        // Any non-zero death count removes the save before the screen is filled in.
        if (deaths != 0)
            SaveAndLoad.DeleteSave();

        // MASTERIES UPDATING
        // Element Masteries
        float where_fire = PlayerAttributes.Instance.GetAttribute("RAW_FIRE") / 10.0f;
        float where_water = PlayerAttributes.Instance.GetAttribute("RAW_WATER") / 10.0f;
        float where_earth = PlayerAttributes.Instance.GetAttribute("RAW_EARTH") / 10.0f;
        float where_air = PlayerAttributes.Instance.GetAttribute("RAW_AIR") / 10.0f; ;

        // Each raw element stat is divided by ten and floored to pick a grade word: RAW_FIRE 25
        // gives 2.5, floored to 2, "second"; RAW_FIRE 9 gives 0.9, below 1, so "no".
        elements.text = "<color=red>You have achieved " + ((where_fire < 1) ? "no" : ("the " + numericDescriptors[Mathf.FloorToInt(where_fire)])) + " grade of Mastery in the Fire Element.\n";
        elements.text += "<color=blue>You have achieved " + ((where_water < 1) ? "no" : ("the " + numericDescriptors[Mathf.FloorToInt(where_water)])) + " grade of Mastery in the Water Element.\n";
        elements.text += "<color=green>You have achieved " + ((where_earth < 1) ? "no" : ("the " + numericDescriptors[Mathf.FloorToInt(where_earth)])) + " grade of Mastery in the Earth Element.\n";
        elements.text += "<color=grey>You have achieved " + ((where_air < 1) ? "no" : ("the " + numericDescriptors[Mathf.FloorToInt(where_air)])) + " grade of Mastery in the Air Element.\n";
        

        // Treasure Masteries
        float all_treasures = TreasureManager.Instance.GetAllCollectedTreasures(false).Count;
        // ignore Shin
        if (TreasureManager.Instance.GetAllCollectedTreasures(false).Find((x) => { return x.attribute_id == "SHIN"; }) != null) { all_treasures--; }
        // Both treasure counts drop by one when a treasure with attribute_id SHIN is among the
        // collected ones, so it is not counted.
        float all_treasures_new = TreasureManager.Instance.GetAllCollectedTreasures(true).Count;
        // ignore Shin
        if (TreasureManager.Instance.GetAllCollectedTreasures(true).Find((x) => { return x.attribute_id == "SHIN"; }) != null) { all_treasures_new--; }

        float all_tarots = TarotManager.Instance.GetAllPlayerCards(false).Count;
        float all_tarots_new = TarotManager.Instance.GetAllPlayerCards(true).Count;

        // Every hunting ground of the current map counts toward the total, but only those with
        // depletionLevel below fullyDepletedAmount count as maintained. Three grounds with one at
        // the fully depleted amount give 3 and 2.
        float hunting_grounds = 0;
        float hunting_grounds_cap = 0;
        foreach (var key in PreyEnvironmentManager.Instance.GetHuntingGrounds(PreyEnvironmentManager.Instance.currentMap))
        {
            hunting_grounds_cap++;
            if (key.depletionLevel < PreyEnvironmentManager.Instance.fullyDepletedAmount)
                hunting_grounds++;
        }

        PlayerAttributes.Instance.SetAttribute("TEMP_TAROTS", all_tarots);
        PlayerAttributes.Instance.SetAttribute("TEMP_TREASURES", all_treasures);

        // Lists fetched with true are stored under the _NEW names, and lists fetched with false
        // under the plain names.
        PlayerAttributes.Instance.SetAttribute("TEMP_TAROTS_NEW", all_tarots_new);
        PlayerAttributes.Instance.SetAttribute("TEMP_TREASURES_NEW", all_treasures_new);

        PlayerAttributes.Instance.SetAttribute("TEMP_PREY_KILLS", (float)PreyEnvironmentManager.Instance.GetPreyKills(string.Empty, string.Empty, string.Empty));
        PlayerAttributes.Instance.SetAttribute("TEMP_MASTERIES_GAINED", (float)PreyMasteryManager.Instance.GetTotalMasteriesAchieved());

        PlayerAttributes.Instance.SetAttribute("TEMP_HUNTING_GROUNDS_TOTAL", hunting_grounds_cap);
        PlayerAttributes.Instance.SetAttribute("TEMP_HUNTING_GROUNDS_MAINTAINED", hunting_grounds);

        // Regions are kept as a semicolon-separated string; empty pieces and repeats are dropped,
        // so "a;b;a;" counts as 2 explored regions.
        string[] part = PlayerAttributes.Instance.GetAttributeString("HEARTBONE_VALLEY_EXPLORED").Split(';');
        List<string> regions_explored = new List<string>();

        foreach (string s in part)
        {
            if (s != string.Empty && !regions_explored.Contains(s))
                regions_explored.Add(s);
        }

        PlayerAttributes.Instance.SetAttribute("HEARTBONE_REGIONS_EXPLORED", (float)regions_explored.Count);

        // FLAVOR TEXT
        // Flavor Text
        deathMessages = XMLParser.GetDeathInformation();

        /* DEATH */
        title.text = GetDeathTitleMessage(deathMessages);

        // A status group contributes only when all of its requirements pass; an empty requirement
        // list passes.
        foreach (DeathMessageStatusGroup dsg in deathMessages.status_groups)
        {
            bool groupFails = false;
            foreach (EventOptionStatDependence requirement in dsg.requirements)
            {
                if (!requirement.CalculateOutcome())
                {
                    groupFails = true;
                    break;
                }
            }

            if (groupFails)
                continue;

            // IS: At this point, the DeathMessageStatusGroup is valid.
            foreach (DeathMessageStatus dm in dsg.statuses)
            {
                // Within a passing group, statuses are tried in list order and the first whose
                // requirements all pass is taken; the break ends the group after one message.
                bool statusFails = false;
                foreach (EventOptionStatDependence requirement in dm.requirements)
                {
                    if (!requirement.CalculateOutcome())
                    {
                        statusFails = true;
                        break;
                    }
                }
                if (statusFails)
                    continue;

                // IS: At this point, the DeathMessageStatus is valid. Since we're going from top to bottom, this is the correct life status.
                if (details.text != string.Empty)
                    details.text += "\n\n";
                details.text += dm.message;

                break;
            }
        }
    }

    /// <summary>
    /// Returns the message of the first title whose requirements all pass, so list order sets
    /// priority; a title with no requirements matches at once.
    /// </summary>
    public static string GetDeathTitleMessage(DeathMessages deathMessages)
    {
        foreach (DeathMessageTitle dmt in deathMessages.titles)
        {
            // Set when any requirement of this title fails, which skips to the next title.
            bool radarInfested = false;

            foreach (EventOptionStatDependence requirement in dmt.requirements)
            {
                if (!requirement.CalculateOutcome())
                {
                    radarInfested = true;
                    break;
                }
            }

            if (radarInfested)
                continue;

            return dmt.message;
        }

        // Reached only if no title passed, including an empty titles list; a generic title is
        // returned so the screen still shows text.
        Debug.LogError("No matching death message found!");

        return "You died";
    }

}

public class DeathMessages
{
    public List<DeathMessageTitle> titles;                  // The title of the end screen, determines the overall outlook at the end of the story
    public List<DeathMessageStatusGroup> status_groups;     // Groups of statuses that correspond to the same metric

    /// <summary>
    /// Both lists start empty, so the loops above run zero times when nothing has been added.
    /// </summary>
    public DeathMessages()
    {
        titles = new List<DeathMessageTitle>();
        status_groups = new List<DeathMessageStatusGroup>();
    }
}

// This class wraps around the death message with the appropriate requirements to meet to be read
public class DeathMessageTitle
{
    public string message;
    public List<EventOptionStatDependence> requirements;      // Conditions in which this message applies to the player

    public DeathMessageTitle()
    {
        requirements = new List<EventOptionStatDependence>();
    }
}

// This message corresponds to the stats that determine how good or bad a player's life was throughout the game
// Like the titles, but it is not chosen by the player.
public class DeathMessageStatusGroup
{
    public string name;
    public List<EventOptionStatDependence> requirements;
    public List<DeathMessageStatus> statuses;

    public DeathMessageStatusGroup()
    {
        requirements = new List<EventOptionStatDependence>();
        statuses = new List<DeathMessageStatus>();
    }
}

/// <summary>
/// One candidate message in a status group, used only when all of its requirements pass.
/// </summary>
public class DeathMessageStatus
{
    public string message;
    public List<EventOptionStatDependence> requirements;

    public DeathMessageStatus()
    {
        requirements = new List<EventOptionStatDependence>();
    }
}
