/*
 * Runs the stalking phase of a hunt. When it starts, it spawns the prey and the hunting background
 * under this object, rolls the prey's distance, alertness and wind, and loads the opening event.
 * On each turn, GenerateEventActor reads shared PlayerAttributes values and fills one of three
 * reusable base EventActors through UpdateEventActor. Once the prey is fully alert, those options
 * are replaced with chase, fight or escape choices. When the ambush flag is set, an AmbushQTE runs
 * in a coroutine instead, and its strike result becomes a follow-up event that is loaded into the
 * UI. Most state passes through PlayerAttributes keys, and OnDestroy tidies up the prey, the
 * background and the audio.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

public class StalkingPhaseEventGenerator : MonoBehaviour {

    #region STATE
    /// <summary>
    /// A value of -1 means the wind has not been rolled yet. OnBegin rolls it only while this is
    /// -1, so a second OnBegin on the same component keeps the earlier wind and its turn counter.
    /// </summary>
    public int wind_direction = -1;
    /// <summary>
    /// Counts down once per UpdateEventActor call. When it runs out, prey alertness is forced to 3,
    /// which switches the turn to the chase, fight or escape outcome.
    /// </summary>
    public int turns_until_failure = -1;
    #endregion

    #region COMPONENTS
    /// <summary>
    /// Found among this object's children after the prey prefab is parented here in OnBegin. Almost
    /// every method reads or writes it, so OnBegin must run first.
    /// </summary>
    public PreyInformation prey_info;
    public HuntingBackground hunting;
    #endregion

    #region INTERFACE AESTHETICS / SETTINGS
    /// <summary>
    /// Multiplied into the suspicion aura's existing colour once, in OnBegin.
    /// </summary>
    public Color suspColor;
    /// <summary>
    /// Sampled at the prey distance (1 to 3) to set the aura's alpha in UpdateImage.
    /// </summary>
    public AnimationCurve alphaDistCurve;
    #endregion

    #region OBJECTIVE DATA
    public string province;
    public ProvinceType province_type;
    public int player_water;
    #endregion

    #region EventActors
    /// <summary>
    /// The three shared actors are mutated in place and handed back on every turn, so each turn
    /// overwrites what the previous turn wrote into them.
    /// </summary>
    public EventActor immediate_base;
    public EventActor near_base;
    public EventActor far_base;
    /// <summary>
    /// Cached mastery value that UpdateEventActor compares against PlayerAttributes, so it only
    /// refreshes when the attribute changes.
    /// </summary>
    int mastery_level;
    /// <summary>
    /// True from OnBegin until the end of the first UpdateEventActor. It gates the opening
    /// sentence, the mastery caching, the tray effect, the wind text and the suppression of
    /// onNewEventLoad.
    /// </summary>
    bool isFirstEventActor;
    #endregion
	
	#region MASTER PREY LIST
    public string[] prey_list;
    /// <summary>
    /// Static copy that every Awake overwrites with its own prey_list, whether or not that instance
    /// becomes Instance.
    /// </summary>
    public static string[] master_prey_list = new string[0];
    #endregion
	
    /// <summary>
    /// In the code shown, only FOREST and WOODS are compared, in CheckIfEscape's climbing rule.
    /// </summary>
    public enum ProvinceType {
        FOREST = 0,
        WOODS = 1,
        WATER = 2,
        PLAINS = 3,
        AIR = 4,
        UNDERWATER = 5,
        UNDERGROUND = 6,
        LAVA = 7
    }
	
    #region OnNewEventLoad
    /// <summary>
    /// Invoked at the start of every UpdateEventActor call except the first one of a hunt.
    /// </summary>
    public UnityEngine.Events.UnityEvent onNewEventLoad;
    #endregion
	
	#region FMOD SUPPORT FIELDS
	[Header("FMOD Audio Integration")]
	[Tooltip("Effect name for the music")]
	public string musicName;
	[Tooltip("Name used for deletion")]
	public string musicEffectName;
	[Tooltip("Effect name for the QTE slash")]
	public string slashName;
	[Tooltip("Name used for deletion")]
	public string slashEffectName;
	/// <summary>
	/// The heartbeat always starts, but WaitforAmbushQTE removes it only when heartbeatEffectName
	/// is set.
	/// </summary>
	[Tooltip("Effect name for heartbeat")]
	public string heartbeatName;
	[Tooltip("Name used for deletion")]
	public string heartbeatEffectName;
	[Tooltip("Name of transition parameter")]
	public string stalkTransition;
	#endregion
	
    #region SINGLETON_PATTERN
    public static StalkingPhaseEventGenerator Instance;

    /// <summary>
    /// The master list is copied before the singleton check, so a second instance still replaces
    /// the static list while leaving Instance alone.
    /// </summary>
    void Awake() {
        master_prey_list = prey_list;
        if (Instance == null) {
            Instance = this;
        }
    }
    #endregion

	void Start() {
        // Only the first object tagged Prey is removed. This clears a leftover prey before OnBegin
        // spawns a new one.
        if (GameObject.FindGameObjectWithTag("Prey") != null) {
            Destroy(GameObject.FindGameObjectWithTag("Prey"));
        }
		
		//start with 0 - hunt in progress
		PlayerAttributes.Instance.SetAttribute(stalkTransition, 0f);
		// Reset to zero at the start of every hunt, alongside the transition parameter.
		PlayerAttributes.Instance.SetAttribute("FINSH_HIM", 0f);
		// Music starts only when musicName is set. RemoveStalkingAudio uses the same
		// name-or-effect-name choice, so it stops the same effect ID.
		if (musicName != String.Empty){
			if (musicEffectName != String.Empty){
				FXManager.Instance.StartEffect("Audio/" + musicName, musicEffectName, String.Empty);
			} else {
				FXManager.Instance.StartEffect("Audio/" + musicName, musicName, String.Empty);
			}
		} 
		
        OnBegin();
	}

    /// <summary>
    /// Initializes the game state.
    /// </summary>
    public void OnBegin() {
        // Order matters here. The prey and background must exist before prey_info is looked up,
        // and the distance and alertness attributes must be final before they are copied into
        // prey_info and drawn by UpdateImage.
        int preyIndex = (int)PlayerAttributes.Instance.GetAttribute("CURRENT_PREY");
        player_water = (int)PlayerAttributes.Instance.GetAttribute("WATER");

        GameObject prey;
        // A string CURRENT_PREY is treated as a ';'-separated list and only its first entry is
        // loaded. A numeric value is used as an index instead; preyIndex is read either way but
        // only used in that branch.
        if (PlayerAttributes.Instance.GetAttributeType("CURRENT_PREY") == typeof(string)) { //static prey as seen in "Hunt Mountain Lion" in initialization
            prey = Instantiate(Resources.Load(ResourceCalls.Prey(PlayerAttributes.Instance.GetAttributeString("CURRENT_PREY").Split(';')[0]))) as GameObject;
        } else
            prey = Instantiate(Resources.Load(ResourceCalls.Prey(preyIndex)) as GameObject);
        prey.transform.parent = gameObject.transform;
        
        // If no background resource matches HUNTING_GROUND, the fixed HeartboneValleyBkg
        // background is loaded instead.
        UnityEngine.Object background_to_generate = Resources.Load(ResourceCalls.HuntingBackground(PlayerAttributes.Instance.GetAttributeString("HUNTING_GROUND")));
        if (background_to_generate == null) {
            background_to_generate = Resources.Load(ResourceCalls.HuntingBackground("HeartboneValleyBkg"));
        }
        
        GameObject background = Instantiate(background_to_generate) as GameObject;
        background.transform.parent = gameObject.transform;
        hunting = background.GetComponent<HuntingBackground>();
        // A HUNTING_NIGHT value of 1 forces night. Any other value keeps whatever the background
        // prefab already had.
        hunting.isNight = (PlayerAttributes.Instance.GetAttribute("HUNTING_NIGHT") == 1 ? true : hunting.isNight);
        prey.transform.localPosition = hunting.GetPosition(3, String.Empty);
        province_type = hunting.type;
        hunting.StalkingImage(3);
        hunting.InstantiateFoliage(4, true);
        isFirstEventActor = true;
        prey_info = GetComponentInChildren<PreyInformation>();
        prey_info.SetHuntingBackground(hunting);

        // Publishes the prefab's starting cognizance so later turns, which read PREY_COGNIZANCE
        // back into prey_info, begin from it.
        PlayerAttributes.Instance.SetAttribute("PREY_COGNIZANCE", (float)prey_info.cognizant_state);

        if (prey_info.suspAura != null)
            prey_info.suspAura.color = prey_info.suspAura.color * suspColor;

        // The knowledge entry ID is the clone's name lower-cased with "(clone)" removed. For
        // example, "Deer(Clone)" becomes "deer".
        KnowledgeManager.Instance.GetComponent<MiddleManager>().DisplayByID(prey_info.gameObject.name.ToLower().Replace("(clone)", String.Empty)); 

        /// Sets the prey's relative size to the predator (this is largely based on the water element)
        if (prey_info.water > player_water + 15) {
            // Alertness depends only on Water. For example, with prey water 50 and player water
            // 30, 50 > 45 gives alertness 2. With player water 35, 50 is not above 50, so
            // alertness is 1.
            PlayerAttributes.Instance.SetAttribute("PREY_ALERTNESS", 2f);
        }
        else {
            PlayerAttributes.Instance.SetAttribute("PREY_ALERTNESS", 1f);
        }

        /// Sets the distance of the prey from the predator.
        float rand = UnityEngine.Random.Range(0f, 1f);
        // The roll gives distance 3 with probability 0.85 and distance 2 otherwise. Distance 1 can
        // only come from TEMP_FORCED_DISTANCE.
        if (rand < 0.85f) {
            PlayerAttributes.Instance.SetAttribute("PREY_DISTANCE", 3f);
        } else {
            PlayerAttributes.Instance.SetAttribute("PREY_DISTANCE", 2f);
        }
        
        // A positive forced distance overrides the roll and is then reset to 0, so it applies to
        // this hunt only. The forced alertness below works the same way, and since it runs after
        // the Water comparison, it wins.
        if (PlayerAttributes.Instance.GetAttribute("TEMP_FORCED_DISTANCE") > 0) {
            PlayerAttributes.Instance.SetAttribute("PREY_DISTANCE", PlayerAttributes.Instance.GetAttribute("TEMP_FORCED_DISTANCE"));
            PlayerAttributes.Instance.SetAttribute("TEMP_FORCED_DISTANCE", 0f);
        }
        
        if(PlayerAttributes.Instance.GetAttribute("TEMP_FORCED_ALERTNESS") > 0) {
            PlayerAttributes.Instance.SetAttribute("PREY_ALERTNESS", PlayerAttributes.Instance.GetAttribute("TEMP_FORCED_ALERTNESS"));
            PlayerAttributes.Instance.SetAttribute("TEMP_FORCED_ALERTNESS", 0f);
        }
        
        if(wind_direction == -1) {
            // Wind 1, 2 or 3 is chosen with roughly equal odds, giving 4, 6 or 8 turns. The
            // ability bonuses then apply in order. For example, wind 2 gives 6 turns, ALTER_SCENT
            // doubles that to 12, and Camouflage adds 2 for 14.
            rand = UnityEngine.Random.Range(0f, 1f);
            if (rand < 0.34f) {
                wind_direction = 1;
                turns_until_failure = 4;
            }
            else if (rand < 0.67f) {
                wind_direction = 2;
                turns_until_failure = 6;
            }
            else {
                wind_direction = 3;
                turns_until_failure = 8;
            }
			
			//adding abilities to stealth time.
			if (AbilityManager.Instance.HasAbility("ALTER_SCENT")) {
				turns_until_failure = turns_until_failure*2;
			}
			
			if (AbilityManager.Instance.HasAbility("Camouflage")) {
				turns_until_failure = turns_until_failure+2;
			}
        }

        // The key is built from prey_name, upper-cased with spaces turned into underscores. For
        // example, "Mountain Lion" becomes MOUNTAIN_LION_MASTERY. UpdateEventActor compares
        // against a key built from prey_info.mastery instead.
        mastery_level = (int)PlayerAttributes.Instance.GetAttribute(prey_info.prey_name.ToUpper().Replace(" ", "_") + "_MASTERY");
        prey_info.alertness = (int)PlayerAttributes.Instance.GetAttribute("PREY_ALERTNESS");
        prey_info.distance = (int)PlayerAttributes.Instance.GetAttribute("PREY_DISTANCE");

        UpdateImage();

        // Load the hunt begin event.
        EventChanger.Instance.LoadNewEvent("hunt_begin", string.Empty);
    }

    /// <summary>
    /// Generates the event text of the current scenario.
    /// </summary>
    /// <returns> The body of options of the event.</returns>
    public EventActor GenerateEventActor() {
        // When an ambush is active, the normal turn is replaced. Attention coroutines stop, the
        // timer is disabled, an AmbushQTE is added to the prey, gems are hidden, the drawer closes
        // and WaitforAmbushQTE takes over. The returned actor only carries an empty body.
        // WaitforAmbushQTE clears AMBUSH_ACTIVE when it ends.
        if (PlayerAttributes.Instance.GetAttribute("AMBUSH_ACTIVE") == 1)
        {
            if (GetComponent<StalkingAttentionElement>())
                GetComponent<StalkingAttentionElement>().StopAllCoroutines();
            if (GetComponent<StalkingTimerElement>())
                GetComponent<StalkingTimerElement>().enabled = false;
            prey_info.gameObject.AddComponent<AmbushQTE>();
            prey_info.allowGemViewing = false;
            prey_info.HidePreyGems();
            GameObject.FindGameObjectWithTag("DrawerBase").GetComponent<AnimationQueue>().ForceExit(0f);
            StartCoroutine(WaitforAmbushQTE());
            return new EventActor() { event_body = String.Empty };
        }
		
        // This uses <= 0, while UpdateEventActor escalates only below 0. Because of that, a turn
        // reached through here escalates one call earlier. For example, starting from 4, the fifth
        // call sees 0 and forces alertness 3.
        if (turns_until_failure <= 0) {
            PlayerAttributes.Instance.SetAttribute("PREY_ALERTNESS", 3f);
        }
		
        // The image is redrawn only when the stored distance or alertness differs from the values
        // cached on prey_info. One redraw is enough, hence the else-if. The cache is refreshed
        // just below.
        if (prey_info.distance != (int)PlayerAttributes.Instance.GetAttribute("PREY_DISTANCE")) {
            UpdateImage();
        }
        else if (prey_info.alertness != (int)PlayerAttributes.Instance.GetAttribute("PREY_ALERTNESS")) {
            UpdateImage();
        }

        player_water = (int)PlayerAttributes.Instance.GetAttribute("WATER");
        prey_info.alertness = (int)PlayerAttributes.Instance.GetAttribute("PREY_ALERTNESS");
        prey_info.distance = (int)PlayerAttributes.Instance.GetAttribute("PREY_DISTANCE");
        prey_info.cognizant_state = (int)PlayerAttributes.Instance.GetAttribute("PREY_COGNIZANCE");
        
        // Distance 1 selects immediate_base and 2 selects near_base. Any other value, including 3,
        // falls through to far_base.
        EventActor cur_event;
        /// Determines the distance from the prey to the predator.
        if (prey_info.distance == 1) {
            cur_event = immediate_base;
            UpdateEventActor(cur_event);
            return cur_event;
        } else if (prey_info.distance == 2) {
            cur_event = near_base;
            UpdateEventActor(cur_event);
            return cur_event;
        }
        else {
            cur_event = far_base;
            UpdateEventActor(cur_event);
            return cur_event;
        }
    }

    /// <summary>
    /// Marks the prey as fleeing (cognizance 1). If a CheckIfEscape rule matches, that result
    /// stands. Otherwise, a nonzero skipPursuit settles the chase at once by comparing Air, and
    /// with pursuit enabled the player is offered a chase scene or the option to give up.
    /// </summary>
    private void CreateChaseEvent(EventActor current_event, string fail) {
        PlayerAttributes.Instance.SetAttribute("PREY_COGNIZANCE", 1f);
        if (CheckIfEscape(current_event))
            return;
        if (SettingsManager.Instance.skipPursuit != 0) {
			// The prey escapes only when its Air is strictly greater than the player's. A tie goes
			// to the player.
			if (prey_info.air > PlayerAttributes.Instance.GetAttribute("AIR")) {
                current_event.event_body = ("The agile " + prey_info.prey_name + " has escaped. " + "Its mastery of Air was greater than yours, and"
                                           + " a potential meal has been lost.");
                current_event.options = new EventOption[1];
                MakeOption(current_event.options, 0, "/EndEvent", fail, "fade");
			} else {
                current_event.event_body = (
                        "The " + prey_info.prey_name + " attempted to run away, but your Air-mastery gave you "
                        + "victory in the chase! Begin the True Dance of Destruction?"
                    );
                current_event.options = new EventOption[2];
                MakeOption(current_event.options, 1, "No, not this Sun.", fail, "fade");
                MakeOption(current_event.options, 0, "Indeed! Let us Dance!", "huntingBaseCombat", "fadeWhite");
			}
		}
		else {
			current_event.event_body = ("It notices you and flees.");
			current_event.options = new EventOption[2];
			MakeOption(current_event.options, 0, "Chase after it!", "ChaseBase", "fadeblur");
			MakeOption(current_event.options, 1, "Give up.", fail, "fade");
		}
        // The last option is always the losing path: the lone "/EndEvent" option, "No, not this
        // Sun." or "Give up.". Only that option gets the PreyDeleter effect.
        current_event.options[current_event.options.Length - 1].option_destinations[0].effects_to_apply = new FXEffect[1];
        current_event.options[current_event.options.Length - 1].option_destinations[0].effects_to_apply[0] = new FXEffect();
        current_event.options[current_event.options.Length - 1].option_destinations[0].effects_to_apply[0].effect_name = "PreyDeleter";
	}

    /// <summary>
    /// Generates the event text for the current scenario.
    /// </summary>
    public void UpdateEventActor(EventActor current_event) {
        // The base actor passed in is reused across turns. Every path below rewrites its body, and
        // the alert branch replaces its whole options array.
        if (!isFirstEventActor)
            onNewEventLoad.Invoke();

        // The counter check comes before the decrement. For example, starting at 4, calls see 4,
        // 3, 2, 1 and 0, leaving -1, and the sixth call made directly through this method forces
        // alertness 3.
        if (turns_until_failure < 0) {
            prey_info.alertness = 3;
            PlayerAttributes.Instance.SetAttribute("PREY_ALERTNESS", 3f);
        }
        turns_until_failure--;
        // Alertness 3 or more ends stalking. The outcome depends on prey_type and the size
        // comparison, then the method returns without building the normal turn text.
        if (prey_info.alertness >= 3) {
            if (GetComponent<StalkingAttentionElement>())
                GetComponent<StalkingAttentionElement>().StopAllCoroutines();

            // Falls back to DayTransition when no hunt failure location is stored.
            string fail = PlayerAttributes.Instance.GetAttributeString("HUNT_FAIL_LOCATION");
            if (fail == String.Empty)
                fail = "DayTransition";

			if (prey_info.prey_type == 1) {
                CreateChaseEvent(current_event, fail);
				Debug.Log("Prey type 1 tried to escape!");
			} else if (prey_info.prey_type == 2) {
                // With prey_type 2, size decides the outcome. For example, with prey size 3:
                // player size 5 is above 4, so the prey flees. Player size 3 is above 1, so it
                // stands to fight with cognizance 3. Player size 1 leads to it ignoring you with
                // cognizance 2.
                if (PlayerAttributes.Instance.GetAttribute("SIZE") > prey_info.size + 1) {
                    CreateChaseEvent(current_event, fail);
                } else if (PlayerAttributes.Instance.GetAttribute("SIZE") > prey_info.size - 2) {
                    PlayerAttributes.Instance.SetAttribute("PREY_COGNIZANCE", 3f);
                    current_event.event_body = ("It notices you and readies itself for battle.");
                    current_event.options = new EventOption[2];
                    MakeOption(current_event.options, 0, "Begin the Dance of Destruction.", "HuntingBaseCombat", "fadewhite");
                    MakeOption(current_event.options, 1, "Give up.", fail, "fade");
                    current_event.options[1].option_destinations[0].effects_to_apply = new FXEffect[1];
                    current_event.options[1].option_destinations[0].effects_to_apply[0] = new FXEffect();
                    current_event.options[1].option_destinations[0].effects_to_apply[0].effect_name = "PreyDeleter";
                } else {
                    PlayerAttributes.Instance.SetAttribute("PREY_COGNIZANCE", 2f);
                    current_event.event_body = ("It notices you but doesn't seem to care.");
                    current_event.options = new EventOption[2];
                    MakeOption(current_event.options, 0, "Begin the Dance of Destruction.", "HuntingBaseCombat", "fadewhite");
                    MakeOption(current_event.options, 1, "Give up.", fail, "fade");
                    current_event.options[1].option_destinations[0].effects_to_apply = new FXEffect[1];
                    current_event.options[1].option_destinations[0].effects_to_apply[0] = new FXEffect();
                    current_event.options[1].option_destinations[0].effects_to_apply[0].effect_name = "PreyDeleter";
                }
            } else {
                // For any prey_type other than 1 or 2, a strictly larger player makes it flee.
                // Otherwise, it attacks with cognizance 4.
                if (PlayerAttributes.Instance.GetAttribute("SIZE") > prey_info.size) {
                    CreateChaseEvent(current_event, fail);
                } else {
                    PlayerAttributes.Instance.SetAttribute("PREY_COGNIZANCE", 4f);
                    current_event.event_body = ("It notices you and turns to attack.");
                    current_event.options = new EventOption[2];
                    MakeOption(current_event.options, 0, "Begin the Dance of Destruction.", "HuntingBaseCombat", "fadewhite");
                    MakeOption(current_event.options, 1, "Give up.", fail, "fade");
                    current_event.options[1].option_destinations[0].effects_to_apply = new FXEffect[1];
                    current_event.options[1].option_destinations[0].effects_to_apply[0] = new FXEffect();
                    current_event.options[1].option_destinations[0].effects_to_apply[0].effect_name = "PreyDeleter";
                }
            }

            return;
        }
        current_event.event_body = String.Empty;
        // mastery_level is refreshed only when the stored value changes. A negative value is
        // clamped to 0, while 0 and above are kept as they are.
        if (mastery_level != (int)PlayerAttributes.Instance.GetAttribute(prey_info.mastery.ToUpper().Replace(" ", "_") + "_MASTERY")) {
            mastery_level = (int)PlayerAttributes.Instance.GetAttribute(prey_info.mastery.ToUpper().Replace(" ", "_") + "_MASTERY");
            if (mastery_level < 1)
                mastery_level = 0;
        }
        // On the first turn of a hunt with no mastery, the attribute is raised to 1. The cached
        // mastery_level stays 0 until a later turn sees the change.
        if (mastery_level <= 0 && isFirstEventActor) {
            PlayerAttributes.Instance.SetAttribute(prey_info.mastery.ToUpper().Replace(" ", "_") + "_MASTERY", 1f);
        }
        int ran;
        // Unity's integer Random.Range excludes its upper bound, so this yields 0 to 4 and every
        // case below is reachable. The same holds for the later 4-way and 3-way switches, so their
        // default branches never run.
        ran = UnityEngine.Random.Range(0, 5);

        /// Generates the body of the "base" event with the appropriate prey name.
        if (isFirstEventActor) {
            switch (ran) {
                case 0:
                    current_event.event_body += "You have caught the scent of a " + prey_info.prey_name + " on the breeze. ";
                    break;

                case 1:
                    current_event.event_body += "The taste of " + prey_info.prey_name + " Essence is upon the Air. ";
                    break;

                case 2:
                    current_event.event_body += "Your keen senses have revealed the presence of a " + prey_info.prey_name + " here. ";
                    break;

                case 3:
                    current_event.event_body += "You encounter a " + prey_info.prey_name + " foraging for food, following the Way of its people. ";
                    break;

                case 4:
                    current_event.event_body += "The Wind has spoken to your nose and ears, bringing tidings of a " + prey_info.prey_name + " in the area. ";
                    break;

                default:
                    ;
                    break;
            }
			
			// Runs only on the first turn, so the cached mastery values reflect the hunt's
			// starting point.
			if (PreyMasteryManager.Instance != null)  {
				PreyMasteryManager.Instance.CacheInitialValues();
			}
            FXManager.Instance.StartEffect("OpenTray", String.Empty, String.Empty);
        }

        /// Generates the portion of the event body based on the alertness of the prey to the predator's presence.
        /// LOW: The prey is oblivious to the predator's presence.
        /// MEDIUM: The prey is alerted to the predator's presence.
        if (prey_info.alertness == 1) {
            // Alertness 1 and 2 each add one sentence. Alertness 3 never gets here because of the
            // early return, and any other value adds none.
            switch (UnityEngine.Random.Range(0, 4)) {
                case 0:
                    current_event.event_body += "It seems completely oblivious to your presence. ";
                    break;

                case 1:
                    current_event.event_body += "It is, as of yet, ignorant of you. ";
                    break;

                case 2:
                    current_event.event_body += "It makes no sign of acknowledgement - it seems not to know you are here. ";
                    break;

                case 3:
                    current_event.event_body += "Its scent is still free from the pungent smell of fear, or even alertness. ";
                    break;

                default:
                    ;
                    break;
            }
        } else if (prey_info.alertness == 2) { // Medium
            switch (UnityEngine.Random.Range(0, 4)) {
                case 0:
                    current_event.event_body += "It has paused, and is actively scanning its surroundings. ";
                    break;

                case 1:
                    current_event.event_body += "Its head is raised and alert. Clearly, it senses something amiss. ";
                    break;

                case 2:
                    current_event.event_body += "You begin to taste Fear, the betrayer and empowerer, radiating from it. ";
                    break;

                case 3:
                    current_event.event_body += "From its posture, you know that it is not ignorant of the fact that danger may be near. ";
                    break;

                default:
                    ;
                    break;
            }
        }

        /// Generates the portion of the event body based on the distance of the prey to the predator.
        if (prey_info.distance == 1) { // Immediate
            // Distance 1 to 3 each add one sentence. Other values add nothing.
            switch (UnityEngine.Random.Range(0, 3)) {
                case 0:
                    current_event.event_body += "It is so near that you could reach out and touch it with your talons. ";
                    break;

                case 1:
                    current_event.event_body += "It is less than a body’s length away from you... so very, very close... ";
                    break;

                case 2:
                    current_event.event_body += "It is so close... the scent of its Essence stokes the fires within your Core... ";
                    break;

                default:
                    ;
                    break;
            }
        } else if (prey_info.distance == 2) { // Near
            switch (UnityEngine.Random.Range(0, 3)) {
                case 0:
                    current_event.event_body += "It is not very far away... if you dashed at it now, it would be only several heartbeats... ";
                    break;

                case 1:
                    current_event.event_body += "While not immediately in front of you, it is not far either. Will you strike now, or...? ";
                    break;

                case 2:
                    current_event.event_body += "It is still possible to draw closer to it, but at this range, you can make out its markings... ";
                    break;

                default:
                    ;
                    break;
            }
        } else if (prey_info.distance == 3) { // Far
            switch (UnityEngine.Random.Range(0, 5)) {
                case 0:
                    current_event.event_body += "At the moment, it is far from you. ";
                    break;

                case 1:
                    current_event.event_body += "It remains yet just on the edge of your senses, a great distance away. ";
                    break;

                case 2:
                    current_event.event_body += "Its Body and yours are nowhere near each other. ";
                    break;

                case 3:
                    current_event.event_body += "A great distance still remains to close before you are near to it. ";
                    break;

                case 4:
                    current_event.event_body += "It is not yet in clear sight, still far away. ";
                    break;

                default:
                    ;
                    break;
            }
        }
        // The wind sentence appears only on the first turn and only with READ_WIND. Clearing the
        // flag here makes every later call a follow-up turn.
        if (isFirstEventActor) {
            if (AbilityManager.Instance.HasAbility("READ_WIND")) {
				if (wind_direction == 1) {
					current_event.event_body += "The wind is not in your favor, and carries your scent directly to your prey. You must move quickly if you wish to sneak up on it. ";
				} else if (wind_direction == 2) {
					current_event.event_body += "The wind is neutral, and will not affect this hunt.";
				} else if (wind_direction == 3) {
					current_event.event_body += "The wind favors you this hunt. The " + prey_info.prey_name + " is upwind from you. It will take longer for your scent to reach it.";
				}
			}
			
            isFirstEventActor = false;
        }
        // Here's where we'll actually calculate the stuff.
        current_event.event_body += "/c";
        // The stat-check threshold is computed as diff = prey water + 5 × (player size − prey
        // size) − 10. For example, prey water 40, player size 5 and prey size 3 give 40 + 10 − 10
        // = 40. At distance 2, a further 10 is added, giving 50.
        int size = (int)PlayerAttributes.Instance.GetAttribute("SIZE");
        float diff = prey_info.water + 5*(size - prey_info.size);
        diff -= 10;
        if (prey_info.distance != 1) {
            if (prey_info.distance == 2)
                diff += 10;
            // Relies on the layout of the near and far base actors. Option 1 needs at least two
            // destinations, with a stat check on the second-to-last one and two influences on the
            // last one, and the actor needs a fourth option for the failure destination.
            int num_options = current_event.options[1].option_destinations.Length;
            current_event.options[1].option_destinations[num_options - 2].stat_check[0].stat_dependence_min = diff;
            // For example, diff 50 against player water 30 exceeds 40. The last destination's
            // first influence is then set to the fixed value 3, and its second influence is
            // zeroed. Otherwise, whatever the base actor already held remains.
            if (diff > player_water + 10) {
                current_event.options[1].option_destinations[num_options - 1].influences[0].stat_influence = 3;
                current_event.options[1].option_destinations[num_options - 1].influences[0].stat_behavior = EventOptionStatInfluence.InfluenceType.Set;
                current_event.options[1].option_destinations[num_options - 1].influences[1].stat_influence = 0;
            }
            string fail = PlayerAttributes.Instance.GetAttributeString("HUNT_FAIL_LOCATION");
            if (fail == String.Empty)
                fail = "DayTransition";
            current_event.options[3].option_destinations[0].destination_ID = fail;
        } else {
            string fail = PlayerAttributes.Instance.GetAttributeString("HUNT_FAIL_LOCATION");
            if (fail == String.Empty)
                fail = "DayTransition";
            // The immediate actor has one fewer option, so its failure option sits at index 2
            // instead of 3.
            current_event.options[2].option_destinations[0].destination_ID = fail;
        }
        // When alertness is 2 or higher, there is a half chance that option 0's first influence
        // becomes -1. Otherwise, it is reset to 0, which clears the previous turn's value on the
        // shared actor.
        if (prey_info.alertness >= 2 && UnityEngine.Random.Range(0f, 1f) >= 0.5f) {
            current_event.options[0].option_destinations[0].influences[0].stat_influence = -1;
        } else {
            current_event.options[0].option_destinations[0].influences[0].stat_influence = 0;
        }

        // Points option 0's second influence at the prey's mastery key, upper-cased with spaces
        // turned into underscores.
        current_event.options[0].option_destinations[0].influences[1].stat = prey_info.mastery.ToUpper().Replace(" ", "_") + "_MASTERY";
    }

    void UpdateImage(bool noFade = false, bool blur = true) {
        
        // The alpha is taken from prey_info.distance as it stands when this runs. From
        // GenerateEventActor, that is before the cached distance is refreshed.
        prey_info.UpdateImage(noFade, blur);

        if (prey_info.suspAura != null)
        {
            ShinePulse aura = prey_info.suspAura.gameObject.GetComponent<ShinePulse>();
            // Only the alpha changes. The tint's RGB is kept.
            if (aura != null)
                aura.tintColor = new Color(aura.tintColor.r, aura.tintColor.g, aura.tintColor.b, alphaDistCurve.Evaluate(prey_info.distance));
        }
    }

    /// <summary>
    /// Check if the prey can escape.
    /// </summary>
    bool CheckIfEscape(EventActor current_event) {
        // The checks run in order (climb, burrow, deep water, flight) and the first match wins.
        // Climbing and burrowing need the player to lack the same ability, and they also depend on
        // terrain or distance. ULTRA_SWIM and FLY escape whatever the player can do.
        if (prey_info.HasAbility("CLIMB") && !AbilityManager.Instance.HasAbility("CLIMB")) {
            // In WOODS the prey climbs only at distance 3. In FOREST it also climbs at distance 2.
            if ((province_type == ProvinceType.WOODS && prey_info.distance == 3) || (province_type == ProvinceType.FOREST && prey_info.distance >= 2)) {
                current_event.event_body = ("The " + prey_info.prey_name + " flows up a nearby Tree like Water, swiftly passing beyond the reach of your Body. " + "If only you were better at climbing...");
                current_event.options = new EventOption[1];
                // Each escape becomes a single ending option. Its destination is the literal
                // "{HUNT_FAIL_LOCATION}" text, and it carries the PreyDeleter effect.
                MakeOption(current_event.options, 0, "/EndEvent", "{HUNT_FAIL_LOCATION}", "Fade");
                current_event.options[0].option_destinations[0].effects_to_apply = new FXEffect[1];
                current_event.options[0].option_destinations[0].effects_to_apply[0] = new FXEffect();
                current_event.options[0].option_destinations[0].effects_to_apply[0].effect_name = "PreyDeleter";
				return true;
            }
        }
        if (prey_info.HasAbility("BURROW") && !AbilityManager.Instance.HasAbility("BURROW") && prey_info.distance == 3) {
            current_event.event_body = ("The " + prey_info.prey_name + " disappears into a small entrance in the Earth, and the Great Mother holds it safely within Herself. " + "If only you were a swift burrower...");
            current_event.options = new EventOption[1];
            MakeOption(current_event.options, 0, "/EndEvent", "{HUNT_FAIL_LOCATION}", "Fade");
            current_event.options[0].option_destinations[0].effects_to_apply = new FXEffect[1];
            current_event.options[0].option_destinations[0].effects_to_apply[0] = new FXEffect();
            current_event.options[0].option_destinations[0].effects_to_apply[0].effect_name = "PreyDeleter";
			return true;
        }
        if (prey_info.HasAbility("ULTRA_SWIM")) {
            Debug.Log("Prey has ultraswim");
            current_event.event_body = ("With a lithe twist of its Body, the " + prey_info.prey_name + " disappears into deeper Water and is quickly out of your reach.");
            current_event.options = new EventOption[1];
            MakeOption(current_event.options, 0, "/EndEvent", "{HUNT_FAIL_LOCATION}", "Fade");
            current_event.options[0].option_destinations[0].effects_to_apply = new FXEffect[1];
            current_event.options[0].option_destinations[0].effects_to_apply[0] = new FXEffect();
            current_event.options[0].option_destinations[0].effects_to_apply[0].effect_name = "PreyDeleter";
			return true;
		}
        if (prey_info.HasAbility("FLY")) {
            current_event.event_body = ("The " + prey_info.prey_name + " wings away, escaping your grasp.");
            current_event.options = new EventOption[1];
            MakeOption(current_event.options, 0, "/EndEvent", "{HUNT_FAIL_LOCATION}", "Fade");
            current_event.options[0].option_destinations[0].effects_to_apply = new FXEffect[1];
            current_event.options[0].option_destinations[0].effects_to_apply[0] = new FXEffect();
            current_event.options[0].option_destinations[0].effects_to_apply[0].effect_name = "PreyDeleter";
			return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Overwrites slot num with a fresh option that has one destination and no effects, influences
    /// or stat checks. Callers add PreyDeleter afterwards where needed, and the array must already
    /// hold slot num.
    /// </summary>
    void MakeOption(EventOption[] e, int num, String text, String destination, String transition) {
        e[num] = new EventOption();
        e[num].option_text = text;
        e[num].option_destinations = new EventDestination[1];
        e[num].option_destinations[0] = new EventDestination();
        e[num].option_destinations[0].destination_ID = destination;
        e[num].option_destinations[0].transition_type = transition;
    }
    
    IEnumerator WaitforAmbushQTE() {
		// Heartbeat starts and is keyed like the music.
		if (heartbeatEffectName != String.Empty){
			FXManager.Instance.StartEffect("Audio/" + heartbeatName, heartbeatEffectName, String.Empty);
		} else {
			FXManager.Instance.StartEffect("Audio/" + heartbeatName, heartbeatName, String.Empty);
		}
		
        //now in fight
		PlayerAttributes.Instance.SetAttribute(stalkTransition, 1f);
		
		// The show/hide button is hidden for the whole QTE and restored after the result is
		// handled.
		GameObject show_hide_button = GameObject.FindGameObjectWithTag("Hide/ShowButton");
        show_hide_button.SetActive(false);
        AmbushQTE qte_gen = prey_info.gameObject.GetComponent<AmbushQTE>();
        // These timings are set in the same frame the AmbushQTE was added, because a coroutine
        // runs synchronously up to its first yield.
        qte_gen.delayTilStrike = 1.5f;
        qte_gen.timeToStrike = 0.35f;
        // Polls once per frame until the QTE reports completion or the component disappears.
        while (qte_gen != null && !qte_gen.completed) {
            yield return new WaitForEndOfFrame();
        }
		
		if (heartbeatEffectName != String.Empty){
			FXManager.Instance.RemoveEffect(heartbeatEffectName);
		} else {
			Debug.Log("Heartbeat UID not set in StalkingPhaseEventGenerator!");
		}			
		
        // The follow-up event is built and its loading coroutine started before the transition
        // parameter and the slash audio are updated below.
        GenerateHuntSuccessOrFailure(qte_gen.succeeded);
        // A miss sets the transition parameter to 0.85 and removes the QTE component. A hit sets
        // it to 2, keeps the component and plays the slash sound when slashName is set.
        if (!qte_gen.succeeded) {
			PlayerAttributes.Instance.SetAttribute(stalkTransition, 0.85f);
			
            Destroy(qte_gen);
        } else { 
				PlayerAttributes.Instance.SetAttribute(stalkTransition, 2f);
				
				if (slashName != String.Empty){
					if (slashEffectName != String.Empty){
						FXManager.Instance.StartEffect("Audio/" + slashName, slashEffectName, String.Empty);
					} else {
						FXManager.Instance.StartEffect("Audio/" + slashName, slashName, String.Empty);
					}
				}
			}
        show_hide_button.SetActive(true);

        // Clearing the flag lets the next GenerateEventActor take the normal stalking path.
        PlayerAttributes.Instance.SetAttribute("AMBUSH_ACTIVE", 0f);
    }

    /// <summary>
    /// Create an event based on the outcome of the player's strike.
    /// </summary>
    /// <param name="success"> Whether the player's strike hit the prey. </param>
    public void GenerateHuntSuccessOrFailure(bool success) {
        // Skeleton with one option, one destination and one influence, which the "still alive" and
        // "missed" branches fill in. Parsed events replace it entirely.
        EventActor new_event = new EventActor();
        new_event.options = new EventOption[1];
        new_event.options[0] = new EventOption();
        new_event.options[0].option_destinations = new EventDestination[1];
        new_event.options[0].option_destinations[0] = new EventDestination();
        new_event.options[0].option_destinations[0].influences = new EventOptionStatInfluence[1];
        new_event.options[0].option_destinations[0].influences[0] = new EventOptionStatInfluence();
        // Falls back to DayTransition when no success location is stored.
        string destination = PlayerAttributes.Instance.GetAttributeString("HUNT_SUCCESS_LOCATION");
        if (destination == String.Empty)
            destination = "DayTransition";
        if (success) {// The player hit the prey.
			
			// Damage is Water × 1.1 with BREATH_OF_THE_VOID, otherwise Fire. For example, health
			// 30 and Fire 35 leave -5, and the prey is slain. Water 20 with the ability deals 22
			// and leaves 8.
			if (AbilityManager.Instance.HasAbility("BREATH_OF_THE_VOID")) {
				prey_info.health -= PlayerAttributes.Instance.GetAttribute("WATER")*1.1f;
			} else {
				prey_info.health -= PlayerAttributes.Instance.GetAttribute("FIRE");
			}
			
			if (prey_info.health <= 0) {
				// The success location is used as the event file to parse, with a fallback to the
				// default slain event when parsing returns null.
				new_event = EventXMLParser.ParseFromFile(destination);
                if (new_event == null) {
					new_event = EventXMLParser.ParseFromFile("hunt_default_slain_event");
				}
				new_event.event_body = "You strike true, Destroying your prey in an instant. You feel a sense of pride and accomplishment in your skill./c" + new_event.event_body;
				foreach (EventOptionStatInfluence influence in new_event.stat_influence_on_continue) {
					influence.start_from_text_break_number++; //this is because we add another /c to the text.
				}
			} else {
				// The remaining health is passed on through ENEMY_HP so the combat scene starts
				// with the wounded prey.
				new_event.event_body = "Your prey yet lives. Finish it!";
				new_event.options[0].option_text = "Begin the Dance of Destruction.";
				new_event.options[0].option_destinations[0].influences[0].stat = "ENEMY_HP";
				new_event.options[0].option_destinations[0].influences[0].stat_influence = prey_info.health;
				new_event.options[0].option_destinations[0].destination_ID = "HuntingBaseCombat";
				new_event.options[0].option_destinations[0].transition_type = "fadewhite";  
				if (prey_info.HasActiveAbility("TAILBREAK")) {
					float r = UnityEngine.Random.Range(0f, 1f);
					// The tailbreak escape chance falls by 10% per point of the prey's _MASTERY
					// attribute. For example, 3 gives 70%, and 10 or more gives none.
					float chance = 1 - .1f*(PlayerAttributes.Instance.GetAttribute(prey_info.mastery + "_MASTERY"));
					// On a successful tailbreak, mastery gains 1 and the whole prepared combat
					// event is replaced by the escape event.
					if (r < chance) {
						PlayerAttributes.Instance.SetAttribute(prey_info.mastery + "_MASTERY", PlayerAttributes.Instance.GetAttribute(prey_info.mastery + "_MASTERY") + 1);
						PlayerAttributes.Instance.SetAttribute("PREY_NAME", prey_info.prey_name);
                        new_event = EventXMLParser.ParseFromFile("hunt_tailbreak_escape");
					}
				}
				// An ULTRA_SWIM prey always escapes after a non-lethal hit. This overrides both
				// the combat option and any tailbreak event.
				if (prey_info.HasAbility("ULTRA_SWIM")) {
					new_event.event_body = ("With a lithe twist of its Body, the " + prey_info.prey_name + " disappears into deeper Water and is quickly out of your reach."); 
					new_event.options = new EventOption[1];
					MakeOption(new_event.options, 0, "/EndEvent", "{HUNT_FAIL_LOCATION}", "Fade");
					new_event.options[0].option_destinations[0].effects_to_apply = new FXEffect[1];
					new_event.options[0].option_destinations[0].effects_to_apply[0] = new FXEffect();
					new_event.options[0].option_destinations[0].effects_to_apply[0].effect_name = "PreyDeleter";
				}
            }
            // Every hit adds 2 mastery, lethal or not, on top of any tailbreak gain. The key here
            // is mastery plus the suffix as written, with no upper-casing or underscore swap.
            PlayerAttributes.Instance.SetAttribute(prey_info.mastery + "_MASTERY", 2 + PlayerAttributes.Instance.GetAttribute(prey_info.mastery + "_MASTERY"));
        } else {// The player missed the prey.
			// A miss leads straight to combat with the prey's full current health and no mastery
			// gain from the strike.
			new_event.event_body = ("You missed your moment, but you are still close enough to Destroy it.");
			new_event.options[0].option_text = "Begin the Dance of Destruction.";
			new_event.options[0].option_destinations[0].influences[0].stat = "ENEMY_HP";
			new_event.options[0].option_destinations[0].influences[0].stat_influence = prey_info.health;
			new_event.options[0].option_destinations[0].destination_ID = "HuntingBaseCombat";
			new_event.options[0].option_destinations[0].transition_type = "fadewhite";
			if (prey_info.HasActiveAbility("TAILBREAK")) {
				float r = UnityEngine.Random.Range(0f, 1f);
				// Same escape chance as on a non-lethal hit.
				float chance = 1 - .1f*(PlayerAttributes.Instance.GetAttribute(prey_info.mastery + "_MASTERY"));
				if (r < chance) {
					PlayerAttributes.Instance.SetAttribute(prey_info.mastery + "_MASTERY", PlayerAttributes.Instance.GetAttribute(prey_info.mastery + "_MASTERY") + 1);
					PlayerAttributes.Instance.SetAttribute("PREY_NAME", prey_info.prey_name);
                    new_event = EventXMLParser.ParseFromFile("hunt_tailbreak_escape");
				}
			}
			if (prey_info.HasAbility("ULTRA_SWIM")) {
				new_event.event_body = ("With a lithe twist of its Body, the " + prey_info.prey_name + " disappears into deeper Water and is quickly out of your reach."); 
				new_event.options = new EventOption[1];
				MakeOption(new_event.options, 0, "/EndEvent", "{HUNT_FAIL_LOCATION}", "Fade");
				new_event.options[0].option_destinations[0].effects_to_apply = new FXEffect[1];
				new_event.options[0].option_destinations[0].effects_to_apply[0] = new FXEffect();
				new_event.options[0].option_destinations[0].effects_to_apply[0].effect_name = "PreyDeleter";
			}
        }
        // HUNTING_END receives the success location on every outcome, misses included.
        PlayerAttributes.Instance.SetAttribute("HUNTING_END", destination);
        // A kill is decided from the health left after this method, so a miss or wound takes the
        // plain UI path.
        StartCoroutine(LoadNextEvent(new_event, prey_info.health <= 0));
    }

    /// <summary>
    /// Loads the event into the user interface.
    /// </summary>
    /// <param name="eventToLoad"> The event that will be shown once the prey is defeated.</param>
    IEnumerator LoadNextEvent(EventActor eventToLoad, bool killedPrey) {
		RemoveStalkingAudio();
		// On a kill, the transition screen is centred on the prey and enlarged 1.2 times for the
		// whiteout. After the switch point, it moves back to x = y = 0 at its cached depth and the
		// scale is divided back.
		if (killedPrey) {
			float cached_z = TransitionScreen.Instance.transform.position.z;
			TransitionScreen.Instance.transform.position = new Vector3(prey_info.transform.position.x, prey_info.transform.position.y, cached_z);
			TransitionScreen.Instance.transform.localScale *= 1.2f;	
			EventChanger.Instance.LoadEventIntoUI(eventToLoad, "whiteout");
            // Waiting for the whiteout's switch time makes the screen restore and background
            // removal happen while the view is covered.
            yield return new WaitForSeconds(TransitionManager.Instance.FindWhenToSwitchUI(TransitionScreen.TransitionType.WhiteOut));
			TransitionScreen.Instance.transform.position = Vector3.forward * cached_z;
			TransitionScreen.Instance.transform.localScale /= 1.2f;
            yield return new WaitForEndOfFrame();
            // Destroy on a component removes only the HuntingBackground component, not its
            // GameObject.
            Destroy(hunting);
        } else {
            EventChanger.Instance.LoadEventIntoUI(eventToLoad, true, true);
            // Reopens the drawer that GenerateEventActor closed when the ambush began.
            GameObject.FindGameObjectWithTag("DrawerBase").GetComponent<AnimationQueue>().Enter(0.5f);
        }
        // Restores gem viewing, which the ambush path turned off.
        prey_info.allowGemViewing = true;
    }
	
	#region FMOD support
	/// <summary>
	/// Stops the music under the same ID Start used, and does nothing when musicName is empty.
	/// </summary>
	public void RemoveStalkingAudio() {
		if (musicName != String.Empty){
			if (musicEffectName != String.Empty){
				FXManager.Instance.RemoveEffect(musicEffectName);
			} else {
				FXManager.Instance.RemoveEffect(musicName);
			}
		}
	}
	
    void OnDestroy() {
        // Only a dead prey is destroyed. A living prey is unparented so it is not destroyed along
        // with this object.
        if (prey_info != null && prey_info.health <= 0) {
            Destroy(prey_info.gameObject);
        }
        if (prey_info != null) {
            prey_info.gameObject.transform.parent = null;
        }
        
        // Destroys the whole background GameObject, not just its component.
        if(hunting != null) {
            Destroy(hunting.gameObject);
        }
        RemoveStalkingAudio();
    }
    #endregion
}
