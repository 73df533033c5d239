/*
 * Builds the hunting-ground event. Start loads and frames the background and fills the prey table.
 * It then builds a scent-choice event or, once hunts run out, a return-to-lair event, saves the
 * game and hands the event to EventChanger. State passes through PlayerAttributes keys:
 * TEMP_SCENTS_GENERATED and TEMP_SCENT_i keep the rolled scents the same when the saved state
 * reloads and Start runs again, and each scent option adds one to TEMP_HUNTS_ATTEMPTED.
 * TEMP_SAVE_LOCK is set to 1 on entry and back to 0 by the options that leave for DayTransition.
 */
using System;
using UnityEngine;

public class HuntingGroundEventGenerator : MonoBehaviour {
    /// <summary>
    /// One prey candidate; after NormalizeProbability, its probability is its share of a roll in
    /// [0, 1].
    /// </summary>
    [Serializable]
    public class PreyListEntry{
        public float probability;
        public string preyID;
    }

    /// <summary>
    /// Body text of the scent-choice event.
    /// </summary>
    [TextArea]
    public string eventBody;

    /// <summary>
    /// Body text used instead once TEMP_HUNTS_ATTEMPTED reaches TEMP_MAX_HUNTS.
    /// </summary>
    [TextArea]
    public string eventBody_finished;
    //The other characters that can show up in the list, plus the probability of 
    //them being selected. Make sure the probabilties total 1.0f for usability, though
    //the script will re-adjust to 1.0f if necessary
    public PreyListEntry[] possiblePreyList;
    /// <summary>
    /// When true, Start replaces the prey list and both bodies with the HuntingGroundDataHolder
    /// record named by TEMP_HUNTING_TABLE.
    /// </summary>
    public bool genericHGData;

    private void Start() {
        // Set first; the retire and return-to-lair options set it back to 0.
        PlayerAttributes.Instance.SetAttribute("TEMP_SAVE_LOCK", 1 );

        // The HUNTING_GROUND attribute picks the background prefab; if none loads, the forest
        // background is used.
        UnityEngine.Object huntingBackground = Resources.Load(ResourceCalls.HuntingBackground(PlayerAttributes.Instance.GetAttributeString("HUNTING_GROUND")));
        if( !huntingBackground ){
            huntingBackground = Resources.Load(ResourceCalls.HuntingBackground("forest"));
        }

        // Parented under this object so it is destroyed with it, which lets
        // HuntingBackground.OnDestroy stop the ambience and destroy the foliage.
        GameObject bg = (Instantiate(huntingBackground) as GameObject);
        bg.transform.parent = gameObject.transform;
        // Starts on the far frame; InstantiateFoliage(0), with clear left true, always rebuilds
        // using the prefab's foliageLayers.
        bg.GetComponent<HuntingBackground>().StalkingImage(3);
        bg.GetComponent<HuntingBackground>().InstantiateFoliage( 0 );

        if( genericHGData ){
            string ground = PlayerAttributes.Instance.GetAttributeString("TEMP_HUNTING_TABLE");
            // GetData compares IDs trimmed, upper-cased and with spaces turned to underscores;
            // with no match it returns an empty record whose possiblePreyList is null, which the
            // check below catches.
            HuntingGroundDataHolder.HuntingGroundData data = HuntingGroundDataHolder.Instance.GetData( ground );
            //If we didn't find one, use the old data
            if( data.possiblePreyList == null ){
                // Falls back to the first stored record.
                data = HuntingGroundDataHolder.Instance.huntingGroundData[0];
            }

            possiblePreyList = data.possiblePreyList;
            eventBody = data.eventBody;
            eventBody_finished = data.eventBody_finished;
        }

        //Verify we're probaly normalized
        NormalizeProbability();

        //if the eventUI is not on, so turn it on!
        if (!GameObject.FindGameObjectWithTag("EventUI")) {
            // Turns on the event UI held by the registry and readies its base event before an
            // event is loaded into it.
            HiddenObjectRegistry.Instance.eventUI.SetActive(true);
            EventChanger.Instance.ReadyBaseEvent();
        }
        EventActor returnEvent = new EventActor();
        int huntsAttempted = (int)PlayerAttributes.Instance.GetAttribute( "TEMP_HUNTS_ATTEMPTED" );
        int maxHunts = (int)PlayerAttributes.Instance.GetAttribute("TEMP_MAX_HUNTS" );

        //deplete hunting grounds upon entering event/game; once, though loading the save below runs Start again
        if ( huntsAttempted == 1 && PlayerAttributes.Instance.GetAttribute( "TEMP_GROUND_DEPLETED" ) == 0 ) {
            PlayerAttributes.Instance.SetAttribute( "TEMP_GROUND_DEPLETED", 1 );
            PreyEnvironmentManager.Instance.DepleteHuntingGround( 
            PlayerAttributes.Instance.GetAttributeString( "CURRENT_HUNTING_GROUND" ) );
        }

        // Example: with TEMP_MAX_HUNTS 3, two attempts still offer scents; at three only the
        // return-to-lair option is built.
        if ( huntsAttempted < maxHunts ) {
            ScentSelectionGenerator( returnEvent );
        }
        else {
            ReturnToLairGenerator( returnEvent );
        }

        // Both event types get the same single continue effect, OpenTray, with a start delay of 1.
        returnEvent.effects_on_continue = new FXEffect[1];
        returnEvent.effects_on_continue[0] = new FXEffect();
        returnEvent.effects_on_continue[0].effect_name = "OpenTray";
        returnEvent.effects_on_continue[0].start_delay = 1;

        // Written only when empty, so values set by other events are kept.
        if ( PlayerAttributes.Instance.GetAttributeString( "HUNT_FAIL_LOCATION" ) == string.Empty ) {
            PlayerAttributes.Instance.SetAttribute( "HUNT_FAIL_LOCATION", "HuntingGroundGenerator" );
        }

        //Default values in case this didn't exist
        if ( PlayerAttributes.Instance.GetAttributeString( "TEMP_HUNTING_PREFAB" ) == string.Empty ) {
            PlayerAttributes.Instance.SetAttribute( "TEMP_HUNTING_PREFAB", "HuntingGroundGenerator" );
        }
        if ( PlayerAttributes.Instance.GetAttributeString( "TEMP_BASE_PREY" ) == string.Empty ) {
            PlayerAttributes.Instance.SetAttribute( "TEMP_BASE_PREY", "Treetail" );
        }

        // Saved with HuntingGroundGenerator as the state, so loading this save runs Start again;
        // the stored scent keys make that run rebuild the same options.
        SaveAndLoad.SaveGame( "HuntingGroundGenerator", "CURRENT_STATE", false, false );
        EventChanger.Instance.LoadEventIntoUI(returnEvent, true, true);
    }

    /// <summary>
    /// Layout for TEMP_SCENTS = 2: index 0 is the base prey, 1 and 2 are scents and 3 is the retire
    /// option, hence scents + 2 slots.
    /// </summary>
    public void ScentSelectionGenerator(EventActor preySelectionEvent){
        int scents = (int)PlayerAttributes.Instance.GetAttribute("TEMP_SCENTS");

        preySelectionEvent.event_body = eventBody;
        preySelectionEvent.options = new EventOption[scents + 2];

        MakeOption(preySelectionEvent.options, 0, 
            "The familiar scent of " + PlayerAttributes.Instance.GetAttributeString("TEMP_BASE_PREY") + ".", "HuntingBase", "fade");

        string preyName = PlayerAttributes.Instance.GetAttributeString("TEMP_BASE_PREY");
        // Load runs on the prefab's PreyInformation before prey_name and success_location are
        // read.
        GameObject selectPreyFab = Resources.Load(ResourceCalls.Prey(preyName)) as GameObject;
        selectPreyFab.GetComponent<PreyInformation>().Load();

        // Replaces the placeholder text from MakeOption with the loaded prey_name.
        preySelectionEvent.options[0].option_text = "The familiar scent of " + selectPreyFab.GetComponent<PreyInformation>().prey_name + ".";
        // Each prey option carries the same three influences: set CURRENT_PREY, add 1 to
        // TEMP_HUNTS_ATTEMPTED, and set HUNT_SUCCESS_LOCATION from the prey. The Set values are
        // written with a leading comma.
        preySelectionEvent.options[0].option_destinations[0].influences = new EventOptionStatInfluence[3];
        preySelectionEvent.options[0].option_destinations[0].influences[0] = new EventOptionStatInfluence();
        preySelectionEvent.options[0].option_destinations[0].influences[0].stat = "CURRENT_PREY";
        preySelectionEvent.options[0].option_destinations[0].influences[0].stat_influencer = "," + preyName;
        preySelectionEvent.options[0].option_destinations[0].influences[0].stat_behavior = EventOptionStatInfluence.InfluenceType.Set;
        preySelectionEvent.options[0].option_destinations[0].influences[1] = new EventOptionStatInfluence();
        preySelectionEvent.options[0].option_destinations[0].influences[1].stat = "TEMP_HUNTS_ATTEMPTED";
        preySelectionEvent.options[0].option_destinations[0].influences[1].stat_influence = 1;
        preySelectionEvent.options[0].option_destinations[0].influences[1].stat_behavior = EventOptionStatInfluence.InfluenceType.Add;
        preySelectionEvent.options[0].option_destinations[0].influences[2] = new EventOptionStatInfluence();
        preySelectionEvent.options[0].option_destinations[0].influences[2].stat = "HUNT_SUCCESS_LOCATION";
        preySelectionEvent.options[0].option_destinations[0].influences[2].stat_influencer = "," + selectPreyFab.GetComponent<PreyInformation>().success_location;
        preySelectionEvent.options[0].option_destinations[0].influences[2].stat_behavior = EventOptionStatInfluence.InfluenceType.Set;

        for(int i = 1; i < scents + 1; i++){
            MakeOption(preySelectionEvent.options, i, string.Empty, "HuntingBase", "fade");

            // On the first build each scent is rolled and its prey ID is stored as TEMP_SCENT_i;
            // later builds read those IDs back instead of rolling.
            if(PlayerAttributes.Instance.GetAttribute("TEMP_SCENTS_GENERATED") == 0){
                // Roulette pick: with probabilities 0.5, 0.3 and 0.2 and a rand of 0.7, the first
                // entry fails and rand drops to 0.2, which falls within 0.3, so the second entry
                // wins. Each scent rolls on its own, so two scents can name the same prey.
                float rand = UnityEngine.Random.Range(0f, 1f);

                foreach(PreyListEntry entry in possiblePreyList){
                    if(rand <= entry.probability){
                        selectPreyFab = Resources.Load(ResourceCalls.Prey( entry.preyID )) as GameObject;
                        selectPreyFab.GetComponent<PreyInformation>().Load();

                        PlayerAttributes.Instance.SetAttribute("TEMP_SCENT_" + i, entry.preyID);

                        preySelectionEvent.options[i].option_text = selectPreyFab.GetComponent<PreyInformation>().scent;
                        preySelectionEvent.options[i].option_destinations[0].influences = new EventOptionStatInfluence[3];
                        preySelectionEvent.options[i].option_destinations[0].influences[0] = new EventOptionStatInfluence();
                        preySelectionEvent.options[i].option_destinations[0].influences[0].stat = "CURRENT_PREY";
                        preySelectionEvent.options[i].option_destinations[0].influences[0].stat_influencer = "," + entry.preyID;
                        preySelectionEvent.options[i].option_destinations[0].influences[0].stat_behavior = EventOptionStatInfluence.InfluenceType.Set;
                        preySelectionEvent.options[i].option_destinations[0].influences[1] = new EventOptionStatInfluence();
                        preySelectionEvent.options[i].option_destinations[0].influences[1].stat = "TEMP_HUNTS_ATTEMPTED";
                        preySelectionEvent.options[i].option_destinations[0].influences[1].stat_influence = 1;
                        preySelectionEvent.options[i].option_destinations[0].influences[1].stat_behavior = EventOptionStatInfluence.InfluenceType.Add;
                        preySelectionEvent.options[i].option_destinations[0].influences[2] = new EventOptionStatInfluence();
                        preySelectionEvent.options[i].option_destinations[0].influences[2].stat = "HUNT_SUCCESS_LOCATION";
                        preySelectionEvent.options[i].option_destinations[0].influences[2].stat_influencer = "," + selectPreyFab.GetComponent<PreyInformation>().success_location;
                        preySelectionEvent.options[i].option_destinations[0].influences[2].stat_behavior = EventOptionStatInfluence.InfluenceType.Set;

                        // Stops at the first winner; if rand stays above every remaining share, no
                        // prey is stored and the option keeps its empty text.
                        break;
                    }
                    else {
                        rand -= entry.probability;
                    }
                }

            }
            else {
                // Reread path: builds the same three influences as a rolled option, from the
                // stored ID.
                string preyID = PlayerAttributes.Instance.GetAttributeString("TEMP_SCENT_" + i);
                if(string.IsNullOrEmpty(preyID)){
                    continue;
                }

                selectPreyFab = Resources.Load(ResourceCalls.Prey(preyID)) as GameObject;
                selectPreyFab.GetComponent<PreyInformation>().Load();

                preySelectionEvent.options[i].option_text = selectPreyFab.GetComponent<PreyInformation>().scent;
                preySelectionEvent.options[i].option_destinations[0].influences = new EventOptionStatInfluence[3];
                preySelectionEvent.options[i].option_destinations[0].influences[0] = new EventOptionStatInfluence();
                preySelectionEvent.options[i].option_destinations[0].influences[0].stat = "CURRENT_PREY";
                preySelectionEvent.options[i].option_destinations[0].influences[0].stat_influencer = "," + preyID;
                preySelectionEvent.options[i].option_destinations[0].influences[0].stat_behavior = EventOptionStatInfluence.InfluenceType.Set;
                preySelectionEvent.options[i].option_destinations[0].influences[1] = new EventOptionStatInfluence();
                preySelectionEvent.options[i].option_destinations[0].influences[1].stat = "TEMP_HUNTS_ATTEMPTED";
                preySelectionEvent.options[i].option_destinations[0].influences[1].stat_influence = 1;
                preySelectionEvent.options[i].option_destinations[0].influences[1].stat_behavior = EventOptionStatInfluence.InfluenceType.Add;
                preySelectionEvent.options[i].option_destinations[0].influences[2] = new EventOptionStatInfluence();
                preySelectionEvent.options[i].option_destinations[0].influences[2].stat = "HUNT_SUCCESS_LOCATION";
                preySelectionEvent.options[i].option_destinations[0].influences[2].stat_influencer = "," + selectPreyFab.GetComponent<PreyInformation>().success_location;
                preySelectionEvent.options[i].option_destinations[0].influences[2].stat_behavior = EventOptionStatInfluence.InfluenceType.Set;
            }
        }

        // The last slot leaves for DayTransition and sets TEMP_SAVE_LOCK back to 0, undoing the
        // lock set in Start.
        MakeOption(preySelectionEvent.options, scents + 1, "Retire for this Sun.", "DayTransition", "fade");
        preySelectionEvent.options[scents + 1].option_destinations[0].influences = new EventOptionStatInfluence[1];
        preySelectionEvent.options[scents+1].option_destinations[0].influences[0] = new EventOptionStatInfluence();
        preySelectionEvent.options[scents + 1].option_destinations[0].influences[0].stat = "TEMP_SAVE_LOCK";
        preySelectionEvent.options[scents + 1].option_destinations[0].influences[0].stat_influence = 0;
        preySelectionEvent.options[scents+1].option_destinations[0].influences[0].stat_behavior = EventOptionStatInfluence.InfluenceType.Set;

        // Set only after every option is built. The reread branch rebuilds each option from its
        // stored TEMP_SCENT_i and skips one that no roll stored.
        PlayerAttributes.Instance.SetAttribute("TEMP_SCENTS_GENERATED", 1);
    }

    /// <summary>
    /// Single option to DayTransition with eventBody_finished as the body; it also sets
    /// TEMP_SAVE_LOCK back to 0.
    /// </summary>
    public void ReturnToLairGenerator(EventActor preySelectionEvent){
        preySelectionEvent.event_body = eventBody_finished;
        preySelectionEvent.options = new EventOption[1];
        MakeOption(preySelectionEvent.options, 0, "/EndEvent", "DayTransition", "fade");
        preySelectionEvent.options[0].option_destinations[0].influences = new EventOptionStatInfluence[1];
        preySelectionEvent.options[0].option_destinations[0].influences[0] = new EventOptionStatInfluence();
        preySelectionEvent.options[0].option_destinations[0].influences[0].stat = "TEMP_SAVE_LOCK";
        preySelectionEvent.options[0].option_destinations[0].influences[0].stat_influence = 0;
        preySelectionEvent.options[0].option_destinations[0].influences[0].stat_behavior = EventOptionStatInfluence.InfluenceType.Set;
    }

    /// <summary>
    /// Creates option num with one destination, which callers then fill through
    /// option_destinations[0].
    /// </summary>
    private void MakeOption(EventOption[] e, int num, string text, string destination, string transition){
        e[num] = new EventOption();
        e[num].option_text = text;
        e[num].option_destinations = new EventDestination[1];
        e[num].option_destinations[0] = new EventDestination();
        e[num].option_destinations[0].destination_ID = destination;
        e[num].option_destinations[0].transition_type = transition;
    }

    /// <summary>
    /// Divides each probability by the total so they add up to 1: 2, 1 and 1 become 0.5, 0.25 and
    /// 0.25. Start runs it before any roll.
    /// </summary>
    [ContextMenu("Normalize Probabilities")]
    public void NormalizeProbability(){
        float total = 0;
        foreach(PreyListEntry ple in possiblePreyList){
            total += ple.probability;
        }

        // Exact float comparison: a list that already sums to 1 is left as it is.
        if(total != 1){
            foreach(PreyListEntry ple in possiblePreyList){
                ple.probability /= total;
            }
        }
    }

    void OnDestroy(){
    }
}
