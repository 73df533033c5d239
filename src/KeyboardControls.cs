/*
 * Escape toggles the settings menu between its BG tab and closed, unless the priority barrier is
 * active, a transition is running or the current event prefab name is listed in
 * settingsMenuInaccessible.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class KeyboardControls : MonoBehaviour
{
    public List<string> settingsMenuInaccessible;

	void Update()
	{
        if (Input.GetKeyDown(KeyCode.Escape) && !HiddenObjectRegistry.Instance.PriorityBarrier.gameObject.activeSelf)
        {
            OpenSettings();
        }
	}

    void OpenSettings()
    {
        if (TransitionManager.Instance.transitioning) return;

        if (settingsMenuInaccessible.Contains(EventChanger.Instance.event_prefab_name_cache)) return;

        // A pursuit UI, if one exists, gets ChangeMouse(true) when the menu closes and
        // ChangeMouse(false) when it opens.
        if (HiddenObjectRegistry.Instance.SettingsMenu.currentTab == UI_Manager.MenuTab.BG)
        {
            HiddenObjectRegistry.Instance.SettingsMenu.Animate(UI_Manager.MenuTab.Null, true);
            var chase_ui = GameObject.FindGameObjectWithTag("PursuitUI");
            if (chase_ui != null)
                chase_ui.GetComponent<ChaseManager>().ChangeMouse(true);
        }
        else
        {
            HiddenObjectRegistry.Instance.SettingsMenu.Animate(UI_Manager.MenuTab.BG, true);
            var chase_ui = GameObject.FindGameObjectWithTag("PursuitUI");
            if (chase_ui != null)
                chase_ui.GetComponent<ChaseManager>().ChangeMouse(false);
        }
       
    }
}
