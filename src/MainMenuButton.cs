/*
 * Each frame rewrites the quit confirmation with the time since the last save. Whenever
 * TEMP_MAIN_MENU changes, it swaps the UI_Button's click handler and fires the matching
 * UnityEvent.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;

public class MainMenuButton : MonoBehaviour {

	public ClickEvent OnClickMainMenu;

	public ClickEvent OnClickInGame;
	
	public UnityEvent OnUpdateMainMenu;

	public UnityEvent OnUpdateInGame;

	/// <summary>
	/// Starts at 0.5, unlike 0 or 1, so the first Update applies a mode unless the attribute itself
	/// is 0.5.
	/// </summary>
	private float isMainMenu = 0.5f;

	// Update is called once per frame
	void Update () {

		float time = SaveAndLoad.TimeSinceLastSave();

		string timeDescriptor = string.Empty;

		if(time<60) {
			timeDescriptor = "less than a minute ago";
		} 
		else if (time>=60 && time < 60*60) {
			// Floored whole minutes: 90 seconds gives "1 minute ago", 150 gives "2 minutes ago".
			timeDescriptor = Mathf.FloorToInt(time/60) +" minute"+(time >= 120 ? "s" : string.Empty)+" ago";
		}
		else {
			timeDescriptor = "more than an hour ago";
		}

		GetComponent<RequiresConfirmation>().SetConfirmationText("The game was last saved "+timeDescriptor+".\nAre you sure you want to quit the game?");

		if(isMainMenu!=PlayerAttributes.Instance.GetAttribute("TEMP_MAIN_MENU")) {
			isMainMenu = PlayerAttributes.Instance.GetAttribute("TEMP_MAIN_MENU");
			// Any value other than 1 counts as in-game.
			if(isMainMenu==1) {
				OnUpdateMainMenu.Invoke();
				GetComponent<UI_Button>().OnClick = OnClickMainMenu;
			} else {
				OnUpdateInGame.Invoke();
				GetComponent<UI_Button>().OnClick = OnClickInGame;
			}
		}


	}
}
