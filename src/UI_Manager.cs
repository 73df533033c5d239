/*
 * Switches a menu between tabs by toggling UI_Element components. Animate checks disable flags in
 * PlayerAttributes, waits out any running background animation, sends close and open event names
 * through EventChanger, then activates the chosen tab's elements and deactivates the rest.
 * currentTab records the tab being shown, and Null means the menu and its background are hidden.
 */
using UnityEngine;

public class UI_Manager : MonoBehaviour {
	public enum MenuTab {Status, Treasure, Green, Settings, BG, Null, Off, Tarot, Unavailable, Sub1, Sub2, Sub3, Sub4};

	/// <summary>
	/// When true, Animate ignores the DISABLE_MENU_ attributes, as if every call passed
	/// ignoreDisabledMenu.
	/// </summary>
	public bool ignore_disabled = false;

	public MenuTab baseTab = MenuTab.Null;
	public MenuTab currentTab = MenuTab.Null;
	public bool ui_enabled = true;

	public GameObject[] ui_elements = new GameObject[]{};
	public GameObject[] bg_elements = new GameObject[]{};

	public string id = string.Empty;

	public void setUse(bool setting){
		foreach(GameObject ele in ui_elements){
			ele.GetComponent<UI_Element> ().canUse = setting;
		}
	}

	public void AnimateOpen(){
		Animate (MenuTab.BG);
	}

	public void AnimateClose(){
		Animate (MenuTab.Off);
	}

	/// <summary>
	/// Builds the event name from id, the tab name in upper case, and OPENED or CLOSED. Example: id
	/// "shop" with Status opened gives "shop_STATUS_OPENED", and an empty id gives "STATUS_OPENED".
	/// </summary>
	public void CallOpenOrClose(MenuTab tab, bool opened){
		string calling = id;
		switch (tab) {
		case MenuTab.BG:
			calling += calling==string.Empty?"BG_":"_BG_";
			break;
		case MenuTab.Null:
			calling +=  calling==string.Empty?"NULL_":"_NULL_";
			break;
		case MenuTab.Status:
			calling +=  calling==string.Empty?"STATUS_":"_STATUS_";
			break;
		case MenuTab.Treasure:
			calling +=  calling==string.Empty?"TREASURE_":"_TREASURE_";
			break;
		case MenuTab.Green:
			calling +=  calling==string.Empty?"GREEN_":"_GREEN_";
			break;
		case MenuTab.Settings:
			calling +=  calling==string.Empty?"SETTINGS_":"_SETTINGS_";
			break;
		case MenuTab.Off:
			calling +=  calling==string.Empty?"OFF_":"_OFF_";
			break;
		case MenuTab.Tarot:
			calling +=  calling==string.Empty?"TAROT_":"_TAROT_";
			break;
		case MenuTab.Unavailable:
			calling +=  calling==string.Empty?"UNAVAILABLE_":"_UNAVAILABLE_";
			break;
		case MenuTab.Sub1:
			calling +=  calling==string.Empty?"SUB1_":"_SUB1_";
			break;
		case MenuTab.Sub2:
			calling +=  calling==string.Empty?"SUB2_":"_SUB2_";
			break;
		case MenuTab.Sub3:
			calling +=  calling==string.Empty?"SUB3_":"_SUB3_";
			break;
		case MenuTab.Sub4:
			calling +=  calling==string.Empty?"SUB4_":"_SUB4_";
			break;
		default:
			return;
		}
		calling += (opened ? "OPENED" : "CLOSED");
		EventChanger.Instance.ActivateOption (calling,false);
	}

	/// <summary>
	/// Attribute keys are DISABLE_MENU_ plus id, optionally followed by _ and the tab name in upper
	/// case. With id "shop", tab Sub1 is blocked by DISABLE_MENU_shop_SUB1 and the whole menu by
	/// DISABLE_MENU_shop.
	/// </summary>
	public void Animate(MenuTab setTab, bool ignoreDisabledMenu = false){
		bool animating = false;
		string disableTab = "DISABLE_MENU_" + id;
		ignoreDisabledMenu = ignoreDisabledMenu || ignore_disabled;
		if (!ignoreDisabledMenu && PlayerAttributes.Instance.GetAttribute(disableTab+"_"+(setTab.ToString().ToUpper())) != 0) {
			return;
		}
		foreach(GameObject ele in bg_elements){
			// If the whole menu is disabled, the loop stops early and leaves animating false, so
			// the events below are still sent.
			if (!ignoreDisabledMenu && PlayerAttributes.Instance.GetAttribute(disableTab) != 0) {
				break;
			}
			UI_Element uele = ele.GetComponent<UI_Element> ();
			if (uele.animating) {
				animating = true;
			}
		}
		if (!animating) {
			if (setTab == MenuTab.Off) {
				// Events fire before the whole-menu check below, so a disabled menu still reports
				// tab changes but animates nothing and keeps its currentTab.
				CallOpenOrClose (currentTab, false);
				CallOpenOrClose (setTab, true);
				if (!ignoreDisabledMenu && PlayerAttributes.Instance.GetAttribute(disableTab) != 0) {
					return;
				}
				currentTab = MenuTab.Null;
				foreach(GameObject ele in ui_elements){
					UI_Element uele = ele.GetComponent<UI_Element> ();
					if (uele.isActive) {
						uele.isActive = false;
						uele.Animate ();
					}
				}
			} else if (setTab != currentTab) {
				CallOpenOrClose (currentTab, false);
				CallOpenOrClose (setTab, true);
				if (!ignoreDisabledMenu && PlayerAttributes.Instance.GetAttribute(disableTab) != 0) {
					return;
				}
				// Coming from the hidden state, the background is shown before the tab's own
				// elements.
				if (currentTab == MenuTab.Null) {
					foreach (GameObject ele in bg_elements) {
						UI_Element uele = ele.GetComponent<UI_Element> ();
						uele.isActive = true;
						uele.Animate ();
					}
				}
				foreach (GameObject ele in ui_elements) {
					UI_Element uele = ele.GetComponent<UI_Element> ();
					if (uele.thisMenu == setTab) {
						if (!uele.isActive) {
							uele.isActive = true;
							uele.Animate ();
						}
					} else {
						if (uele.isActive) {
							uele.isActive = false;
							uele.Animate ();
						}
					}
				}
				currentTab = setTab;
			}
			// This runs whenever the resulting tab is Null, including repeat calls with Null, so
			// the background is deactivated and animated again each time.
			if (currentTab == MenuTab.Null) {
				foreach (GameObject ele in bg_elements) {
					UI_Element uele = ele.GetComponent<UI_Element> ();
					uele.isActive = false;
					uele.Animate ();
				}
			}
		}
	}
}
