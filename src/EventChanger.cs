/*
 * Loads narrative events and lays them out as messages and clickable options. LoadNewEvent
 * normalises an event name and resolves it to a Resources prefab or to an EventActor parsed from
 * XML. It then either starts a TransitionManager transition or, when the transition type is empty,
 * shows the actor at once through LoadEventIntoUI. InstantiateEvent reads the state LoadNewEvent
 * left behind: event_actor_to_load, load_event_actor, event_prefab_name_cache, the saved message
 * and effect state, and the background override. LoadEventIntoUI splits body text into
 * continue-separated messages, applies effects by break number, lists visible options, and files
 * bracket-tagged options in two dictionaries that ActivateOption and ActivateHiddenOption look up
 * by lowercased ID.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

// This script triggers events that the player has to explore and interact with.
// It's designed so that the player can walk into one and the contents of the prefab are loaded into the UI
// and the parent (this.gameObject) is used as a transform reference.
public class EventChanger : MonoBehaviour {
	
    /// <summary>
    /// Created in Start, not Awake, so it stays null until Start runs. LoadEventIntoUI matches
    /// whole body segments and whole option texts against its keys and swaps in the value.
    /// </summary>
    public Dictionary<string, string> 	textMacros;
	/// <summary>
	/// The Inspector value names the starting event when no SceneReloader exists. InstantiateEvent
	/// later overwrites it with the instantiated copy parented to this object, and that copy is
	/// what DestroyImmediate removes.
	/// </summary>
	public GameObject 					prefab_to_load;

    // if load_event_actor, load this as the EventActor instead of the prefab
    public EventActor					event_actor_to_load;

    // Activatable options cache
    public Dictionary <string, EventOption> activatedOptions;
    /// <summary>
    /// Keys are the lowercased text between '[' and the first ']' of an option's
    /// hidden_message_text. It is rebuilt on every LoadEventIntoUI, and an entry is removed once
    /// ActivateHiddenOption reveals it.
    /// </summary>
    public Dictionary<string, EventOption> hiddenActivatedOptions;
    /// <summary>
    /// Set true when the player clicks a "hidden option(s)" summary. ActivateHiddenOption reads it
    /// to decide how many trailing messages to pop.
    /// </summary>
    public bool hiddenOptionsShown;
    
    // Singleton
    public static EventChanger Instance;

    /// <summary>
    /// Creates both option dictionaries before any Start runs, so lookups from other components
    /// never meet null dictionaries.
    /// </summary>
    public void Awake () 
	{
        // Assigned unconditionally, so the last EventChanger to wake becomes the singleton.
        Instance = this;
		hiddenActivatedOptions = new Dictionary<string, EventOption> ();
		activatedOptions = new Dictionary<string, EventOption> ();

        // Runs here so the event list is loaded before Start's first LoadNewEvent reaches
        // EventXMLParser.ParseFromFile.
        EventXMLParser.LoadEventListFromFiles();
    }
	
	void Start() 
	{
        textMacros = new Dictionary<string, string>();
        // A body segment that is exactly "/EndEvent" becomes this img tag. Because the result
        // starts with '<', the later check that blanks segments starting with '/' leaves it
        // visible.
        textMacros.Add("/EndEvent", "<img : UI/continue_sigil : 1 : 1 : UI/continue_sigil_glow : ffffffff>");
        textMacros.Add("/EndGame", "<img : UI/continue_sigil : 1.2 : 1.2 : UI/continue_sigil_glow : ffffffff>");

        hpDisplayer = GetComponentInChildren<HealthAndEnergy>();

		// The starting event is SceneReloader's loadOnStart name when a reloader exists, otherwise
		// the name of the prefab assigned in the Inspector.
		if (SceneReloader.Instance == null)
		{
			LoadNewEvent (prefab_to_load.name, "fadein");
		}
		else
		{
			LoadNewEvent(SceneReloader.Instance.loadOnStart, "fadein");
		}
	}

	/// <summary>
	/// True until LoadEventIntoUI first lays out an event. While true, the first body message gets
	/// a 0.3 s delay and the option delay gains initial_drawer_delay_time. InstantiateEvent sets it
	/// back to true for each XML-actor event.
	/// </summary>
	private bool first_time = true;

    /// <summary>
    /// Holds the brace-parsed, lowercased name of the current event. InstantiateEvent prefixes
    /// "xml/" for actor events, which is why the save calls strip "xml/" again.
    /// </summary>
    public string event_prefab_name_cache;
    /// <summary>
    /// Prefab names listed here use the "event" transition; other prefabs use "non-event".
    /// </summary>
    public string[] prefab_events;
    /// <summary>
    /// ShouldSave compares these without regard to case and treats spaces as underscores.
    /// </summary>
    public string[] ignored_save_events;

    HealthAndEnergy hpDisplayer;

    /// <summary>
    /// Matching ignores case. Any unlisted string, including the empty string, falls back to Fade;
    /// a null string throws at ToLower.
    /// </summary>
    public TransitionScreen.TransitionType GetTransitionType(string type)
    {
        switch (type.ToLower())
        {
            case "fade": return TransitionScreen.TransitionType.Fade;
            case "fadein": return TransitionScreen.TransitionType.FadeIn;
            case "fadeout": return TransitionScreen.TransitionType.FadeOut;
            case "fadewhite": return TransitionScreen.TransitionType.FadeWhite;
            case "slowfadewhite": return TransitionScreen.TransitionType.SlowFadeWhite;
            case "slowfade": return TransitionScreen.TransitionType.SlowFade;
            case "fadewhitecircle": return TransitionScreen.TransitionType.FadeWhiteCircle;
            case "fadeblur": return TransitionScreen.TransitionType.RadialBlur;
            case "whiteout": return TransitionScreen.TransitionType.WhiteOut;
            case "blackout": return TransitionScreen.TransitionType.BlackOut;
            case "blurredfade": return TransitionScreen.TransitionType.BlurredCrossFade;
            case "crossfade": return TransitionScreen.TransitionType.CrossFade;
            default: return TransitionScreen.TransitionType.Fade;
        }
    }

    /// <summary>
    /// Both are added as messages coloured with alpha 0, framing the list of options.
    /// </summary>
    public string top_line;
    public string bottom_line;

    public void LoadNewEvent(string event_prefab_name, string transition_type, int start_from_text_break = 0,
        List<MessageManager.MessageState> mm_state = null, List<FXEffect> fx_state = null, string background_override = null)
    {
        // Fires the outgoing event's option tagged [EventUnload], ignoring pending continues. It
        // must run before the dictionaries are replaced below, or the old event's options would
        // already be gone.
        ActivateOption("EventUnload", true);
        // These are null for a normal load. ReadyBaseEvent and InstantiateEvent import them only
        // when non-null, so each call clears any state left by a previous save load.
        message_manager_state = mm_state;
        effect_state = fx_state;
        override_background = background_override;

        // Curly braces are resolved before lowercasing. The lowercased result doubles as the
        // Resources path and the XML lookup name.
        TextParser.ParseCurlyBraces(ref event_prefab_name);
        event_prefab_name = event_prefab_name.ToLower();
        event_prefab_name_cache = event_prefab_name;
        start_at_break_number = start_from_text_break;

        // Special case; should only run from within an event!
        if (event_prefab_name == "loadfromsave")
        {
            // Returns before the options are reset and before any transition is started.
            SaveAndLoad.LoadGameState("CURRENT_STATE");
            return;
        }
        
        activatedOptions = new Dictionary<string, EventOption>();
        hiddenActivatedOptions = new Dictionary<string, EventOption>();

        TransitionScreen.TransitionType type = GetTransitionType(transition_type);

        // A Resources prefab with this name takes precedence over an XML event of the same name.
        GameObject prefab_test = (GameObject)Resources.Load(event_prefab_name_cache);

        // A non-empty transition type defers display to a transition. An empty one loads the event
        // straight into the existing UI.
        if (transition_type != string.Empty)
        {
            // Prevent overlap
            HiddenObjectRegistry.Instance.SettingsMenu.AnimateClose();

            // Clearing the drawer's queued animations stops the old event's drawer moves from
            // playing during the transition.
            GameObject drawer = GameObject.FindGameObjectWithTag("DrawerBase");
            if (drawer != null)
            {
                AnimationQueue anim = drawer.GetComponent<AnimationQueue>();
                if (anim != null)
                {
                    anim.ClearQueue();
                }
            }

            if (prefab_test != null)
            {
                // Tells InstantiateEvent to instantiate the prefab rather than lay out an
                // EventActor.
                load_event_actor = false;

                // So that the save file can be loaded we need to be sure to load this event from a prefab.
                if (prefab_events.Contains(prefab_test.name))
                {
                    // Clearing current_background makes GetCurrentBackground return null until a
                    // new background loads, unless an override is set.
                    GetComponent<TransitionManager>().Transition("event", true, type);
                    current_background = string.Empty;
                }
                else
                {
                    GetComponent<TransitionManager>().Transition("non-event", true, type);
                    current_background = string.Empty;
                }
            }
            else
            {
                load_event_actor = true;
                // Not a prefab, so the name is looked up as an XML event.
                event_actor_to_load = EventXMLParser.ParseFromFile(event_prefab_name);

                if (event_actor_to_load == null)
                {
                    Debug.LogWarning("Null event returned, check to make sure that the XML parser found the event properly.");
					// Setting IN_GAME to 0 makes ShouldSave return false. The event then falls
					// back to "nullroom" with a fade, and this call stops.
					PlayerAttributes.Instance.SetAttribute("IN_GAME", 0f);
                    LoadNewEvent("nullroom", "fade", 0);
                    return;
                }

                GetComponent<TransitionManager>().Transition("event", true, type);
                current_background = string.Empty;
            }
        }
        else
        {
            // The no-transition path always lays out an EventActor, never a prefab.
            load_event_actor = true;

            // We don't want to get the combat event when we're hunting/stalking.
            var combatUI = GameObject.FindGameObjectWithTag("HuntingUI");
            if (combatUI != null)
            {
                // While a HuntingUI object exists, the event name is ignored and the actor comes
                // from StalkingPhaseEventGenerator.
                event_actor_to_load = combatUI.GetComponent<StalkingPhaseEventGenerator>().GenerateEventActor();
            }
            else
            {
                combatUI = GameObject.FindGameObjectWithTag("CombatUI");
                if (combatUI != null)
                {
                    // In combat the name is handed to ActionManager and this method returns,
                    // leaving event_actor_to_load unchanged.
                    combatUI.GetComponentInChildren<ActionManager>().LoadEventIntoCombat(event_prefab_name);
                    return;
                }

                event_actor_to_load = EventXMLParser.ParseFromFile(event_prefab_name);
            }

            if (event_actor_to_load == null)
            {
                Debug.LogWarning("Null event returned, check to make sure that the XML parser found the event properly.");
				PlayerAttributes.Instance.SetAttribute("IN_GAME", 0f);
                LoadNewEvent("nullroom", "fade", 0);
                return;
            }

            // load_image is false, so the current background stays in place.
            LoadEventIntoUI(event_actor_to_load, false);
        }
    }

    /// <summary>
    /// Chooses InstantiateEvent's branch: true lays out event_actor_to_load, false instantiates a
    /// prefab.
    /// </summary>
    public bool load_event_actor = false;
    /// <summary>
    /// The instantiated background object. It is destroyed when replaced with destroyOld true.
    /// </summary>
    public GameObject image_to_load;
    public bool load_from_xml = false;

    // Delay after the background image appears to show UI.
    public float initial_drawer_delay_time = 0f;

    /// <summary>
    /// Index of the first body segment to display. A value above 0 resumes an event partway through
    /// and skips the break-0 effects and influences.
    /// </summary>
    private int start_at_break_number = 0;

    /// <summary>
    /// When destroyOld is false, the old background and prefab instance are kept, but
    /// prefab_instance_exists is still cleared.
    /// </summary>
    public void InstantiateEvent(bool destroyOld = true)
    {
        // Hides menus and clears HIDE_ALL_EVENT_UI before the new event appears.
        FXManager.Instance.StartEffect("HideMenus", string.Empty, string.Empty);
		PlayerAttributes.Instance.SetAttribute("HIDE_ALL_EVENT_UI", 0f);

        if (image_to_load != null && destroyOld)
        {
            Destroy(image_to_load);
            image_to_load = null;
            current_background = string.Empty;
        }
       
        if (prefab_instance_exists)
        {
            if (destroyOld)
            {
                DestroyImmediate(prefab_to_load);
            }
            prefab_instance_exists = false;
        }

        // Every active effect is removed first, so an imported saved effect state replaces the
        // running effects rather than adding to them.
        FXManager.Instance.RemoveAllActiveEffects();
        if (effect_state != null)
        {
            FXManager.Instance.ImportState(effect_state);
        }

        if (load_event_actor)
        {
            first_time = true;

            // Marks the cached name as an XML event. Each save call below strips "xml/" with
            // Replace to get the bare name back.
            event_prefab_name_cache = "xml/" + event_prefab_name_cache;
            if (event_actor_to_load == null)
            {
                Debug.LogWarning("Null event returned, check to make sure that the XML parser found the event properly.");
				PlayerAttributes.Instance.SetAttribute("IN_GAME", 0f);
                LoadNewEvent("nullroom", "fade", 0);
                return;
            }

            // Must come before LoadEventIntoUI, because it clears all messages and continues; run
            // afterwards, it would wipe the new event's text.
            ReadyBaseEvent();
            LoadEventIntoUI(event_actor_to_load, true, destroyOld);
        }
        else
        {
            // Loads by the cached name again and parents the copy to this object, which serves as
            // its transform reference.
            prefab_to_load = Instantiate((GameObject)Resources.Load(event_prefab_name_cache), Vector3.zero, Quaternion.identity) as GameObject;
            prefab_to_load.transform.parent = gameObject.transform;
            prefab_instance_exists = true;

            // Guarded because ReadyBaseEvent calls MessageManager.Instance directly.
            if (MessageManager.Instance != null)
            {
                ReadyBaseEvent();
            }

            // Prefab events save here. Actor events save inside LoadEventIntoUI instead.
            if (ShouldSave(event_prefab_name_cache.Replace("xml/", string.Empty)))
            {
                SaveAndLoad.SaveGame(event_prefab_name_cache.Replace("xml/", string.Empty), "CURRENT_STATE", true, true);
            }
        }
    }

    /// <summary>
    /// Caches every attribute before the event's influences change them, then clears and optionally
    /// restores the messages. It then resets the drawer animation so the drawer waits until the
    /// fade swaps the UI.
    /// </summary>
    public void ReadyBaseEvent()
    {
        HiddenObjectRegistry.Instance.StatGainManager.CacheAllAttributes();
        MessageManager.Instance.RemoveMessages(false);
        MessageManager.Instance.RemoveAllContinues();

        if (message_manager_state != null)
        {
            MessageManager.Instance.ImportMessageState(message_manager_state);
        }
        
        GameObject drawerBase = GameObject.FindGameObjectWithTag("DrawerBase");
        // Without a drawer or its AnimationQueue the method stops here and leaves FXManager's
        // open_drawer_on_completion unchanged.
        if (drawerBase == null) return;

        AnimationQueue queue = drawerBase.GetComponent<AnimationQueue>();
        if (queue == null) return;

        queue.ClearQueue();
        queue.ForceExit(0f);
        // The delay adds the point where a Fade swaps the UI to initial_drawer_delay_time. For
        // example, if FindWhenToSwitchUI returns 1 and the extra delay is 0.5, the drawer waits
        // 1.5 s.
        queue.Delay(TransitionManager.Instance.FindWhenToSwitchUI(TransitionScreen.TransitionType.Fade) + initial_drawer_delay_time);

        // The drawer opens 0.5 s in only when effects are done and the event has no continue
        // effects. Otherwise FXManager is told to open it once its effects complete.
        if ((FXManager.Instance.effects_completed && event_actor_to_load.effects_on_continue.Length == 0))
        {
            queue.Enter(0.5f);
            FXManager.Instance.open_drawer_on_completion = false;
        }
        else
        {
            FXManager.Instance.open_drawer_on_completion = true;
        }       
    }

	/// <summary>
	/// An empty transition type lays the event out at once with its background and destroyOld set.
	/// Any other type stores the actor and starts an "event" transition, leaving layout to the
	/// transition.
	/// </summary>
	public void LoadEventIntoUI(EventActor the_event, string transition_type)
	{
        if (transition_type == string.Empty)
        {
            LoadEventIntoUI(the_event, true, true);
            return;
        }

        TransitionScreen.TransitionType type = GetTransitionType(transition_type);
        load_event_actor = true;
		event_actor_to_load = the_event;

		GetComponent<TransitionManager> ().Transition ("event", true, type);
	}

    /// <summary>
    /// Builds the whole message list for an event: background, save, break-0 effects, body segments
    /// with continues, visible options, hidden-option summary, and finally the EventLoad
    /// activation.
    /// </summary>
    public void LoadEventIntoUI(EventActor the_event, bool load_image = true, bool destroyOld = true)
	{
        // With no active MessageManager nothing can be shown. The actor is stored and a Fade
        // transition to "event" is started instead.
        if (MessageManager.Instance == null || !MessageManager.Instance.gameObject.activeInHierarchy)
        {
            event_actor_to_load = the_event;
            load_event_actor = true;
            GetComponent<TransitionManager>().Transition("event", true, TransitionScreen.TransitionType.Fade);

            return;
        }

        if (load_image)
        {
            // A background is loaded only when the event names one or an override is set, and only
            // when the current image object's name differs from that name.
            if (the_event.image_prefab_name != string.Empty || override_background != string.Empty)
            {
                if (image_to_load == null || the_event.image_prefab_name != image_to_load.name)
                {
                    LoadBackgroundImage(the_event.image_prefab_name, destroyOld);
                }
            }
        }

        // Saving happens after the background loads and before any text or effect is applied.
        if (ShouldSave(event_prefab_name_cache.Replace("xml/", string.Empty))) {
            SaveAndLoad.SaveGame(event_prefab_name_cache.Replace("xml/", string.Empty), "CURRENT_STATE", true, true);
        }
				
		// Effects and influences tagged with break 0 fire only when starting from the top.
		// Resuming at break N applies neither break 0 nor the breaks before N.
		if(start_at_break_number == 0)
		{
			foreach (FXEffect effect in the_event.effects_on_continue)
			{
				if (effect.start_from_text_break_number == 0)
				{
					effect.ApplyEffect();
				}
			}
		
			foreach (EventOptionStatInfluence effect in the_event.stat_influence_on_continue)
			{
				if (effect.start_from_text_break_number == 0)
				{
					effect.ApplyInfluence();
				}
			}
		}

        // The body is parsed in place through ref, so the actor keeps the parsed text.
        TextParser.ParseCurlyBraces(ref the_event.event_body);

        bool body_text_should_break_drawer = true;

        // The body text is split into parts separated by continues.
        if (the_event.event_body.Contains("/c"))
        {
            // The split happens at "/c" only when not preceded by '<', so a closing tag such as
            // "</color>" is left intact. ExplicitCapture makes the group non-capturing, so the
            // markers are dropped: "Hi/cBye" gives ["Hi", "Bye"].
            string[] body_text_separated = Regex.Split(the_event.event_body, @"(?<!<)(\/c)", RegexOptions.ExplicitCapture);
            // Starting at start_at_break_number skips segments shown before a save.
            for (int i = start_at_break_number; i < body_text_separated.Length; i++)
            {
                string this_text_break = body_text_separated[i];

                // Macros
                if (textMacros.ContainsKey(this_text_break))
                {
                    this_text_break = textMacros[this_text_break];
                }

                // Any other segment starting with '/' is a command marker rather than text. It is
                // blanked here and handled by the previous segment's continue callback.
                if (this_text_break.Trim() != string.Empty && this_text_break.Trim()[0] == '/')
                {
                    this_text_break = string.Empty;
                }

                if (this_text_break.Trim().Length > 0)
                {
                    // Only the first segment of the first event laid out gets the 0.3 s delay.
                    MessageManager.Instance.AddMessage(new MessageManager.MessageType(this_text_break.Trim(), first_time && i == 0 ? 0.3f : 0f, null, false, null, null, null, null, null), false, false, false);
                }

                // Every segment except the last gets a continue. With 3 segments, continues follow
                // segments 0 and 1, and clicking them fires items tagged 1 and 2.
                if (i < body_text_separated.Length - 1)
                {
                    // Copies i so each closure keeps its own break number; a for-loop variable is
                    // shared by every closure made in the loop.
                    int continue_number = i;
                    MessageManager.Instance.AddContinue(() => {
                        // Holds only the first influence per stat, truncated to int, and is passed
                        // to DisplayStatGains even when it stays empty.
                        var statGainDictionary = new Dictionary<string, int>();

                        // Activate all effects with that stop number
                        foreach (FXEffect effect in the_event.effects_on_continue)
                        {
                            if (effect.start_from_text_break_number == continue_number + 1)
                            {
                                effect.ApplyEffect();
                            }
                        }

                        // Activate all influences with that stop number
                        foreach (EventOptionStatInfluence effect in the_event.stat_influence_on_continue)
                        {
                            if (effect.start_from_text_break_number == continue_number + 1)
                            {
                                effect.ApplyInfluence();

                                if (!statGainDictionary.ContainsKey(effect.stat))
                                {
                                    statGainDictionary.Add(effect.stat, (int)effect.stat_influence);
                                }
                            }
                        }

                        // Macro for prey preferences
                        if (body_text_separated[continue_number + 1].Trim() == "/MasteryDisplay")
                        {
                            PreyMasteryManager.Instance.CheckMasteryLevelChanged();
                        }

                        if (body_text_separated[continue_number + 1].Trim() == "/GenerateMath")
                        {
                            MessageManager.Instance.AddMessage(new MessageManager.MessageType(GenerateMath.GenerateMathRiddle("TEMP_MATH_ANSWER"), 0f, null, false, null, null, null, null, null), false, false, true);
                        }

                        HiddenObjectRegistry.Instance.StatGainManager.DisplayStatGains(true, statGainDictionary);
                    });
                }
            }
            // A multi-part body keeps initial_drawer_delay_time out of the option delay.
            body_text_should_break_drawer = false;
        }
        else if (the_event.event_body != string.Empty)
        {
            // A single-part body gets no macro lookup and no '/' blanking. Its two command markers
            // run at once, and any other text becomes one message.
            if (the_event.event_body.Trim() == "/MasteryDisplay")
            {
                PreyMasteryManager.Instance.CheckMasteryLevelChanged();
            }
            else if (the_event.event_body.Trim() == "/GenerateMath")
            {
                MessageManager.Instance.AddMessage(new MessageManager.MessageType(GenerateMath.GenerateMathRiddle("TEMP_MATH_ANSWER"), 0f, null, false, null, null, null, null, null), false, false, true);
            }
            else
            {
                MessageManager.Instance.AddMessage(new MessageManager.MessageType(the_event.event_body, first_time ? 0.3f : 0f, null, false, null, null, null, null, null), false, false, false);
            }            
            body_text_should_break_drawer = true;
        }
        else
        {
            body_text_should_break_drawer = true;
        }
				
		// whether or not we need to add a line under the event name or not.
		bool need_a_top_line = false;
		// Never reassigned in this method, so whether the top line appears depends only on
		// need_a_top_line.
		bool shouldnt_break = true;

		// A lone option whose text is exactly "/EndEvent" gets no divider lines. The check runs
		// before the macro swaps that text.
		if (the_event.options.Length == 1 && the_event.options [0].option_text == "/EndEvent")
		{
			need_a_top_line = false;
		}
		else
		{
			need_a_top_line = true;
		}

		// Counts only normal, visible options. If it stays 0, RemoveMessages(true) runs after the
		// loop.
		int number_of_choices_actually_loaded = 0;

		List<string> special_hidden_options = new List<string>();

		// reset our choices in the appropriate places
		activatedOptions = new Dictionary<string, EventOption>();
		hiddenActivatedOptions = new Dictionary<string, EventOption>();

		// EVENT CHOICES
		float option_delay_amnt = 0.3f;

        if (first_time && body_text_should_break_drawer)
        {
            // For example, with initial_drawer_delay_time 0.5, the first event with a single-part
            // body shows its options at 0.8 s.
            option_delay_amnt += initial_drawer_delay_time;
        }
		// Cleared right after use, so later events start their text and options without the extra
		// delays.
		first_time = false;
		
		for (int i = 0; i < the_event.options.Length; i++)
		{
			bool should_load_choice = false;

            // The option text is parsed in place, so the bracket and macro checks below see the
            // parsed text.
            TextParser.ParseCurlyBraces(ref the_event.options[i].option_text);

			// An option with no appear dependences is shown, and one with dependences is shown if
			// any of them passes. A '[' in the hidden text hides it unless a dependence passes
			// afterwards, so such an option with no dependences stays hidden.
			if (the_event.options [i].option_appear_dependence.Length <= 0)
			{
				should_load_choice = true;
			}

			if (the_event.options[i].hidden_message_text.Contains("["))
			{
				should_load_choice = false;
			}

			for (int j = 0; j < the_event.options [i].option_appear_dependence.Length; j++)
			{
				if (the_event.options[i].option_appear_dependence[j].StatCheck ())
				{
					should_load_choice = true;
					break;
				}
			}
			
			// This happens often enough that making a copy is way easier than referring all the time
			// to a copy of another class.
			EventOption option_event = the_event.options[i];

            // Runs before the bracket test, so a "/EndEvent" option becomes the continue-sigil
            // image.
            if (textMacros.ContainsKey(option_event.option_text))
            {
                option_event.option_text = textMacros[option_event.option_text];
            }

            // Text with both brackets makes the option activatable only and never displayed.
            // "[Door]Open" is stored under "door". Because Add is used, two options with the same
            // key throw ArgumentException.
            if (option_event.option_text.Contains("[") && option_event.option_text.Contains("]"))
            {
                activatedOptions.Add(option_event.option_text.Substring(0, option_event.option_text.IndexOf(']')).Replace("[", string.Empty).Replace("]", string.Empty).ToLower(), option_event);
            }
            else if (should_load_choice)
            {
                // insert text for the top line before the 'normal' choices
                if (need_a_top_line && shouldnt_break)
                {
                    // Added once, just before the first normal choice, with an alpha-0 colour.
                    MessageManager.Instance.AddMessage(new MessageManager.MessageType(top_line, option_delay_amnt, new Color(0f, 0f, 0f, 0f), true, null, null, null, null, null), false, false, false);
                    
                    need_a_top_line = false;
                }

                if (!option_event.LoadEventCheck ()) 
				{
					// the requirements aren't met: the option is shown faded out and can't be clicked.
					MessageManager.Instance.AddMessage(new MessageManager.MessageType(option_event.option_text, option_delay_amnt, new Color(0.6f, 1f, 0.8f), true, null,
                        () => {
                            // These hover callbacks do nothing unless a StatCheckGemDisplay exists
                            // and is active.
                            if (StatCheckGemDisplay.Instance == null || !StatCheckGemDisplay.Instance.gameObject.activeSelf) return;
                            StartCoroutine(StatCheckGemDisplay.Instance.CycleThroughStatDisplay(option_event.option_destinations));
                        },
                        () => {
                            if (StatCheckGemDisplay.Instance == null || !StatCheckGemDisplay.Instance.gameObject.activeSelf) return;
                            StartCoroutine(StatCheckGemDisplay.Instance.CycleThroughStatDisplay(null));
                        }, new Color(0.7f, 0.7f, 0.7f), null), false, false, false);
                }
				else 
				{	
					string message_text = option_event.option_text;

					// The first influence on the first destination whose stat is
					// TEMP_FORESHADOW_ENERGY, in any case, becomes the energy preview shown on
					// hover.
					if (option_event.option_destinations.Length > 0)
						foreach (EventOptionStatInfluence foreshadow in option_event.option_destinations[0].influences) {
							if (foreshadow.stat.ToUpper() == "TEMP_FORESHADOW_ENERGY") {
								option_event.hasEnergyChange = true;
								option_event.energyChangeAmount = foreshadow.stat_influence;
								break;
							}
						}

					if (option_event.hidden_message_text != string.Empty)
					{
						// An option that has hidden text but is visible anyway is drawn with a
						// shimmer.
						message_text = "<shimmer .8 .7 1>" + message_text + "</shimmer>";
					}
                                        
                    MessageManager.Instance.AddMessage(new MessageManager.MessageType(message_text, option_delay_amnt, new Color(0.6f, 1f, 0.8f), true,
						() => {
							// Options whose text begins with "<input" do nothing when clicked
							// here.
							if (option_event.option_text.ToLower().StartsWith("<input"))
                            {
								return;
							}
							
							// Clears the options, then echoes the choice in italics unless it is
							// "Continue" or an image. It closes the menu and zeroes the energy
							// preview before loading the destination.
							MessageManager.Instance.RemoveMessages(true);
							if (option_event.option_text != "Continue" && !option_event.option_text.ToLower().StartsWith("<img"))
							{     
                                option_event.hasEnergyChange = false;
                                MessageManager.Instance.AddMessage(new MessageManager.MessageType("<italic>" + option_event.option_text + "</italic>", 0f, new Color(0.4f, 0.6f, 0.6f), false, null, null, null, null, null), false, true, false);
							}
							
							GameObject menu = GameObject.FindGameObjectWithTag("MenuUI");
							if (menu != null) 
							{
								menu.GetComponent<UI_Manager>().Animate(UI_Manager.MenuTab.Off, false);
							}
							
							if (hpDisplayer != null)
							{
								hpDisplayer.ShowChangeInEnergy(0f);
							}
							
							option_event.LoadEvent(false); 
						},

						() => {
                            if (StatCheckGemDisplay.Instance == null || !StatCheckGemDisplay.Instance.gameObject.activeSelf) return;
                            StartCoroutine(StatCheckGemDisplay.Instance.CycleThroughStatDisplay(option_event.option_destinations));

                            // On hover, the energy preview shows the foreshadowed change or 0.
                            if (option_event.hasEnergyChange && hpDisplayer != null) {
								hpDisplayer.ShowChangeInEnergy(option_event.energyChangeAmount);
							}
							else if (hpDisplayer != null) {
								hpDisplayer.ShowChangeInEnergy(0f);
							}
						},

						() => {
							if (StatCheckGemDisplay.Instance == null || !StatCheckGemDisplay.Instance.gameObject.activeSelf) return;
							StartCoroutine(StatCheckGemDisplay.Instance.CycleThroughStatDisplay(null));

							if (option_event.hasEnergyChange && hpDisplayer != null) {
								hpDisplayer.ShowChangeInEnergy(0f);
							}
						}, null, option_event), false, false, false);
				}
				
				number_of_choices_actually_loaded++;
			}
			else
			{
				// there's undoubtedly a hidden requirement!
				string message_text = option_event.hidden_message_text;

				// "[key]text" registers key and lists only the part after ']'. Hidden text without
				// brackets is listed whole, and empty hidden text is not listed at all.
				if (option_event.hidden_message_text.Contains("[") && option_event.hidden_message_text.Contains("]"))
				{
					hiddenActivatedOptions.Add(option_event.hidden_message_text.Substring(0, option_event.hidden_message_text.IndexOf(']')).Replace("[", string.Empty).Replace("]", string.Empty).ToLower(), option_event);
					message_text = option_event.hidden_message_text.Substring(option_event.hidden_message_text.IndexOf(']') + 1);
				}

				if (message_text != string.Empty)
				{
					special_hidden_options.Add(message_text);
				}
			}
		}

		// Reset for each event so ActivateHiddenOption starts from the collapsed summary.
		hiddenOptionsShown = false;
		
		// we show how many special hidden options there are; clicking reveals them.
		if (special_hidden_options.Count() > 0)
		{
			// The summary is worded for one or for several options. Clicking it removes the last
			// two messages, lists each hidden text in italics and then adds bottom_line.
			if (special_hidden_options.Count() == 1)
				MessageManager.Instance.AddMessage(new MessageManager.MessageType("<italic>There is a hidden option.</italic>", 0f, new Color(0.5f, 0.6f, 0.8f), true, 
														 () => 
			                                             {
				MessageManager.Instance.RemoveLastMessage();
				MessageManager.Instance.RemoveLastMessage();
				for (int j = 0; j < special_hidden_options.Count(); j++)
				{ 
					MessageManager.Instance.AddMessage(new MessageManager.MessageType("<italic>" + special_hidden_options[j] + "</italic>", 0f, new Color(0.5f, 0.6f, 0.8f), true, null, null, null, null, null), false, false, false);
				}

                MessageManager.Instance.AddMessage(new MessageManager.MessageType(bottom_line, option_delay_amnt, new Color(0f, 0f, 0f, 0f), true, null, null, null, null, null), false, false, false);
           
				hiddenOptionsShown = true;
			}, null, null, null, null), false, false, false);
			else
				MessageManager.Instance.AddMessage(new MessageManager.MessageType("<italic>There are <bold>" + special_hidden_options.Count() + "</bold> hidden options.</italic>", 0f, new Color(0.5f, 0.6f, 0.8f), true, 
				                                         () => 
				                                         {
				MessageManager.Instance.RemoveLastMessage();
				MessageManager.Instance.RemoveLastMessage();
				for (int j = 0; j < special_hidden_options.Count(); j++)
				{ 
					MessageManager.Instance.AddMessage(new MessageManager.MessageType("<italic>" + special_hidden_options[j] + "</italic>", 0f, new Color(0.5f, 0.6f, 0.8f), true, null, null, null, null, null), false, false, false);
				}

                MessageManager.Instance.AddMessage(new MessageManager.MessageType(bottom_line, option_delay_amnt, new Color(0f, 0f, 0f, 0f), true, null, null, null, null, null), false, false, false);
				hiddenOptionsShown = true;
			}, null, null, null, null), false, false, false);
		}
		
		// check and see if we might need the bottom line
		if (number_of_choices_actually_loaded <= 0)
		{
			// there are no choices loaded
			MessageManager.Instance.RemoveMessages(true);
		}
		else
		{
			// True here only if no visible choice added the top line.
			if (need_a_top_line)
			{
                MessageManager.Instance.AddMessage(new MessageManager.MessageType(bottom_line, option_delay_amnt, new Color(0f, 0f, 0f, 0f), true, null, null, null, null, null), false, false, false);
            }
		}

        // Runs after the dictionaries are filled, so the new event's own [EventLoad] option can
        // fire.
        this.ActivateOption("EventLoad", true);
    }
	
	/// <summary>
	/// Records whether prefab_to_load currently holds an instantiated copy that InstantiateEvent
	/// may destroy.
	/// </summary>
	private bool prefab_instance_exists = false;
    /// <summary>
    /// Name of the last background requested. It is empty when there is none and is cleared when a
    /// transition starts.
    /// </summary>
    private string current_background = string.Empty;

    /// <summary>
    /// Any non-null override replaces the requested name. An override of "" removes the background
    /// and loads nothing.
    /// </summary>
    public void LoadBackgroundImage(string image_prefab_name, bool destroyOld = true)
    {
        if (override_background != null) { image_prefab_name = override_background; }

        if (image_to_load != null && destroyOld)
        {
            Destroy(image_to_load);
        }

        if (image_prefab_name == string.Empty)
        {
            return;
        }

        // Loads from "Backgrounds/<name>". The name is recorded even if the load then fails.
        var image = Resources.Load("Backgrounds/" + image_prefab_name);
        current_background = image_prefab_name;

        if (image == null)
        {
            Debug.LogWarning("Can't load background 'Backgrounds/" + image_prefab_name + "'");
            return;
        }
        
        image_to_load = Instantiate(image) as GameObject;
        image_to_load.transform.parent = gameObject.transform;
        var attrs = GlobalAttributes.Instance;
        // "forest/night" becomes "BG_FOREST_NIGHT", which is set to 1 if it currently reads 0.
        var attrName = "BG_" + image_prefab_name.ToUpper().Replace("/", "_");
        if (attrs.GetAttribute(attrName) == 0f)
        {
            attrs.SetAttribute(attrName, 1f);
        }
    }

    /// <summary>
    /// Saving needs a PlayerAttributes instance, IN_GAME equal to 1 and TEMP_SAVE_LOCK equal to 0.
    /// The event must also not be in ignored_save_events, where "Camp Fire" matches "CAMP_FIRE". An
    /// empty name skips the list check.
    /// </summary>
    public bool ShouldSave(string prefab = "")
    {
        if (PlayerAttributes.Instance && PlayerAttributes.Instance.GetAttribute("IN_GAME") == 1 &&
            PlayerAttributes.Instance.GetAttribute("TEMP_SAVE_LOCK") == 0)
        {
            if (prefab != string.Empty)
            {
                foreach (string s in ignored_save_events)
                {
                    if (s.ToUpper().Replace(" ", "_") == prefab.ToUpper().Replace(" ", "_"))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Replaces both dictionaries, so any reference to the old ones is left unchanged.
    /// </summary>
    public void ClearActivatableOptions()
    {
        activatedOptions = new Dictionary<string, EventOption>();
        hiddenActivatedOptions = new Dictionary<string, EventOption>();
    }

    /// <summary>
    /// Keys are stored lowercased, so lookups ignore case. A null ID throws at ToLower.
    /// </summary>
    public bool HasActivatableOption(string activatorID)
    {
        return activatedOptions.ContainsKey(activatorID.ToLower());
    }

    public EventOption GetActivatableOption(string activatorID)
    {
        if (HasActivatableOption(activatorID))
        {
            return activatedOptions[activatorID.ToLower()];
        }
        else
        {
            return null;
        }
    }

    public bool HasHiddenActivatableOption(string activatorID)
    {
        return hiddenActivatedOptions.ContainsKey(activatorID.ToLower());
    }

    public EventOption GetHiddenActivatableOption(string activatorID)
    {
        if (HasHiddenActivatableOption(activatorID.ToLower()))
        {
            return hiddenActivatedOptions[activatorID.ToLower()];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Passes ignoreContinues as false, so nothing happens while a continue is pending.
    /// </summary>
    public void ActivateOptionCaller(string activatorID)
    {
        ActivateOption(activatorID.ToLower(), false);
    }

    // override_background and effect_state are optional inputs used exclusively by load_from_save
    private List<MessageManager.MessageState> message_manager_state;
    /// <summary>
    /// Null means no saved effect state to import.
    /// </summary>
    private List<FXEffect> effect_state;
    /// <summary>
    /// Null means no override. Each LoadNewEvent call sets it, so a normal load clears an override
    /// from a save.
    /// </summary>
    private string override_background = null;

    /// <summary>
    /// Returns false while a continue is pending, unless ignoreContinues is set. A hidden option
    /// with the same ID wins over a normal one, but only when no continue is pending. A normal
    /// option that passes its check clears messages, drops continues when ignoring them, closes the
    /// menu, loads its destination and returns true.
    /// </summary>
    public bool ActivateOption(string activatorID, bool ignoreContinues = false)
    {
        if (!ignoreContinues && MessageManager.Instance.HasContinue()) return false;

        activatorID = activatorID.ToLower();

        if (HasHiddenActivatableOption(activatorID) && !MessageManager.Instance.HasContinue())
        {
            return ActivateHiddenOption(activatorID);
        }

        if (HasActivatableOption(activatorID))
        {
            if (activatedOptions[activatorID].LoadEventCheck())
            {
                MessageManager.Instance.RemoveMessages(true);
                if (ignoreContinues && MessageManager.Instance.HasContinue()) MessageManager.Instance.RemoveAllContinues();

                GameObject menu = GameObject.FindGameObjectWithTag("MenuUI");
                if (menu != null)
                {
                    menu.GetComponent<UI_Manager>().Animate(UI_Manager.MenuTab.Off, false);
                }

                activatedOptions[activatorID].LoadEvent(false);
                return true;
            }
            else
            {
                // An option that fails its check goes to no event: LoadEvent only applies the
                // influences of a passing destination that stays on the current event.
                activatedOptions[activatorID].LoadEvent(false);
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Turns one hidden option into a clickable choice. It pops the earlier hidden-option messages,
    /// adds the option, shows a fresh summary for the rest and removes the key so the option can't
    /// be revealed twice.
    /// </summary>
    public bool ActivateHiddenOption(string activatorID)
    {
        activatorID = activatorID.ToLower();

        if (HasHiddenActivatableOption(activatorID))
        {
            EventOption option_event = hiddenActivatedOptions[activatorID];

            bool messsage_text_after_is_nonempty = false;

            // True when text follows the first ']' (or there is no ']').
            if (option_event.hidden_message_text.Count() > option_event.hidden_message_text.IndexOf(']') + 1)
            {
                messsage_text_after_is_nonempty = true;
            }

            List<string> hiddenOptionText = new List<string>();
            // Here visibility comes only from appear dependences. Options with the same hidden
            // text as the one being revealed, itself included, are skipped.
            for (int i = 0; i < event_actor_to_load.options.Length; i++)
            {
                if (option_event.hidden_message_text == event_actor_to_load.options[i].hidden_message_text)
                {
                    continue;
                }

                bool should_load_choice = false;

                if (event_actor_to_load.options[i].option_appear_dependence.Length <= 0)
                {
                    should_load_choice = true;
                }

                for (int j = 0; j < event_actor_to_load.options[i].option_appear_dependence.Length; j++)
                {
                    if (event_actor_to_load.options[i].option_appear_dependence[j].StatCheck())
                    {
                        should_load_choice = true;
                        break;
                    }
                }

                if (!should_load_choice && event_actor_to_load.options[i].hidden_message_text != string.Empty)
                {
                    hiddenOptionText.Add(event_actor_to_load.options[i].hidden_message_text);
                }
            } 

			// For example, if three hidden texts were listed and the revealed "[key]Secret" leaves
			// two others, the code pops 2 messages and then 1 more, 3 in all.
			if (!hiddenOptionsShown) 
			{
                // removes the special option listed. 
                MessageManager.Instance.RemoveLastMessage();
			}
			// the player already knew about the special options
			else {
                // removes all the special options 
                for (int i = 0; i < hiddenOptionText.Count; i++)
				{
                    MessageManager.Instance.RemoveLastMessage();
				}
				
				// see also: whether or not both [activatorID] and the option text are in the hidden_message
				if (messsage_text_after_is_nonempty)
				{
                    // removes the message that describes the special option
                    MessageManager.Instance.RemoveLastMessage();
				}
			}
			
			// show the special option
			MessageManager.Instance.AddMessage(new MessageManager.MessageType(option_event.option_text, 0.2f, new Color(0.6f, 1f, 0.8f), true, 
				() =>
				{
					MessageManager.Instance.RemoveMessages(true);
					if (option_event.option_text != "Continue")
					{
                        MessageManager.Instance.AddMessage(new MessageManager.MessageType("<italic>" + option_event.option_text + "</italic>", 0f, new Color(0.4f, 0.6f, 0.6f), false, null, null, null, null, null), false, false, false);
					}

					GameObject menu = GameObject.FindGameObjectWithTag("MenuUI");
					if (menu != null) 
					{
						menu.GetComponent<UI_Manager>().Animate(UI_Manager.MenuTab.Off, false);
					}
					option_event.LoadEvent(false); 
				},
				() =>
				{
                    if (StatCheckGemDisplay.Instance == null || !StatCheckGemDisplay.Instance.gameObject.activeSelf) return;
                    StartCoroutine(StatCheckGemDisplay.Instance.CycleThroughStatDisplay(option_event.option_destinations));
				},
				() =>
				{
                    if (StatCheckGemDisplay.Instance == null || !StatCheckGemDisplay.Instance.gameObject.activeSelf) return;
                    StartCoroutine(StatCheckGemDisplay.Instance.CycleThroughStatDisplay(null));
				}, null, null), false, false, false);
    
            // Clicking this new summary removes only the summary itself and adds no bottom_line.
            if (hiddenOptionText.Count() > 0)
			{
				if (hiddenOptionText.Count() == 1)
					MessageManager.Instance.AddMessage(new MessageManager.MessageType("<italic>There is a hidden option.</italic>", 0f, new Color(0.5f, 0.6f, 0.8f), true,
                                                     () =>
                                                     {
                                                         MessageManager.Instance.RemoveLastMessage();
                                                         for (int i = 0; i < hiddenOptionText.Count(); i++)
                                                         {
                                                             MessageManager.Instance.AddMessage(new MessageManager.MessageType("<italic>" + hiddenOptionText[i] + "</italic>", 0f, new Color(0.5f, 0.6f, 0.8f), true, null, null, null, null, null), false, false, false);
                                                         }
                                                         hiddenOptionsShown = true;
			}, null, null, null, null), false, false, false);
				else
					MessageManager.Instance.AddMessage(new MessageManager.MessageType("<italic>There are <bold>" + hiddenOptionText.Count() + "</bold> hidden options.</italic>", 0f, new Color(0.5f, 0.6f, 0.8f), true,
                                                        () =>
                                                        {
                                                            MessageManager.Instance.RemoveLastMessage();
                                                            for (int i = 0; i < hiddenOptionText.Count(); i++)
                                                            {
                                                                MessageManager.Instance.AddMessage(new MessageManager.MessageType("<italic>" + hiddenOptionText[i] + "</italic>", 0f, new Color(0.5f, 0.6f, 0.8f), true, null, null, null, null, null), false, false, false);
                                                            }
                                                            hiddenOptionsShown = true;
			}, null, null, null, null), false, false, false);
			}
			
			// Removing the key means HasHiddenActivatableOption now fails for it, so
			// ActivateOption falls through to the normal options.
			hiddenActivatedOptions.Remove(activatorID);
            return true;
        }
        else
        {
            return false;
        }

    }

    /// <summary>
    /// A non-empty override wins. Otherwise the last background name is returned, or null when none
    /// is set.
    /// </summary>
    public string GetCurrentBackground()
    {
        if (override_background != null && override_background != string.Empty) { return override_background; }
        return current_background == string.Empty ? null : current_background;
    }

    /// <summary>
    /// Exposes the break index this event started from, 0 for a normal load.
    /// </summary>
    public int GetTextBreakStartNum()
    {
        return start_at_break_number;
    }
}
