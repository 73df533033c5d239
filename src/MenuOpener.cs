/*
 * Opens a named tab on a menu's UI_Manager, either in Start or when this object is clicked, and
 * can then destroy this object. Both paths look up the menu by name, warn if the menu or its
 * UI_Manager is missing, and skip Animate when that tab is already current.
 */
using UnityEngine;

public class MenuOpener : MonoBehaviour {
	public string menuName;
	public UI_Manager.MenuTab openMenu;
	//if this is open on click or start
	public bool openOnClick = false;
	public bool removeOnActivate = true;
	
	// Start is called before the first frame update
	void Start() {
		if (!openOnClick) {
			GameObject menu = GameObject.Find(menuName);
			if (menu == null) {
				Debug.LogWarning("Menu " + menuName + " not found.");
			} else {
				UI_Manager manager = menu.GetComponent<UI_Manager>();
				if (manager == null) {
					Debug.LogWarning("Object " + menu + " has no element UI_Manager.");
				} else if (manager.currentTab != openMenu) manager.Animate(openMenu, true);
			}

			// Destroy runs even when the menu or manager wasn't found, so a failed lookup still
			// removes this opener.
			if (removeOnActivate) Destroy(gameObject);
		}
	}

	void OnMouseDown() {
		GameObject menu = GameObject.Find(menuName);
		if (menu == null) {
			Debug.LogWarning("Menu " + menuName + " not found.");
		} else {
			UI_Manager manager = menu.GetComponent<UI_Manager>();
			if (manager == null) {
				Debug.LogWarning("Object " + menu + " has no element UI_Manager.");
			} else if (manager.currentTab != openMenu) manager.Animate(openMenu, true);
		}

		if (removeOnActivate) Destroy(gameObject);
	}
}
