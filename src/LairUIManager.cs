/*
 * Drives the lair's message panel. Start runs the entry setup: it saves, caches scene references
 * and sets TEMP_SAVE_LOCK, then builds the lair greeting if showTextOnEnter is set. Load and
 * LoadMessage both clear the MessageManager's messages and continues before pushing new content,
 * and can slide the drawer in first. RestUIMessage, TreasureMenu and ExitLair call Load with fixed
 * event names. BaseLair stores the greeting it composes in TEMP_LAIR_MESSAGE before loading
 * lair_base.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.Events;

public class LairUIManager : MonoBehaviour {

	public string saveLocation="LairUI";

	public MessageManager.MessageType[] startUpMessages;

	public float messageDelay;

	public bool showTextOnEnter=true;

	public EventUIDrawerSeparator treasureButton;

	public AnimationQueue drawerBaseAnimation;

	public TimedEventManager timedEvents;

	public string gradeUp;
	
	[TextArea]
	public string goodMorning;
	
	public void Start () {

		// Runs on every scene start, before any other setup, passing the slot name and two keys to
		// SaveAndLoad.SaveGame.
		SaveAndLoad.SaveGame(saveLocation, new string[]{"CURRENT_STATE", "RESTORE_POINT"});

		if(PreyMasteryManager.Instance!=null) {
			PreyMasteryManager.Instance.CacheInitialValues();
		}
		
		timedEvents = GetComponent<TimedEventManager>();
		
		if(treasureButton!=null) {
			treasureButton.ui_element = GameObject.FindGameObjectWithTag("MenuUI");
		}

		// Needs an object tagged DrawerBase that carries an AnimationQueue; Load and LoadMessage
		// use it whenever showdrawer is true.
		drawerBaseAnimation = GameObject.FindGameObjectWithTag("DrawerBase").GetComponent<AnimationQueue>();

		PlayerAttributes.Instance.SetAttribute("TEMP_SAVE_LOCK", 1);

		if(showTextOnEnter)
			BaseLair();

		// Runs after BaseLair, so the lair event is already loaded when the effect starts; both
		// extra arguments are empty.
		FXManager.Instance.StartEffect(gradeUp,string.Empty,string.Empty);
	}

	/// <summary>
	/// Unlike Load, this also clears activatable options. It then adds the messages in order with a
	/// continue only between neighbours, so three messages give message, continue, message,
	/// continue, message. An empty list just clears the panel.
	/// </summary>
	public void LoadMessage(List<MessageManager.MessageType> messages, bool addContinues=false, bool showdrawer=false) {

		if(showdrawer) {
			drawerBaseAnimation.ClearQueue();
			drawerBaseAnimation.Enter(0.5f);
		}
		
		MessageManager.Instance.RemoveMessages(false);
		
		MessageManager.Instance.RemoveAllContinues();
		
		EventChanger.Instance.ClearActivatableOptions();
		
		for(int i=0; i<messages.Count; i++) {
			MessageManager.Instance.AddMessage(messages[i]);
			if(addContinues && i<messages.Count-1) {
				MessageManager.Instance.AddContinue();
			}
		}
		
	}

	/// <summary>
	/// Behaves as the three-argument overload with both flags true.
	/// </summary>
	public void Load (string toLoad)
	{

		Load (toLoad, true, true);

	}
	
	/// <summary>
	/// True sends toLoad to EventChanger.ActivateOption and false sends it to LoadNewEvent with an
	/// empty second argument. Either way, messages and continues are removed first, but activatable
	/// options are kept.
	/// </summary>
	public void Load(string toLoad, bool showdrawer=true, bool activated=true) {
		
		if(showdrawer) {
			drawerBaseAnimation.ClearQueue();
			drawerBaseAnimation.Enter(0.5f);
		}
		
		MessageManager.Instance.RemoveMessages(false);
		
		MessageManager.Instance.RemoveAllContinues();
		
		if(activated) {
			EventChanger.Instance.ActivateOption(toLoad, false);
		} else {
			EventChanger.Instance.LoadNewEvent(toLoad, string.Empty);
		}
		
	}

	/// <summary>
	/// Joins an energy warning, goodMorning and every ALL lair message with /c. With the warning,
	/// goodMorning "Hi" and lair messages "a" and "b", TEMP_LAIR_MESSAGE holds the warning ending
	/// in /c, then "Hi/ca/cb".
	/// </summary>
	public void BaseLair() {

		string storedMessages = string.Empty;
		
		// Shown only while ENERGY_DEATH_LOCK is 1 and ENERGY is at or below 0. Clearing the lock
		// means it appears once until the lock is set again.
		if(PlayerAttributes.Instance.GetAttribute("ENERGY_DEATH_LOCK")==1f && PlayerAttributes.Instance.GetAttribute("ENERGY")<=0) {
			storedMessages+="<color red>Your Core is empty, and the Void calls. Find food immediately or be Destroyed.</color>/c";
			PlayerAttributes.Instance.SetAttribute("ENERGY_DEATH_LOCK", 0f);
		}

		// When goodMorning is empty the lair messages are skipped too, leaving at most the
		// warning.
		if(goodMorning!=string.Empty) {
			List<MessageManager.MessageType> stored = new List<MessageManager.MessageType>();
			stored.Add(new MessageManager.MessageType(goodMorning, 0));

			storedMessages+=goodMorning;
			
			List<string> messages = HiddenObjectRegistry.Instance.LairMessages.GetAllMessages("ALL");
			
			foreach(string message in messages) {
				storedMessages+="/c"+message;
				stored.Add(new MessageManager.MessageType(message, 0));
			}
			
		}	

		PlayerAttributes.Instance.SetAttribute("TEMP_LAIR_MESSAGE", storedMessages);

		MessageManager.Instance.RemoveMessages(false);
		MessageManager.Instance.RemoveAllContinues();
		// Loaded as a new event with no drawer, only after the greeting attribute is stored.
		Load("lair_base", false, false);

		// One-shot flag: it is reset to 0 and its option activated after lair_base has loaded,
		// with messages removed again first.
		if(PlayerAttributes.Instance.GetAttribute("REAWAKENING")==1f) {
			PlayerAttributes.Instance.SetAttribute("REAWAKENING", 0f);
			MessageManager.Instance.RemoveMessages(false);
			EventChanger.Instance.ActivateOption("REAWAKENING", true);
			return;
		}

	}

	public void RestUIMessage() {
		Load("REST", true, true);
	}
	
	public void LucidDreamUIMessage() {

	}
	
	public void SleepingStoneConfirmation() {

	}
	
	public void NautilusMessage() {

	}
	
	public void TreasureMenu() {

		Load("TREASURE", true, true);
		
	}
	
	public void ShriekersEvictMessage() {

	}
	
	public void ResearchInLair() {

	}

	public void ExitLair() {

		Load("EXIT", true, true);
	}

}
