using System.Collections;
using UnityEngine;

/// <summary>
/// Sits on the main camera and holds the player's preferences by name (SKIP_PURSUIT, WHITE_TEXT,
/// ...). They are loaded from the settings file at start and saved whenever one changes. Each
/// toggle and slider of the settings menu is named after the preference it sets and reports to
/// SetPrefFromToggle or SetPrefFromSlider.
/// </summary>
public class SettingsManager : MonoBehaviour
{
    public static SettingsManager Instance;

    public Hashtable userprefs = new Hashtable();

    public float fontSize;
    public float parallax = 1f;

    // The messages' font size at either end of the FONT_SIZE slider.
    public float smallestFontSize = 4f;
    public float largestFontSize = 8f;

    // Made while the MUTE preference is on: its MuteAudio mutes every sound until it is destroyed.
    public GameObject muteAudio;
    GameObject muting;

    public GameObject skipPursuitCheckbox;

    // The settings menu's toggles and sliders. At start they take the loaded values, so that their
    // own start-up report does not overwrite the saved ones.
    public UI_Toggle[] toggles;
    public UI_Slider[] sliders;

    // Read from the preferences, so it always agrees with GetUserPref("SKIP_PURSUIT").
    public float skipPursuit
    {
        get { return GetUserPref("SKIP_PURSUIT"); }
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        SaveAndLoad.UserSettingsLoad();

        foreach (UI_Toggle toggle in toggles)
        {
            if (userprefs.ContainsKey(toggle.name))
            {
                toggle.isChecked = GetUserPref(toggle.name) == 1f;
            }
        }
        foreach (UI_Slider slider in sliders)
        {
            if (userprefs.ContainsKey(slider.name))
            {
                slider.percent = GetUserPref(slider.name);
            }
        }
        ApplyPrefs();
    }

    /// <summary>
    /// The preferences that act through what other scripts read here: FONT_SIZE sets fontSize,
    /// PARALLAX sets parallax (the background floats only at 1), MUTE keeps a MuteAudio object.
    /// </summary>
    void ApplyPrefs()
    {
        if (userprefs.ContainsKey("FONT_SIZE"))
        {
            fontSize = Mathf.Lerp(smallestFontSize, largestFontSize, GetUserPref("FONT_SIZE"));
        }
        if (userprefs.ContainsKey("PARALLAX"))
        {
            parallax = GetUserPref("PARALLAX");
        }
        bool mute = GetUserPref("MUTE") == 1f;
        if (mute && !muting)
        {
            muting = Instantiate(muteAudio, transform);
        }
        else if (!mute && muting)
        {
            Destroy(muting);
        }
    }

    /// <summary>
    /// A preference that was never set reads as 0.
    /// </summary>
    public float GetUserPref(string pref)
    {
        if (userprefs.ContainsKey(pref))
        {
            return (float)userprefs[pref];
        }
        return 0f;
    }

    public void SetUserPref(string pref, float value)
    {
        if (userprefs.ContainsKey(pref) && (float)userprefs[pref] == value)
        {
            return;
        }
        userprefs[pref] = value;
        SaveAndLoad.UserSettingsSave();
        ApplyPrefs();
    }

    // Wired to a settings toggle's OnSetTrue and OnSetFalse, with the toggle as the argument.
    public void SetPrefFromToggle(UI_Toggle toggle)
    {
        SetUserPref(toggle.name, toggle.isChecked ? 1f : 0f);
    }

    // Wired to a settings slider's OnSlide, with the slider as the argument.
    public void SetPrefFromSlider(UI_Slider slider)
    {
        SetUserPref(slider.name, slider.percent);
    }
}
