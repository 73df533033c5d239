/*
 * Toggles the settings menu: from the BG tab it animates to Null, otherwise to BG.
 */
using UnityEngine;

public class OpenSettingsMenu : MonoBehaviour
{
    public void OpenSettings() {
        bool opening = HiddenObjectRegistry.Instance.SettingsMenu.currentTab == UI_Manager.MenuTab.BG;
        if (opening) {
            HiddenObjectRegistry.Instance.SettingsMenu.Animate(UI_Manager.MenuTab.Null, false);

        } else {
            HiddenObjectRegistry.Instance.SettingsMenu.Animate(UI_Manager.MenuTab.BG, false);
        }
    }
}
