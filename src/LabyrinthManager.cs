using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives one labyrinth. It loads its settings by name from LabyrinthDataHolder, restores step,
/// room and encounter state from TEMP_ attributes, and on each move chooses between a plain step,
/// an encounter, or the end of the day.
/// </summary>
public class LabyrinthManager : MonoBehaviour
{
    
    /// <summary>
    /// Key used to find this labyrinth's entry in LabyrinthDataHolder. When left empty it is filled
    /// from the GameObject name in LoadLabyrinth.
    /// </summary>
    public string name;
    [Header("Labyrinth Rooms")]
    public List<LabyrinthRoom> rooms;
    public int steps_in_day;
    const float fadespeed = 1f;
    public int steps_taken;
    public string current_room;
    public string defaultRoom;

    public string labyrinthRoomPrefix;

    [Header("Combat and Encounter Settings")]
    public string combatBkgName; //bkgGray
    public string combatNamePrefix;
    PlayerAttributes playerAttributes;
    /// <summary>
    /// Compared against Random.value on each step in a room with a table. With 0.5 base and 0.25
    /// increase, two misses push the rate to 1.0.
    /// </summary>
    public float baseEncounterRate = 0.5f;
    public float encounterIncreaseRate = 0.25f;
    public float currentEncounterRate;
    /// <summary>
    /// Once currentEncounterLevel reaches this, the next step in a room with a table always
    /// triggers an encounter. For example, with max 3, three successful rolls are needed first.
    /// </summary>
    public int maxEncounterLevel;
    public int currentEncounterLevel;
    public AnimationCurve encounterFXIntensity;
    public EncounterTable[] encounterTables;

    

    [Header("Transition and Load Information")]
    public string newDay;
    public string newDayText;
    public string bgpath;
    public string fullBGName;
    public string effectRoot;
    public string fleeLocation;
    public string regularTransition;
    public string combatTransition;

    public GameObject[] attachedObjs;

    

    [TextArea]
    public string[] baseText; 
    [Header("Music Name")]
    public string musicName;
    public string musicEffectName;

    [Header("Base Ambience Name")]
    public string baseAmbName;
    public string baseAmbEffectName;

    [Header("Move Name")]
    public string moveName;
    public string moveEffectName;

    [Header("FMOD Mute Parameter Names")]
    public string muteLabMusic;
    public string muteLabAmb;

    [Header("FMOD Traversal Parameter Name")]
    public string fName;

    /// <summary>
    /// Weighted encounter list. Rates are normalised to sum to 1 so a single Random.value can
    /// select an entry.
    /// </summary>
    [System.Serializable]
    public class EncounterTable
    {
        public string tableName;
        public EncounterEntity[] encounters;

        public EncounterTable(string tableName, EncounterEntity[] encounters)
        {
            this.tableName = tableName;
            this.encounters = encounters;
            // Building through this constructor always normalises, which is what the
            // component-level NormalizeEncounters relies on.
            NormalizeEncounters();
        }

       

        /// <summary>
        /// Walks the cumulative weights. Rates 0.2, 0.5, 0.3 give bands up to 0.2, 0.7 and 1.0, so
        /// a roll of 0.65 returns 1. A roll exactly on a boundary goes to the earlier entry.
        /// </summary>
        public int PickEncounterID()

        {
            float randomEncounter = Random.value;
            float min = 0;
            float max = 0;
            for (int i = 0; i < encounters.Length; i++)
            {
                max += encounters[i].encounterRate;
                if (randomEncounter <= max && randomEncounter >= min)
                {
                    return i;
                }
                min = max;
            }


            // Reached when the roll lands past the summed weights, e.g. rounding leaves the total
            // just under 1, or weights are NaN.
            return 0;

        }

        /// <summary>
        /// Same band walk as PickEncounterID, but returns the ID string. The table needs at least
        /// one entry.
        /// </summary>
        public string PickEncounter()
        {
            float randomEncounter = Random.value;
            float min = 0;
            float max = 0;
            foreach (EncounterEntity e in encounters)
            {
                max += e.encounterRate;
                if (randomEncounter <= max && randomEncounter >= min)
                {
                    return e.encounterID;
                }
                min = max;
            }


            return encounters[0].encounterID;

        }

        public EncounterEntity GetEncounter(int id)
        {
            return encounters[id];
        }

        /// <summary>
        /// Divides every rate by their sum in place, so 2, 1, 1 become 0.5, 0.25, 0.25. Running it
        /// again leaves them unchanged. All-zero rates become NaN, so no band matches and picking
        /// falls back to the first entry.
        /// </summary>
        public void NormalizeEncounters()
        {

            float total = 0;
            foreach (EncounterEntity e in encounters)
            {
                total += e.encounterRate;

            }

            foreach (EncounterEntity e in encounters)
            {
                e.encounterRate /= total;
            }
        }

        [System.Serializable]
        public class EncounterEntity
        {
            public string encounterName;
            public float encounterRate;
            public string encounterID;
            public string encounter_end_location;

            public EncounterEntity()
            {


            }

            public EncounterEntity(string encounterName, string encounterID)
            {
                this.encounterName = encounterName;
                this.encounterID = encounterID;

            }
        }
    }


    /// <summary>
    /// Editor helper that re-normalises each table by rebuilding it. Tables whose first entry is
    /// named "DefaultEncounter" are left as authored. Every table needs at least one entry.
    /// </summary>
    [ContextMenu("NormalizeEncounters")]
    public void NormalizeEncounters()
    {
        for (int i = 0; i < encounterTables.Length; i++)
        {
            if (encounterTables[i].encounters[0].encounterName != "DefaultEncounter")
            {
                encounterTables[i] = new EncounterTable(encounterTables[i].tableName, encounterTables[i].encounters);
            }
        }
    }

    /// <summary>
    /// LoadLabyrinth must run first; everything below reads the fields it fills (bgpath, mute
    /// names, rates, rooms).
    /// </summary>
    void Start()
    {
        playerAttributes = PlayerAttributes.Instance;

        LoadLabyrinth();



        #region Audio set
        //Name and set our rooms
        fullBGName = bgpath + name;

        //Ensure that if we're going to mute our labyrinth music and ambience, they're both 0 in FMOD (recalibration)

        //insert a default if we have it unset
        if (muteLabAmb != string.Empty)
            playerAttributes.SetAttribute(muteLabAmb, 0);
        //and do the same for our lab music muter
        if (muteLabMusic != string.Empty)
            playerAttributes.SetAttribute(muteLabMusic, 0);

        //Start our music and ambience
        FXManager.Instance.StartEffect("Audio/" + musicName, musicEffectName);
        FXManager.Instance.StartEffect("Audio/" + baseAmbName, baseAmbEffectName);
        #endregion

        //if we have a saved step count, load it into steps_taken integer, then apply our temp data
        if (playerAttributes.GetAttribute("TEMP_STEPS_TAKEN") != 0)
        {
            // A stored 0 is treated as "nothing saved" for every TEMP_ value below. A saved
            // encounter rate of 0 therefore falls back to baseEncounterRate.
            steps_taken = Mathf.RoundToInt(playerAttributes.GetAttribute("TEMP_STEPS_TAKEN"));
        }
        else//if we don't have one, set the steps to 0
        {
            steps_taken = 0;
        }

        //if we have a saved current location, load it into current_room, then apply our temp data
        if (playerAttributes.GetAttributeString("TEMP_CURRENT_ROOM") != string.Empty)
        {
            // Lowercased because room matching below compares in lower case.
            current_room = playerAttributes.GetAttributeString("TEMP_CURRENT_ROOM").ToLower();
        }
        else//set to our default room
        {
            current_room = defaultRoom;
        }


        //and what about encounters?
        if (playerAttributes.GetAttribute("TEMP_CURRENT_ENCOUNTERRATE") != 0)
        {
            currentEncounterRate = playerAttributes.GetAttribute("TEMP_CURRENT_ENCOUNTERRATE");
        }
        else//default to the base encounter rate
        {
            currentEncounterRate = baseEncounterRate;
        }


        //and what about encounter levels?
        if (playerAttributes.GetAttribute("TEMP_CURRENT_ENCOUNTERLEVEL") != 0)
        {
            currentEncounterLevel = Mathf.RoundToInt(playerAttributes.GetAttribute("TEMP_CURRENT_ENCOUNTERLEVEL"));
        }
        else//default to encounter level 0
        {
            currentEncounterLevel = 0;
        }

        //Apply encounter level values to our fx intensity if we have something greater than level 1 (prevents divide by 0)
        if (maxEncounterLevel > 1)
        {
            // Maps the level onto the curve's 0..1 range. Level 2 with max 5 evaluates at 2/4 =
            // 0.5, and level max-1 evaluates at 1.
            float temporaryLevelFXIntensity = encounterFXIntensity.Evaluate((float)currentEncounterLevel / (maxEncounterLevel - 1));
            playerAttributes.SetAttribute("TEMP_LFX_INTENSITY", temporaryLevelFXIntensity);
        }


        ///This next portion determines if all our options should be drawn right away (because we're starting in a room)
        ///or if they shouldn't (because it's the first step of the day)

        //grab all our attached objects
        attachedObjs = new GameObject[transform.childCount];
        // Children are cached here so the start-of-day pass can hide them all at once.
        for (int i = 0; i < attachedObjs.Length; i++)
            attachedObjs[i] = transform.GetChild(i).gameObject;

        //if the game obj name of our current littlelab doesn't match our current room name, we want to hide the children effects and processing
        bool isStartOfDay = !ResourceCalls.IsCurrentRoom(gameObject.name);
        //when a match is found, you don't want to hide your effects

        if (isStartOfDay)
        {
            //Turn off all our attached objects during the process, we'll turn them on one by one as time goes by
            foreach (GameObject g in attachedObjs)
                g.SetActive(false);



        }
        else
        {
            // Retreat flag is cleared only when resuming inside an already-current room.
            playerAttributes.SetAttribute("TEMP_RETREAT", 0);
        }



        //Now, check if the last location is our current background (essentially, if the last place we were was a littlelab, and home location was our last re-entry point), and if not, it's a new success re-entry point

        //cache our last location
        string cache_last_location = playerAttributes.GetAttributeString("LAST_LOCATION");

        //if the last location was not what we were entering (cross littlelabs), we need to successfully return here
        if(cache_last_location != fullBGName)
        {
            // Remember where we came from, unless we came from this labyrinth's own background.
            // The value is written back to LAST_LOCATION at the end of Start.
            playerAttributes.SetAttribute("HOME_LOCATION", cache_last_location);
        }
        





        //go through all our rooms to find our current room
        foreach (LabyrinthRoom e in rooms)
        {
            
            // Every room gets the back-reference. LabyrinthRoom.LoadRoom reads manager.bgpath and
            // manager.transform, so this must be set before it runs.
            e.manager = this.GetComponent<LabyrinthManager>();
            //check if our generated name and our current room name match
            if (current_room.ToLower() == (e.name.ToLower()))
            {
                
                //if it does apply desired effects and text in order
                e.effectRoot = effectRoot;
                //apply our effect, this cascades down through the room and collects
                //apply our base text if we don't have anything specific in the room class
                if(!isStartOfDay)
                {
                    if (e.roomMessage == string.Empty)
                    {
                        // LAST_LOCATION equal to fullBGName means the previous day ended here (see
                        // the day-end check in LoadRoom), so the step count resets and the new-day
                        // text shows. This has to be read before the final line of Start
                        // overwrites LAST_LOCATION.
                        if(playerAttributes.GetAttributeString("LAST_LOCATION") == fullBGName)
                        {
                            steps_taken = 0;
                            MessageManager.Instance.AddMessage(new MessageManager.MessageType(newDayText));
                            FXEffect eff = new FXEffect();
                            eff.effect_name = "OpenTray";
                            eff.start_delay = 1.5f;
                            eff.ApplyEffect();

                        }
                        else
                        {
                            foreach (string s in baseText)
                            {
                                MessageManager.Instance.AddMessage(new MessageManager.MessageType(s));
                            }
                        }
                    }
                    else
                    {
                        if(playerAttributes.GetAttributeString("LAST_LOCATION") == fullBGName)
                        {
                            steps_taken = 0;
                            MessageManager.Instance.AddMessage(new MessageManager.MessageType(newDayText));
                        }
                        MessageManager.Instance.AddMessage(new MessageManager.MessageType(e.roomMessage));
                        FXEffect eff = new FXEffect();
                        eff.effect_name = "OpenTray";
                        eff.start_delay = 1.5f;
                        eff.ApplyEffect();
                    }
                }
                
                // At start of day, isStartOfDay is passed as isBG. The background and pieces are
                // built, but option colliders stay hidden.
                StartCoroutine(e.LoadRoom(1, isStartOfDay));



            }

        }


        // Replaces LAST_LOCATION with HOME_LOCATION, so the new-day signal is seen by only one
        // Start.
        PlayerAttributes.Instance.SetAttribute("LAST_LOCATION", playerAttributes.GetAttributeString("HOME_LOCATION"));
    }

    public void LoadLabyrinth()
    {
        //if we have a zeroed name, try to fix it
        if (name == string.Empty)
        {
            string tempname = gameObject.name;
            tempname = tempname.ToLower().Replace("(clone)", string.Empty);
            // Keeps the original casing but cuts to the length of the lowercased name with
            // "(clone)" removed. "Maze(Clone)" becomes "Maze".
            name = gameObject.name.Substring(0, (tempname).Length); //log our name as the objectname removal of the clone suffix
        }

        //Nab our context menus and import them first thinggg
        LabyrinthDataHolder.Instance.ImportData();
        //Now we need to look through our imported data holder and see if we have a name that matches, if so load it into our LabyrinthManager object
        foreach(LabyrinthDataHolder.LabyrinthData data in LabyrinthDataHolder.Instance.labyrinths)
        {
            // Exact, case-sensitive match. With no match, the inspector values stay in use.
            if(data.name == name)
            {
                //Load all the information into our manager
                name = data.name;
                rooms = data.rooms;
                steps_in_day = data.steps_in_day;
                defaultRoom = data.defaultRoom;
                labyrinthRoomPrefix = data.labyrinthRoomPrefix;
                combatBkgName = data.combatBkgName;
                combatNamePrefix = data.combatNamePrefix;
                baseEncounterRate = data.baseEncounterRate;
                maxEncounterLevel = data.maxEncounterLevel;
                encounterFXIntensity = data.encounterFXIntensity;
                encounterTables = data.encounterTables;
                encounterIncreaseRate = data.encounterIncreaseRate;
                newDay = data.newDay;
                newDayText = data.newDayText;
                bgpath = data.bgpath;
                effectRoot = data.effectRoot;
                fleeLocation = data.fleeLocation;
                regularTransition = data.regularTransition;
                combatTransition = data.combatTransition;
                baseText = data.baseText;
                musicName = data.musicName;
                musicEffectName = data.musicEffectName;
                baseAmbName = data.baseAmbName;
                baseAmbEffectName = data.baseAmbEffectName;
                moveName = data.moveName;
                moveEffectName = data.moveEffectName;
                fName = data.fName;

                // Data holder uses different field names for the two mute parameters.
                muteLabAmb = data.muteAmbName;
                muteLabMusic = data.muteMusName;

                break; //no need to keep searching!

            }
        }

    }

    /// <summary>
    /// Every call counts as a step, whether the player walks, meets an encounter, or ends the day.
    /// Clicking stays off until a room load turns it back on.
    /// </summary>
    public void LoadRoom(string destination, string desiredBG = "")
    {
        //turn off our ability to click
        SetUiOnClick(false);

        bool movementAllowed = true;
        string final_destination = destination;
        string final_transition = regularTransition;
        string cacheDestination = string.Empty;

        //add a 1 to the number of steps taken
        steps_taken += 1;
        // Saved straight away so a reload of the labyrinth resumes the same count.
        playerAttributes.SetAttribute("TEMP_STEPS_TAKEN", (float)steps_taken);
        FXManager.Instance.StartEffect("Audio/" + moveName);
        //search through our list to find our room
        foreach (LabyrinthRoom r in rooms)
        {
            //if we find a room that matches our traversal destination
            if (destination.ToLower() == r.name.ToLower())
            {
                //check and see if we have an fmod name, if so, we need to load a traversal aparam
                if (fName != string.Empty)
                    playerAttributes.SetAttribute(fName, r.f_param);

                // Stored so the rebuilt labyrinth (or Start after an encounter) opens in this
                // room.
                playerAttributes.SetAttribute("TEMP_CURRENT_ROOM", destination);
                //perform our encounter check. First, find the encounter table we want to check and search to find our desired encounter
                foreach (EncounterTable e in encounterTables)
                {
                    //if we find it
                    if (e.tableName == r.encounter_table)
                    {

                        //if our current encounter level is greather than our max, we're always going to encounter. Otherwise, check our encounter rates.
                        if (currentEncounterLevel >= maxEncounterLevel)
                        {
                            //you're going to have an encounter, so let's pick the one we're going to have and since we're encountering, zero our level
                            int id = e.PickEncounterID();

                            //get our encounter data, use an encounter that calls the reconnoiter function
                            EncounterTable.EncounterEntity entityData = e.GetEncounter(id);
                            // Encounter forced: the next event becomes the encounter's ID instead
                            // of the room.
                            final_destination = entityData.encounterID;

                            //combat encounters go through the shared hunting scene
                            if (entityData.encounterID.Contains(combatNamePrefix))
                            {
                                // IDs containing combatNamePrefix are routed through
                                // HuntingBaseCombat. These attributes tell it where a win or a
                                // flight returns to and which prey to use.
                                playerAttributes.SetAttribute("HUNTING_GROUND", combatBkgName);
                                playerAttributes.SetAttribute("HUNT_FAIL_LOCATION", fleeLocation);
                                // A win returns to the entry's own end location, or this
                                // labyrinth's background when that is empty.
                                playerAttributes.SetAttribute("HUNT_SUCCESS_LOCATION", entityData.encounter_end_location != string.Empty ? entityData.encounter_end_location : fullBGName);
                                playerAttributes.SetAttribute("RETREAT_BLOCKED", 0);
                                // Prefix stripped from the ID: prefix "c_" and ID "c_rat" give
                                // "rat".
                                playerAttributes.SetAttribute("CURRENT_PREY", final_destination.Replace(combatNamePrefix, string.Empty));
                                playerAttributes.SetAttribute("TEMP_GENERIC_COMBAT_START", "The Dance of Destruction begins...");
                                if (muteLabMusic != string.Empty)
                                    playerAttributes.SetAttribute(muteLabMusic, 1);

                                final_destination = "HuntingBaseCombat";
                                final_transition = combatTransition;
                            }
                            else
                            {
                                final_transition = combatTransition;
                            }
                            // Records the encounter taken so the reset near the end of LoadRoom
                            // can clear level and rate.
                            cacheDestination = final_destination;
                        }
                        else
                        {
                            //Check and see if we're encountering, if we are, reset our current encounter level, otherwise, increase it
                            float randomEncounter = UnityEngine.Random.value;

                            // Roll at or above the rate is a miss and the rate climbs. Below it,
                            // the level goes up by one and the rate drops back to base. From 0.5
                            // with 0.25 steps, a miss gives 0.75 and a hit resets to 0.5.
                            if (randomEncounter >= currentEncounterRate)
                            {
                                currentEncounterRate += encounterIncreaseRate;
                                playerAttributes.SetAttribute("TEMP_CURRENT_ENCOUNTERRATE", currentEncounterRate);
                            }
                            else
                            {
                                currentEncounterRate = baseEncounterRate;
                                playerAttributes.SetAttribute("TEMP_CURRENT_ENCOUNTERRATE", currentEncounterRate);
                                currentEncounterLevel += 1;
                                playerAttributes.SetAttribute("TEMP_CURRENT_ENCOUNTERLEVEL", (float)currentEncounterLevel);
                            }




                        }
                        // final_destination starts as destination, so equality here means no
                        // encounter. The labyrinth stays loaded and only the room changes. This
                        // block only runs for rooms whose encounter_table names a table; other
                        // rooms keep movementAllowed true and load destination directly as an
                        // event.
                        if (final_destination == string.Empty || final_destination == destination)
                        {
                            movementAllowed = false;
                            final_destination = destination;
                            if (muteLabMusic != string.Empty)
                                playerAttributes.SetAttribute(muteLabMusic, 0);
                        }

                        //but first! Lock in our encounter info...
                        if (!movementAllowed)
                        {
                            if (muteLabAmb != string.Empty)
                                playerAttributes.SetAttribute(muteLabAmb, 0);
                            if (muteLabMusic != string.Empty)
                                playerAttributes.SetAttribute(muteLabMusic, 0);


                        }
                    }
                }

            }

            //Unload current labyrinth maze effect
            if (current_room.ToLower() == r.name.ToLower())
            {
                // The room being left is torn down after a one-second delay.
                StartCoroutine(r.UnloadRoom(1));
            }



        }

        // Only a step that stays inside the labyrinth updates current_room here.
        if (!movementAllowed)
        {
            current_room = destination;
            ///need to turn off our mute FMOD stuff here since we're not going anywhere!
            if (muteLabAmb != string.Empty)
                playerAttributes.SetAttribute(muteLabAmb, 0);
            if (muteLabMusic != string.Empty)
                playerAttributes.SetAttribute(muteLabMusic, 0);
        }

        //apply everything here
        EventOption day_finish_option = new EventOption();

        day_finish_option.option_destinations = new EventDestination[1];
        day_finish_option.option_destinations[0] = new EventDestination();
        day_finish_option.option_destinations[0].transition_type = final_transition;
        // Leaving: the event loaded is either the encounter/combat scene or the destination
        // itself.
        if (movementAllowed)
        {
            day_finish_option.option_destinations[0].destination_ID = final_destination;
            //set our current background as the destination room if we're passing in something through the desiredBG

            if(desiredBG != string.Empty)
            {
                playerAttributes.SetAttribute("TEMP_CURRENT_ROOM", desiredBG);

            }
            else if (!destination.Contains("poi")) //otherwise, do our default room check
            {
                // Leaving for a non-"poi" destination silences the labyrinth audio. It uses the
                // mute parameter when one is configured, otherwise it removes the effect.
                if (muteLabMusic != string.Empty)
                    playerAttributes.SetAttribute(muteLabMusic, 1);
                else
                    FXManager.Instance.RemoveEffect(musicEffectName);

                if (muteLabAmb != string.Empty)
                    playerAttributes.SetAttribute(muteLabAmb, 1);
                else
                    FXManager.Instance.RemoveEffect(baseAmbEffectName);


            }
        }
        else
        {
            // Staying reloads the enclosing event prefab, which rebuilds the labyrinth in the room
            // stored in TEMP_CURRENT_ROOM.
            day_finish_option.option_destinations[0].destination_ID = GetComponentInParent<EventChanger>().event_prefab_name_cache;

        }


        // Day ends only on a plain step that stays in the labyrinth; steps_in_day 0 disables the
        // limit. With 10 steps in a day, the 10th plain step loads newDay. An encounter step past
        // the limit does not end the day, but the next plain step does.
        if (steps_taken >= steps_in_day && !movementAllowed && steps_in_day != 0)
        {
            final_destination = newDay;

            day_finish_option.option_destinations[0].destination_ID = newDay;
            // Signals Start to reset the step count and show newDayText on return.
            playerAttributes.SetAttribute("LAST_LOCATION", fullBGName);
        }


        // True only when an encounter was taken, since cacheDestination stays empty otherwise.
        // Level and rate restart from 0 and base.
        if (final_destination == cacheDestination)
        {
            currentEncounterRate = baseEncounterRate;
            playerAttributes.SetAttribute("TEMP_CURRENT_ENCOUNTERRATE", currentEncounterRate);
            currentEncounterLevel = 0;
            playerAttributes.SetAttribute("TEMP_CURRENT_ENCOUNTERLEVEL", currentEncounterLevel);
        }


        // Loaded last so every attribute above is written before the next event reads them.
        day_finish_option.LoadEvent();
    }

    public void LoadRoom(EventDestination destination, string desiredBG = "")
    {
        LoadRoom(destination.destination_ID, desiredBG);
        // Influences are applied after LoadRoom has queued the event load.
        destination.ApplyAllInfluencesAndEffects();
    }

    public void SetUiOnClick(bool value)
    {
        // Covers every LabyrinthUISelect under the manager, including those in instantiated
        // backgrounds.
        LabyrinthUISelect[] comps = GetComponentsInChildren<LabyrinthUISelect>();
        for (int i = 0; i < comps.Length; i++)
        {
            comps[i].canClick = value;
        }
    }

    /// <summary>
    /// Editor helper that writes the current settings back over the holder entry with the same
    /// name. It adds nothing when no entry matches.
    /// </summary>
    [ContextMenu("PlugIntoHolder")]
    public void PlugIntoHolder()
    {
        LabyrinthDataHolder.LabyrinthData[] dat = LabyrinthDataHolder.Instance.labyrinths;
        for(int i = 0; i < dat.Length; i++)
        {
            if(dat[i].name == name)
            {
                //Load all the information into our manager
                LabyrinthDataHolder.LabyrinthData container = new LabyrinthDataHolder.LabyrinthData();
                container.name = name;
                container.rooms = rooms;
                container.steps_in_day = steps_in_day;
                container.defaultRoom = defaultRoom;
                container.labyrinthRoomPrefix = labyrinthRoomPrefix;
                container.combatBkgName = combatBkgName;
                container.combatNamePrefix = combatNamePrefix;
                container.baseEncounterRate = baseEncounterRate;
                container.maxEncounterLevel = maxEncounterLevel;
                container.encounterIncreaseRate = encounterIncreaseRate;
                container.encounterFXIntensity = encounterFXIntensity;
                container.encounterTables = encounterTables;
                container.newDay = newDay;
                container.newDayText = newDayText;
                container.bgpath = bgpath;
                container.effectRoot = effectRoot;
                container.fleeLocation = fleeLocation;
                container.regularTransition = regularTransition;
                container.combatTransition = combatTransition;
                container.baseText = baseText;
                container.musicName = musicName;
                container.musicEffectName = musicEffectName;
                container.baseAmbName = baseAmbName;
                container.baseAmbEffectName = baseAmbEffectName;
                container.moveName = moveName;
                container.moveEffectName = moveEffectName;
                container.fName = fName;
                container.muteAmbName = muteLabAmb;
                container.muteMusName = muteLabMusic;
                // Replaces the entry wholesale. Lists and arrays are assigned by reference, so
                // they are shared with this manager.
                LabyrinthDataHolder.Instance.labyrinths[i] = container;
                break;
            }
        }
    }

}
