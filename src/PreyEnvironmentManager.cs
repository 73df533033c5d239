/*
 * Keeps a per-map record of hunting grounds, prey kill counts and how depleted each ground is,
 * using the player's TIME attribute as the clock. AddMap builds one MapPreyInfo per province name
 * from the ZoneManager and HuntingGrounds components under a map and makes that map current;
 * AddPreyKills then credits kills on the current map or in the "special" entry. Depletion rises
 * through DepleteHuntingGround or the setters and falls one level per cycle when CheckDepletion or
 * CheckDepletions runs after the reset time. Start must run before the other members, since it
 * sets Instance and the list every lookup walks. Most lookups match names after lowercasing and
 * stripping spaces and underscores.
 */
using UnityEngine;
using System;
using TMPro;
using System.Collections.Generic;

// Tracks prey kills and hunting ground depletion levels.
// Keeps track of the current hunting ground depletion.
// Offers several interfaces to get the current prey kill populations, and the depletion levels.
// You must add a HuntingGrounds component to add to the list of hunting grounds.
//    It can be as empty as the hunting grounds with no animals prefab.

public class PreyEnvironmentManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start; the HuntingGroundInfo constructors read baseCycleTime through it, so they need
    /// Start to have run first.
    /// </summary>
    public static PreyEnvironmentManager Instance;
    public string currentMap;
    /// <summary>
    /// Looked up on every read rather than cached, so it returns whatever entry named "special" is
    /// in the list at that moment; Start adds it.
    /// </summary>
    private MapPreyInfo special { get { return MapPopulation.Find(m => m.MapName == "special"); } }
    public List<MapPreyInfo> MapPopulation;

    /// <summary>
    /// Number of TIME units between recoveries in CheckDepletions, and the fallback cycle for
    /// DepleteHuntingGround and for HuntingGroundInfo built with cycle -1.
    /// </summary>
    public int baseCycleTime = 5;
    /// <summary>
    /// Once temporary plus permanent depletion reaches this total, the ground counts as fully
    /// depleted: ENVIRONMENTALIST is zeroed and CheckDepletion(s) stop lowering its level.
    /// </summary>
    public int fullyDepletedAmount = 3;

    public string currentHuntingGround
    {
        // Holds a ground's unique id in SetUniqueId's zone_prey form, for example "3_deer", not
        // its display name.
        get{ return PlayerAttributes.Instance.GetAttributeString("CURRENT_HUNTING_GROUND");}
    }

    public string currentHuntingGroundName
    {
        // Turns the current id into a display name by scanning every map; if no ground has that
        // id, the raw id is returned, so the name-based depletion methods then compare "3_deer"
        // against ground names.
        get{
            foreach ( MapPreyInfo info in MapPopulation){
                foreach( HuntingGroundInfo hg in info.groundsInfo){
                    if ( hg.uniqueId == currentHuntingGround){
                        return hg.groundName;
                    }
                }
            }
            return currentHuntingGround;
        }
    }

    public void Start()
    {
        Instance = this;
        // Replaces the list outright, so anything serialized into MapPopulation is discarded when
        // the component starts.
        MapPopulation = new List<MapPreyInfo>();
        currentMap = string.Empty;

        // The "special" entry holds kills made when the current map is not registered; AddMap
        // never adds grounds to it.
        MapPreyInfo special = new MapPreyInfo();
        special.MapName = "special";
        MapPopulation.Add(special);
    }

    public string GetHuntingGroundId(string preyName = "", int zoneNum = 0, string mapName = "")
    {
        // Map names are normalized before comparing ("North_Woods" equals "north woods"), but prey
        // name and zone must match exactly; an empty mapName searches every map and the first hit
        // wins. Returns an empty string when nothing matches.
        foreach (MapPreyInfo info in MapPopulation)
        {
            if (mapName == string.Empty || mapName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == info.MapName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
            {
                foreach (HuntingGroundInfo hg in info.groundsInfo)
                {
                    if (hg.ZonePreyName == preyName && hg.ZoneId == zoneNum)
                    {
                        //The unique id system is dependent on the setting of the hg's data in HuntingGrounds, which happens in the prefab calling SetHuntingGroundData.
                        return hg.uniqueId;
                    }
                }
            }
        }
        return string.Empty;
    }

    public void AddMap(MapManager map)
    {
        if (map == null){ return; }
        // Set before the duplicate check, so revisiting a registered map still makes it current
        // without rebuilding its grounds.
        currentMap = map.province_name;

        MapPreyInfo info = new MapPreyInfo();

        //Check to see if it's already been added.
        //If it already exists, don't remake it, just don't add something new.
        if (MapPopulation.Count > 0)
        {
            foreach (MapPreyInfo m in MapPopulation)
            {
                // Exact comparison here, unlike the normalized lookups elsewhere, so "North Woods"
                // and "north_woods" would register as two maps.
                if (m.MapName == map.province_name)
                {
                    return;
                }
            }
        }

        info.MapName = map.province_name;

        //Gets each zone
        ZoneManager[] zones = map.GetComponentsInChildren<ZoneManager>(true);
        // The true argument includes inactive zones and grounds, so grounds disabled at load time
        // are still registered.
        for (int i = 0; i < zones.Length; i++)
        {
            //Gets each hunting ground of the zone.
            HuntingGrounds[] huntingGrounds = zones[i].GetComponentsInChildren<HuntingGrounds>(true);
            for (int j = 0; j < huntingGrounds.Length; j++)
            {
                //Set up a new hunting ground info and add it to the map info.
                HuntingGroundInfo hgi = new HuntingGroundInfo(zones[i].zone_num, huntingGrounds[j].preyID, huntingGrounds[j].groundName, 0, 0, huntingGrounds[j].cycleTime);
                info.groundsInfo.Add(hgi);
            }
        }


        MapPopulation.Add(info);
    }

    //Defaults to getting the CURRENT_PREY
    public void AddPreyKills(int kills = 1, string preyName = "")
    {
        string currentPrey;
        // With no name given, CURRENT_PREY is read and only the text before the first semicolon is
        // kept, e.g. "wolf;2" becomes "wolf".
        if (preyName == string.Empty)
        {
            currentPrey = PlayerAttributes.Instance.GetAttributeString("CURRENT_PREY");
            if (currentPrey.Contains(";"))
            {
                string[] split = currentPrey.Split(';');
                currentPrey = split[0];
            }
        }
        else
        {
            currentPrey = preyName;
        }

        if (currentPrey == string.Empty){ return; } //Break out if there's no prey to refer to.

        //Find the proper hunting ground
        string huntingGroundId = string.Empty;
        MapPreyInfo map = null;
        // The map is picked by exact match with currentMap, the last match winning. With no match,
        // kills go to the special entry under ground id "special". With a match whose grounds lack
        // the current id, huntingGroundId stays empty and kills pool under that empty id.
        if (currentHuntingGround != null)   //A little bit of backwards compatibility. If a game has started before this system, this could be nulled.
        {
            foreach (MapPreyInfo m in MapPopulation)
            {
                //If the hunting ground's zone is used, it was probably true prey in a pillage map.
                if (m.MapName == currentMap)
                {
                    map = m;
                }
            }

            //The game just started with the current prey.
            if (map == null)
            {
                huntingGroundId = "special";
                map = special;
            }
            else
            {
                foreach (HuntingGroundInfo h in map.groundsInfo)
                {
                    if (h.uniqueId == currentHuntingGround)
                    {
                        //The unique id system is dependent on the setting of the hg's data in HuntingGrounds, which happens in the prefab calling SetHuntingGroundData.
                        huntingGroundId = h.uniqueId;
                    }
                }
            }
        }
        else
        {
            huntingGroundId = "special";
            map = special;
        }

        //Add prey to hunting ground
        bool foundPop = true;
        // Both prey and ground id must match exactly. foundPop stays true only when no entry
        // matched, which then adds a new entry; e.g. two "deer" kills on "3_deer" followed by one
        // more gives totalKills 3.
        foreach (PreyPopulation popEntry in map.populations)
        {
            if (popEntry.preyID == currentPrey && popEntry.huntingGroundId == huntingGroundId)
            {
                popEntry.totalKills += kills;
                foundPop = false;
            }
        }

        if (foundPop)
        {
            map.populations.Add(new PreyPopulation(huntingGroundId, currentPrey, kills));
            foundPop = false;
        }
    }

    //Defaults to getting all kills from all maps
    public int GetPreyKills(string preyName = "", string mapName = "", string huntingGroundName = "")
    {
        // Sums totalKills over entries passing three optional, normalized filters.
        // huntingGroundName is compared with the stored huntingGroundId, not a display name, so
        // pass an id such as "3_deer" or "special"; stripping underscores turns both sides into
        // "3deer".
        int kills = 0;
        foreach (MapPreyInfo info in MapPopulation)
        {
            if (mapName == string.Empty || mapName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == info.MapName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
            {
                foreach (PreyPopulation pop in info.populations)
                {
                    if (preyName == string.Empty || pop.preyID.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == preyName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
                    {
                        if (huntingGroundName == string.Empty || huntingGroundName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == pop.huntingGroundId.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
                        {
                            kills += pop.totalKills;
                        }
                    }
                }
            }
        }
        return kills;
    }

    //Checks for increasing the depletion level of all hunting grounds on the map, changing the temporary depletion reset time if necessary.
    public void CheckDepletions(string mapName = "") //Defaults to the CURRENT_MAP.
    {
        // An empty mapName falls back to currentMap, and if that is empty too, every map is
        // processed.
        string map = mapName == string.Empty ? currentMap : mapName;
        foreach (MapPreyInfo info in MapPopulation)
        {
            if (map == string.Empty || map.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == info.MapName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
            {
                foreach (HuntingGroundInfo hg in info.groundsInfo)
                {
                    // A ground loses at most one level per call, and only when it has some, is
                    // below fully depleted and TIME has reached resetTime.
                    if (hg.depletionLevel > 0 && (hg.depletionLevel + hg.permanentDepletionLevels) < fullyDepletedAmount && (int)PlayerAttributes.Instance.GetAttribute("TIME") >= hg.resetTime)
                    {
                        hg.depletionLevel--;
                        //Reset the timer if cleared
                        if (hg.depletionLevel > 0)
                        {
                            // Rescheduled with baseCycleTime, not the ground's own cycleTime as
                            // CheckDepletion uses. Example: level 2, base 5, TIME 12, reset 10
                            // gives level 1 and reset 17; the next drop to 0 sets resetTime to -1.
                            hg.resetTime = (int)PlayerAttributes.Instance.GetAttribute("TIME") + baseCycleTime;
                        }
                        else
                        {
                            hg.resetTime = -1;
                        }
                    }
                }
            }
        }
    }

    //Checks for increasing the depletion level of the designated hunting ground, changing the temporary depletion reset time if necessary.
    public void CheckDepletion(string huntingGroundName = "", string mapName = "")  //Defaults to currentHuntingGround.
    {
        // Same recovery step as CheckDepletions, limited to grounds whose normalized groundName
        // matches; a name shared by grounds on several maps affects each of them when no map
        // filter applies.
        string hunting = huntingGroundName == string.Empty ? currentHuntingGroundName : huntingGroundName;
        string map = mapName == string.Empty ? currentMap : mapName;
        foreach (MapPreyInfo info in MapPopulation)
        {
            if (map == string.Empty || map.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == info.MapName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
            {
                foreach (HuntingGroundInfo hg in info.groundsInfo)
                {
                    if (hg.groundName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == hunting.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) && hg.depletionLevel > 0 && (hg.depletionLevel + hg.permanentDepletionLevels) < fullyDepletedAmount && (int)PlayerAttributes.Instance.GetAttribute("TIME") >= hg.resetTime)
                    {
                        hg.depletionLevel--;
                        //Reset the timer if cleared
                        if (hg.depletionLevel > 0)
                        {
                            // Uses this ground's cycleTime, so a ground built with cycle 0 becomes
                            // due again immediately.
                            hg.resetTime = (int)PlayerAttributes.Instance.GetAttribute("TIME") + hg.cycleTime;
                        }
                        else
                        {
                            hg.resetTime = -1;
                        }
                    }
                }
            }
        }
    }

    //Removes depletion based on position in the current or given hunting ground depletion chain.
    //Doesn't do anything if there are no depletions left.
    public void DepleteHuntingGround(string huntingGroundName = "", string mapName = "", int cycleTime = -1) //Defaults to currentHuntingGround.
    {
        // Adds one level to each matching ground, with no upper bound on depletionLevel.
        string hunting = huntingGroundName == string.Empty ? currentHuntingGroundName : huntingGroundName;
        string map = mapName == string.Empty ? currentMap : mapName;
        foreach (MapPreyInfo info in MapPopulation)
        {
            if (map == string.Empty || map.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == info.MapName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
            {
                foreach (HuntingGroundInfo hg in info.groundsInfo)
                {
                    if (hg.groundName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == hunting.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
                    {
                        hg.depletionLevel++;
                        // Example: fullyDepletedAmount 3, permanent 1, level going from 1 to 2
                        // gives total 3, so the ground is fully depleted and resetTime becomes
                        // int.MaxValue, which TIME never reaches.
                        if (hg.depletionLevel + hg.permanentDepletionLevels >= fullyDepletedAmount)
                        {
                            PlayerAttributes.Instance.SetAttribute("ENVIRONMENTALIST", 0);
                            hg.resetTime = int.MaxValue;
                        }
                        else if (hg.resetTime <= 0)
                        {
                            // A timer starts only when none is running (resetTime 0 or -1), so
                            // depleting again does not push recovery back. Example: TIME 20,
                            // cycleTime -1, base 5 gives reset 25.
                            hg.resetTime = (int)PlayerAttributes.Instance.GetAttribute("TIME") + (cycleTime != -1 ? cycleTime : baseCycleTime);
                        }
                    }
                }
            }
        }
    }

    //Forcefully change the current depletion level.
    public void SetDepletionLevel(string huntingGroundName = "", string mapName = "", int newDepletionLevel = 0) //Defaults to currentHuntingGround.
    {
        string hunting = huntingGroundName == string.Empty ? currentHuntingGroundName : huntingGroundName;
        string map = mapName == string.Empty ? currentMap : mapName;
        foreach (MapPreyInfo info in MapPopulation)
        {
            if (map == string.Empty || map.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == info.MapName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
            {
                foreach (HuntingGroundInfo hg in info.groundsInfo)
                {
                    if (hg.groundName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == hunting.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
                    {
                        // Overwrites the temporary level with no clamping; setting 0 leaves
                        // resetTime as it was.
                        hg.depletionLevel = newDepletionLevel;
                        // A timer starts only for a level between 1 and fullyDepletedAmount - 1
                        // with none running; the check ignores permanent levels and uses the
                        // ground's cycleTime.
                        if (newDepletionLevel > 0 && newDepletionLevel < fullyDepletedAmount && hg.resetTime <= 0)
                        {
                            hg.resetTime = hg.cycleTime + (int)PlayerAttributes.Instance.GetAttribute("TIME");
                        }
                        // A full total zeroes ENVIRONMENTALIST but leaves resetTime unchanged,
                        // unlike DepleteHuntingGround, which also sets it to int.MaxValue.
                        if (newDepletionLevel + hg.permanentDepletionLevels >= fullyDepletedAmount)
                        {
                            PlayerAttributes.Instance.SetAttribute("ENVIRONMENTALIST", 0);
                        }
                    }
                }
            }
        }
    }

    //Forcefully change the permanent depletion level.
    public void SetPermanentDepletionLevel(string huntingGroundName = "", string mapName = "", int newDepletionLevel = 0)  //Defaults to currentHuntingGround.
    {
        string hunting = huntingGroundName == string.Empty ? currentHuntingGroundName : huntingGroundName;
        string map = mapName == string.Empty ? currentMap : mapName;
        foreach (MapPreyInfo info in MapPopulation)
        {
            if (map == string.Empty || map.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == info.MapName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
            {
                foreach (HuntingGroundInfo hg in info.groundsInfo)
                {
                    if (hg.groundName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == hunting.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
                    {
                        // Only the permanent count changes; no timer is touched. Because recovery
                        // stops once the total reaches fullyDepletedAmount, raising this can
                        // freeze the temporary level in place.
                        hg.permanentDepletionLevels = newDepletionLevel;
                        //If using this function for some other purpose, make sure finishing this process always uses SetDepletionLevel() so its handled there.
                        if (hg.depletionLevel + newDepletionLevel >= fullyDepletedAmount)
                        {
                            PlayerAttributes.Instance.SetAttribute("ENVIRONMENTALIST", 0);
                        }
                    }
                }
            }
        }
    }

    //Sets a depletion reset time, which will start removing depletion levels when started.
    //The reset triggers when TIME is equal to the value.
    //Will recalculate depletion levels automatically when it passes the target.
    public void SetDepletionResetTime(string huntingGroundName = "", string mapName = "", int newResetTime = 0)  //Defaults to currentHuntingGround.
    {
        string hunting = huntingGroundName == string.Empty ? currentHuntingGroundName : huntingGroundName;
        string map = mapName == string.Empty ? currentMap : mapName;
        foreach (MapPreyInfo info in MapPopulation)
        {
            if (map == string.Empty || map.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == info.MapName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
            {
                foreach (HuntingGroundInfo hg in info.groundsInfo)
                {
                    if (hg.groundName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == hunting.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
                    {
                        // Stored as given; 0 or less lets the next DepleteHuntingGround start a
                        // fresh timer, while -1 is what recovery writes once the level reaches 0.
                        hg.resetTime = newResetTime;
                    }
                }
            }
        }
    }

    //Gets the currently set depletion level.
    public int GetDepletionLevel(string huntingGroundName = "", string mapName = "")    //Defaults to currentHuntingGround.
    {
        string hunting = huntingGroundName == string.Empty ? currentHuntingGroundName : huntingGroundName;
        string map = mapName == string.Empty ? currentMap : mapName;
        foreach (MapPreyInfo info in MapPopulation)
        {
            if (map == string.Empty || map.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == info.MapName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
            {
                foreach (HuntingGroundInfo hg in info.groundsInfo)
                {
                    if (hg.groundName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == hunting.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
                    {
                        // Returns the combined total for the first matching ground; an unknown
                        // ground yields 0, the same as an undepleted one.
                        return hg.depletionLevel + hg.permanentDepletionLevels;
                    }
                }
            }
        }
        return 0;
    }

    //Gets the currently set reset time, which is compared to TIME.
    public int GetDepletionResetTime(string huntingGroundName = "", string mapName = "") //Defaults to currentHuntingGround.
    {
        string hunting = huntingGroundName == string.Empty ? currentHuntingGroundName : huntingGroundName;
        string map = mapName == string.Empty ? currentMap : mapName;
        foreach (MapPreyInfo info in MapPopulation)
        {
            if (map == string.Empty || map.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == info.MapName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
            {
                foreach (HuntingGroundInfo hg in info.groundsInfo)
                {
                    if (hg.groundName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == hunting.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
                    {
                        // -1 after recovery finishes, int.MaxValue after full depletion by
                        // DepleteHuntingGround, 0 for a ground never timed; also 0 when no ground
                        // matches.
                        return hg.resetTime;
                    }
                }
            }
        }
        return 0;
    }

    //Gets the permanent depletion level.
    public int GetPermanentDepletionLevel(string huntingGroundName = "", string mapName = "") //Defaults to currentHuntingGround.
    {
        string hunting = huntingGroundName == string.Empty ? currentHuntingGroundName : huntingGroundName;
        string map = mapName == string.Empty ? currentMap : mapName;
        foreach (MapPreyInfo info in MapPopulation)
        {
            if (map == string.Empty || map.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == info.MapName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
            {
                foreach (HuntingGroundInfo hg in info.groundsInfo)
                {
                    if (hg.groundName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty) == hunting.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
                    {
                        // Only the permanent part, without the temporary level that
                        // GetDepletionLevel adds to it.
                        return hg.permanentDepletionLevels;
                    }
                }
            }
        }
        return 0;
    }

    //Returns the list of hunting grounds on that map.
    public List<HuntingGroundInfo> GetHuntingGrounds(string mapName)
    {
        List<HuntingGroundInfo> huntingGrounds = new List<HuntingGroundInfo>();

        // Normalized once up front; an empty name returns the grounds of every map.
        mapName = mapName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty);

        foreach (MapPreyInfo info in MapPopulation)
        {
            if (mapName == string.Empty || mapName == info.MapName.ToLower().Replace(" ", string.Empty).Replace("_", string.Empty))
            {
                foreach (HuntingGroundInfo hginfo in info.groundsInfo)
                {
                    // The stored HuntingGroundInfo objects themselves are added, so changing a
                    // returned item changes the manager's state.
                    huntingGrounds.Add(hginfo);
                }
            }
        }

        return huntingGrounds;
    }


    //<------------------------------------------>
    //<-----------------Classes------------------>
    //<------------------------------------------>

    [Serializable]
    public class MapPreyInfo
    {
        /// <summary>
        /// The province name passed through AddMap, or "special".
        /// </summary>
        public string MapName;
        /// <summary>
        /// Filled once by AddMap and not rebuilt on later visits.
        /// </summary>
        public List<HuntingGroundInfo> groundsInfo;
        /// <summary>
        /// Kill tallies per prey and ground id, added by AddPreyKills.
        /// </summary>
        public List<PreyPopulation> populations;

        public MapPreyInfo()
        {
            MapName = string.Empty;
            groundsInfo = new List<HuntingGroundInfo>();
            populations = new List<PreyPopulation>();
        }
    }

    [Serializable]
    public class HuntingGroundInfo
    {
        /// <summary>
        /// Computed once in each constructor from ZoneId and ZonePreyName; changing those fields
        /// later does not update it.
        /// </summary>
        public string uniqueId;
        public string groundName;
        public int ZoneId;
        public string ZonePreyName;

        /// <summary>
        /// The recoverable part, lowered by CheckDepletion(s); permanentDepletionLevels is only
        /// changed by SetPermanentDepletionLevel.
        /// </summary>
        public int depletionLevel;
        public int permanentDepletionLevels;

        /// <summary>
        /// Compared with TIME: 0 means never timed, -1 recovered, int.MaxValue fully depleted,
        /// anything else the due time.
        /// </summary>
        public int resetTime;
        public int cycleTime;

        /// <summary>
        /// Reads baseCycleTime through Instance, so Start must have run first.
        /// </summary>
        public HuntingGroundInfo()
        {
            this.ZoneId = 0;
            this.ZonePreyName = string.Empty;
            this.uniqueId = SetUniqueId();
            groundName = string.Empty;
            depletionLevel = 0;
            permanentDepletionLevels = 0;
            resetTime = 0;
            cycleTime = PreyEnvironmentManager.Instance.baseCycleTime;
        }

        /// <summary>
        /// Only a cycle of -1 falls back to baseCycleTime; 0 is stored as 0. AddMap passes the
        /// component's preyID as preyName.
        /// </summary>
        public HuntingGroundInfo(int id = 0, string preyName = "", string hgName = "", int startingDepletionLevel = 0, int startingResetTime = 0, int cycle = 0)
        {
            this.ZoneId = id;
            this.ZonePreyName = preyName;
            this.uniqueId = SetUniqueId();
            groundName = hgName;
            depletionLevel = startingDepletionLevel;
            permanentDepletionLevels = 0;
            resetTime = startingResetTime;
            cycleTime = cycle == -1? PreyEnvironmentManager.Instance.baseCycleTime : cycle;
        }

        public HuntingGroundInfo(string uid)
        {
            // Splits on the first underscore only, so "3_red_fox" gives ZoneId 3 and prey
            // "red_fox"; int.Parse throws if the part before it is not an integer, and an id with
            // no underscore leaves split[1] out of range.
            string[] split = uid.Split(new char[] { '_' }, 2);
            this.ZoneId = int.Parse(split[0]);
            this.ZonePreyName = split[1];
            this.uniqueId = SetUniqueId();
            groundName = string.Empty;
            depletionLevel = 0;
            permanentDepletionLevels = 0;
            resetTime = 0;
            cycleTime = PreyEnvironmentManager.Instance.baseCycleTime;
        }

        /// <summary>
        /// Returns the id instead of storing it; each constructor assigns the result to uniqueId.
        /// </summary>
        public string SetUniqueId()
        {
            string uid = string.Empty;
            uid += this.ZoneId.ToString() + "_" + this.ZonePreyName;
            return uid;
        }
    }

    [Serializable]
    public class PreyPopulation
    {
        /// <summary>
        /// As written by AddPreyKills: a ground's unique id, "special", or empty when the current
        /// ground was not found on the current map.
        /// </summary>
        public string huntingGroundId;
        public string preyID;

        public int totalKills;

        public PreyPopulation()
        {
            huntingGroundId = string.Empty;
            preyID = string.Empty;
            totalKills = 0;
        }

        public PreyPopulation(string uid, string pid, int kills = 0)
        {
            huntingGroundId = uid;
            preyID = pid;
            totalKills = kills;
        }
    }
}
