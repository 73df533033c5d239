/*
 * Runs debug console commands against the game's singleton managers. It can set and read
 * attributes, start effects, load events, set up hunts, fights and chases, and save or load
 * states. CheckDevConsole reads the line from a player attribute, strips a leading password token
 * that turns on cheat mode, and dispatches on the first remaining token. A macro writes each
 * stored entry back into that attribute and calls CheckDevConsole again, so the attribute ends up
 * holding the last entry run. Update only toggles the console object with the backquote key.
 */
using UnityEngine;

public class CheatManager : MonoBehaviour {
	/// <summary>
	/// Start reads the first element, so this array needs at least one entry or Start throws.
	/// </summary>
	public KeyCode[] Inputs;
	//The bool to enable the cheats

	public bool cheatMode = false;
	//The time in seconds it takes to clear the key sequence. 0 for never clearing
	public float resetTime = 0f;
	//Float for counting the time between inputs
	float elapsedTime = 0f;
	//Bool for clearing the key when it's pressed
	public bool resetOnPress;
	private KeyCode startKey;
	/// <summary>
	/// Compared exactly and case-sensitively with the first token, whereas command words are
	/// lowercased before matching.
	/// </summary>
	public string DevPassword;
	public Macro[] macroCommands;

	[System.Serializable]
	public struct Macro
	{
		/// <summary>
		/// Matched case-insensitively, either after the word macro or as the first token itself.
		/// </summary>
		public string shortcut;
		/// <summary>
		/// Each entry is a full console line, run in order with cheat mode already on.
		/// </summary>
		public string[] entries;
	}

	// Use this for initialization
	void Start () {
		// Caches the first key of the sequence and restarts the input timer.
		startKey = Inputs [0];
		elapsedTime = 0;		
	}

	/// <summary>
	/// The line must already be stored under TEMP_DEV_COMMAND_ATTRIBUTE before this is called.
	/// Tokens come from splitting on single spaces, so a doubled space makes an empty token that
	/// counts toward the length checks below. Several commands treat an empty or literal null token
	/// as a request for the default.
	/// </summary>
	public void CheckDevConsole()
	{
		float number;
		string command = PlayerAttributes.Instance.GetAttributeString ("TEMP_DEV_COMMAND_ATTRIBUTE");
		string[] parseString = command.Split (' ');

		// Example: with password pw, the line pw set HP 5 turns cheat mode on and shifts the
		// tokens to set, HP, 5. A bare pw keeps the single token pw, which falls to the default
		// case and is tried as a macro shortcut.
		if (parseString [0] == DevPassword) {
			cheatMode = true;
			if (parseString.Length > 1) {
				string[] temp = new string[parseString.Length - 1];
				for (int i = 0; i < temp.Length; i++) {
					temp [i] = parseString [i + 1];
				}
				parseString = temp;
			}
		}
		
		// If the password did not match and cheat mode is still off, the line is ignored.
		if (cheatMode == true) {
			switch (parseString [0].ToLower ()) {
				case "macro":
				// Every macro whose shortcut matches is run, not just the first; each entry
				// overwrites the command attribute before the recursive call reads it.
				if (parseString.Length > 1) {
					for (int i = 0; i < macroCommands.Length; i++) {
						if (macroCommands [i].shortcut.ToLower () == parseString [1].ToLower ()) {
							for (int j = 0; j < macroCommands [i].entries.Length; j++) {
								PlayerAttributes.Instance.SetAttribute ("TEMP_DEV_COMMAND_ATTRIBUTE",macroCommands [i].entries [j]);
								CheckDevConsole ();
							}
						}
					}
				}
					break;

				case "set":
					// With three tokens, a numeric value is stored as a float and anything else as
					// a string. So set HP 5 stores 5f and set Name Bob stores Bob.
					if (parseString.Length == 3) {
						if (float.TryParse (parseString [2], out number) == true) {
							PlayerAttributes.Instance.SetAttribute (parseString [1], number);
						} else {
							PlayerAttributes.Instance.SetAttribute (parseString [1], parseString [2]);
						}
					}
					// With four tokens, a trailing s or string forces string storage, so set Code
					// 5 s stores the text 5. Any other fourth token sends the value through
					// float.Parse, which throws on non-numeric text.
					if(parseString.Length == 4)
					{
						if (parseString [3] == "s" || parseString [3] == "string") {
							PlayerAttributes.Instance.SetAttribute (parseString [1], parseString [2]);
						}else{
							PlayerAttributes.Instance.SetAttribute (parseString [1], float.Parse (parseString [2]));
						}
					}
					break;

			case "global":
				// Global values are floats only. A three-token line with a non-numeric value is
				// skipped, while a four-token line always uses float.Parse, whatever the fourth
				// token says.
				if (parseString.Length == 3 && float.TryParse (parseString [2], out number) == true) {
					GlobalAttributes.Instance.SetAttribute (parseString [1], number);
				}
				if(parseString.Length == 4)
				{
					GlobalAttributes.Instance.SetAttribute (parseString [1], float.Parse (parseString [2]));
				}
				break;

				case "get":
					// get logs the float form by default; a third token of s or string logs the
					// string form instead.
					if (parseString.Length == 2) {
						Debug.Log (PlayerAttributes.Instance.GetAttribute (parseString [1]));
					}
					if(parseString.Length == 3)
					{
						if (parseString [2] == "s" || parseString [2] == "string") {
							Debug.Log (PlayerAttributes.Instance.GetAttributeString (parseString [1]));
						} else {
							Debug.Log (PlayerAttributes.Instance.GetAttribute (parseString [1]));
						}
					}
					break;
			case "effect":
				// Missing effect arguments are passed as empty strings.
				if(parseString.Length == 2)
				{
					FXManager.Instance.StartEffect(parseString[1],"","");
				}
				if(parseString.Length == 3)
				{
					FXManager.Instance.StartEffect(parseString[1],parseString[2],"");
				}
				break;
			case "load":
				// The transition defaults to fade when no second argument is given.
				if(parseString.Length == 2)
				{
					EventChanger.Instance.LoadNewEvent(parseString[1],"fade",0);
				}
				if(parseString.Length == 3)
				{
					EventChanger.Instance.LoadNewEvent(parseString[1],parseString[2],0);
				}
				break;
			case "resource":
				if(parseString.Length == 2)
				{
					// Loads a prefab by its Resources path and spawns it at the world origin with
					// no rotation.
					GameObject prefab = (GameObject)Resources.Load(parseString[1]);
					Instantiate(prefab, Vector3.zero,Quaternion.identity);
				}
				break;
			case "hunt":
				// The tokens are prey, ground, retreat flag, fail location and success location.
				// After the prey, an empty or literal null token in any slot takes the default.
				// Example: hunt Wolf null true stores ground HeartboneValleyBkg, RETREAT_BLOCKED
				// 1, and the current event name for both locations.
				if(parseString.Length >= 2 && parseString[1] != "null")
				{
					PlayerAttributes.Instance.SetAttribute("CURRENT_PREY",parseString[1]);
					if(parseString.Length >= 3 && parseString[2] != string.Empty && parseString[2] != "null")
					{
						PlayerAttributes.Instance.SetAttribute("HUNTING_GROUND",parseString[2]);	
					}else{

						PlayerAttributes.Instance.SetAttribute("HUNTING_GROUND","HeartboneValleyBkg");
					}

					if(parseString.Length >= 4 && parseString[3] != string.Empty && parseString[3] != "null")
					{
						int intParse;
						// An integer is stored as is; true or false, in any case as bool.TryParse
						// accepts, become 1 or 0; any other text stores 0.
						if(int.TryParse(parseString[3], out intParse) == true)
						{
							PlayerAttributes.Instance.SetAttribute("RETREAT_BLOCKED",intParse);	
						}else{
							bool boolParse;
							if(bool.TryParse(parseString[3], out boolParse) == true)
							{
								PlayerAttributes.Instance.SetAttribute("RETREAT_BLOCKED",boolParse == true ? 1 : 0);	
							}else{
								PlayerAttributes.Instance.SetAttribute("RETREAT_BLOCKED",0f);	
							}
						}
					}else{
					
						PlayerAttributes.Instance.SetAttribute("RETREAT_BLOCKED",0f);	
					}

					if(parseString.Length >= 5 && parseString[4] != string.Empty && parseString[4] != "null")
					{
						PlayerAttributes.Instance.SetAttribute("HUNT_FAIL_LOCATION",parseString[4]);	
					}else{
					
						// Replace removes every xml/ occurrence from the cached event name, so a
						// value like xml/Town is stored as Town.
						PlayerAttributes.Instance.SetAttribute("HUNT_FAIL_LOCATION", EventChanger.Instance.event_prefab_name_cache.Replace("xml/", string.Empty));
					}

					if(parseString.Length >= 6 && parseString[5] != string.Empty && parseString[5] != "null")
					{
						PlayerAttributes.Instance.SetAttribute("HUNT_SUCCESS_LOCATION",parseString[5]);	
					}else{
					
						PlayerAttributes.Instance.SetAttribute("HUNT_SUCCESS_LOCATION", EventChanger.Instance.event_prefab_name_cache.Replace("xml/", string.Empty));
					}

					// Records where the command was issued before the hunting scene is loaded.
					PlayerAttributes.Instance.SetAttribute("LAST_LOCATION", EventChanger.Instance.event_prefab_name_cache.Replace("xml/", string.Empty));

					string test = parseString [0].ToLower ();

					if(test == "hunt")
						EventChanger.Instance.LoadNewEvent("HuntingBase","fade",0);
				}
				break;
			case "savestate":
				// Saves under the current event name. The slot name defaults to debug_state, and
				// any tokens after it are ignored.
				if(parseString.Length >= 2)
					SaveAndLoad.SaveGame(EventChanger.Instance.event_prefab_name_cache.Replace("xml/",string.Empty),parseString[1],true,true);
				else
					SaveAndLoad.SaveGame(EventChanger.Instance.event_prefab_name_cache.Replace("xml/",string.Empty),"debug_state",true,true);
				break;
			case "loadstate":
				// Only an exact two-token line names the slot; any other length loads debug_state.
				if(parseString.Length == 2)
					SaveAndLoad.LoadGameState(parseString[1]);
				else
					SaveAndLoad.LoadGameState("debug_state");
				break;
			case "fight":
				// Same token layout and defaults as hunt; only the loaded event differs,
				// HuntingBaseCombat.
				if(parseString.Length >= 2 && parseString[1] != "null")
				{
					PlayerAttributes.Instance.SetAttribute("CURRENT_PREY",parseString[1]);
					if(parseString.Length >= 3 && parseString[2] != string.Empty && parseString[2] != "null")
					{
						PlayerAttributes.Instance.SetAttribute("HUNTING_GROUND",parseString[2]);	
					}else{

						PlayerAttributes.Instance.SetAttribute("HUNTING_GROUND","HeartboneValleyBkg");
					}
						
					if(parseString.Length >= 4 && parseString[3] != string.Empty && parseString[3] != "null")
					{
						int intParse;
						if(int.TryParse(parseString[3], out intParse) == true)
						{
							PlayerAttributes.Instance.SetAttribute("RETREAT_BLOCKED",intParse);	
						}else{
							bool boolParse;
							if(bool.TryParse(parseString[3], out boolParse) == true)
							{
								PlayerAttributes.Instance.SetAttribute("RETREAT_BLOCKED",boolParse == true ? 1 : 0);	
							}else{
								PlayerAttributes.Instance.SetAttribute("RETREAT_BLOCKED",0f);	
							}
						}
					}else{

						PlayerAttributes.Instance.SetAttribute("RETREAT_BLOCKED",0f);	
					}

					if(parseString.Length >= 5 && parseString[4] != string.Empty && parseString[4] != "null")
					{
						PlayerAttributes.Instance.SetAttribute("HUNT_FAIL_LOCATION",parseString[4]);	
					}else{
						
						PlayerAttributes.Instance.SetAttribute("HUNT_FAIL_LOCATION", EventChanger.Instance.event_prefab_name_cache.Replace("xml/", string.Empty));
					}

					if(parseString.Length >= 6 && parseString[5] != string.Empty && parseString[5] != "null")
					{
						PlayerAttributes.Instance.SetAttribute("HUNT_SUCCESS_LOCATION",parseString[5]);	
					}else{
						
						PlayerAttributes.Instance.SetAttribute("HUNT_SUCCESS_LOCATION", EventChanger.Instance.event_prefab_name_cache.Replace("xml/", string.Empty));
					}

					PlayerAttributes.Instance.SetAttribute("LAST_LOCATION", EventChanger.Instance.event_prefab_name_cache.Replace("xml/", string.Empty));

					string test = parseString [0].ToLower ();

					if(test == "fight")
						EventChanger.Instance.LoadNewEvent("HuntingBaseCombat","fade",0);
				}
				break;
			case "chase":
				if(parseString.Length >= 2 && parseString[1] != "null")
				{
					PlayerAttributes.Instance.SetAttribute("CURRENT_PREY",parseString[1]);
					if(parseString.Length >= 3 && parseString[2] != string.Empty && parseString[2] != "null")
					{
						PlayerAttributes.Instance.SetAttribute("HUNTING_GROUND",parseString[2]);	
					}else{

						PlayerAttributes.Instance.SetAttribute("HUNTING_GROUND","HeartboneValleyBkg");
					}

					int val;
					// The distance must parse as an integer; otherwise 2 is stored.
					if(parseString.Length >= 4 && parseString[3] != string.Empty && int.TryParse(parseString[3],out val) == true)
					{
						PlayerAttributes.Instance.SetAttribute("HUNTING_DISTANCE",val);	
					}else{

						PlayerAttributes.Instance.SetAttribute("HUNTING_DISTANCE",2);	
					}

					if(parseString.Length >= 5 && parseString[4] != string.Empty && parseString[4] != "null")
					{
						int.TryParse(parseString[4], out val);
						if(parseString[4] == "true" || val > 0)
						{
							DebugController.instance.chaseDebugMode = true;
						}

						if(parseString[4] == "false" || val == 0)
						{
							DebugController.instance.chaseDebugMode = false;
						}
					}
						
					// Unlike hunt and fight, chase reads no location tokens, so both outcomes
					// point back to the current event.
					PlayerAttributes.Instance.SetAttribute("HUNT_FAIL_LOCATION", EventChanger.Instance.event_prefab_name_cache.Replace("xml/", string.Empty));
					PlayerAttributes.Instance.SetAttribute("HUNT_SUCCESS_LOCATION", EventChanger.Instance.event_prefab_name_cache.Replace("xml/", string.Empty));

					EventChanger.Instance.LoadNewEvent("ChaseBase","fade",0);
				}
				break;
			case "clearalleffects":
				FXManager.Instance.RemoveAllActiveEffects();
				TransitionScreen.Instance.SetClickBlocker(false);
				break;
			case "addalltreasures":
				TreasureManager.Instance.AddPlayerTreasures(true);
				break;
			case "hideui":
				FXManager.Instance.StartEffect("HideMenus","","");
				break;
			case "forceerror":
				Debug.LogError("//ERROR: Forcing error for development view.");
				// GameObject.Find returns null when no active object has this name, and the
				// chained GetComponent call then throws a NullReferenceException.
				GameObject.Find("This is not a game object").GetComponent<HiddenObjectRegistry>().PriorityBarrier.gameObject.SetActive(false);
				break;
			case "clearalldata":
				// The save and the globals are cleared before SceneLoader is loaded, so the reload
				// does not start from the old data.
				SaveAndLoad.DeleteSave();
				GlobalAttributes.Instance.ClearAllGlobals();
				EventChanger.Instance.LoadNewEvent("SceneLoader","fade",0);
				break;
			default:
				// Split always returns at least one token, so any unknown word is tried as a macro
				// shortcut. This lets a macro run without the macro keyword.
				if(parseString.Length > 0)
				{
					for (int i = 0; i < macroCommands.Length; i++) {
						if (macroCommands [i].shortcut.ToLower () == parseString [0].ToLower ()) {
							for (int j = 0; j < macroCommands [i].entries.Length; j++) {
								PlayerAttributes.Instance.SetAttribute ("TEMP_DEV_COMMAND_ATTRIBUTE",macroCommands [i].entries [j]);
								CheckDevConsole ();
							}
						}
					}
				}
				break;		
			}
		}

		return;
	}

	// Update is called once per frame
	void Update () 
	{
		// Backquote flips the console object on or off, based on its current activeInHierarchy
		// state.
		if(Input.GetKeyDown(KeyCode.BackQuote))
		{
			HiddenObjectRegistry.Instance.DevConsole.SetActive(!HiddenObjectRegistry.Instance.DevConsole.activeInHierarchy);
		}
	}
}
