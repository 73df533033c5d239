/*
 * Checks the settings menu and the system menu by dragging sliders to screen points, clicking
 * buttons and pressing keys. The results are read back from SettingsManager, AudioManager, FMOD's
 * RuntimeManager and the scene. At and Number turn a slider percent and a listed control into the
 * arguments of a drag command. Some tests start a second Run to confirm that a setting made in the
 * first still holds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The settings menu's controls, the in-game menu, the pause and the keys.</summary>
public class SettingsTests : HostTest
{
    /// <summary>The screen x at which a settings slider (4 wide, its handle 0.4) reads the percent.</summary>
    static string At(float percent) { return (960f + 108f * (3.6f * percent - 1.8f)).ToString(System.Globalization.CultureInfo.InvariantCulture) + " 540"; }

    static string Number(GameHost host, string name)
    {
        // Takes the first screen line that starts with [ and contains "] " plus the name, and
        // returns its number. First throws if no such control is listed.
        return NumberIn(host.Screen().Split('\n').First(l => l.StartsWith("[") && l.Contains("] " + name)));
    }

    static GameHost OpenSettings()
    {
        GameHost host = Run();
        Click(host, "Settings");
        return host;
    }

    [Fact]
    public void TheFontSizeSliderSizesTheStorysMessages()
    {
        GameHost host = OpenSettings();
        // Dragging to the far end shows 1 and sets fontSize to 8, and the next game's first
        // message is built at that size.
        Assert.True(host.Command("drag " + Number(host, "FONT_SIZE") + " " + At(1f)));
        Assert.Contains("Font size 1", host.Screen());
        Assert.Equal(8f, SettingsManager.Instance.fontSize);
        Click(host, "Close");
        Click(host, "New Game");
        Assert.Equal(8f, GameObject.Find("UI_Message(Clone)").GetComponentInChildren<TMPro.TextMeshPro>().fontSize);
    }

    [Fact]
    public void TheParallaxSliderStopsTheFloaterAndSavesTheValueItShows()
    {
        GameHost host = OpenSettings();
        Transform floater = GameObject.FindGameObjectWithTag("ParallaxFloater").transform;
        // Parallax at 0 freezes the floater, so a second's wait leaves its position unchanged.
        host.Command("drag " + Number(host, "PARALLAX") + " " + At(0f));
        Vector3 stopped = floater.position;
        host.Command("wait 1");
        Assert.Equal(stopped, floater.position);

        // Let go at 0.7, the binary slider shows 1: that is what is saved, and the floater floats again.
        host.Command("drag " + Number(host, "PARALLAX") + " " + At(0.7f));
        Assert.Contains("Parallax 1", host.Screen());
        Assert.Equal(1f, SettingsManager.Instance.GetUserPref("PARALLAX"));
        host.Command("wait 1");
        Assert.NotEqual(stopped, floater.position);

        // While StopParallax runs, the floater's Animator is disabled. Removing the effect by its
        // STOP key enables it again.
        GameObject stop = FXManager.Instance.StartEffect("StopParallax", "STOP");
        host.Command("wait 0.1");
        Assert.False(floater.GetComponent<Animator>().enabled);
        FXManager.Instance.RemoveEffect("STOP");
        host.Command("wait 0.1");
        Assert.True(floater.GetComponent<Animator>().enabled);
    }

    [Fact]
    public void TheVolumeSliderAndMuteSetTheSoundAndHoldInTheNextRun()
    {
        GameHost host = OpenSettings();
        // Volume 0 zeroes both music and sfx. That and Mute hold in the next Run, where clicking
        // Mute again unmutes.
        host.Command("drag " + Number(host, "VOLUME") + " " + At(0f));
        Assert.Contains("Volume 0", host.Screen());
        Assert.Equal(0f, AudioManager.Instance.volume_music);
        Assert.Equal(0f, AudioManager.Instance.volume_sfx);
        Click(host, "Mute");
        Assert.True(FMODUnity.RuntimeManager.allMuted);

        host = Run();
        Assert.Equal(0f, AudioManager.Instance.volume_sfx);
        Assert.True(FMODUnity.RuntimeManager.allMuted);
        Click(host, "Settings");
        Click(host, "Mute");
        Assert.False(FMODUnity.RuntimeManager.allMuted);
    }

    [Fact]
    public void SkippingPursuitsAsksFirst()
    {
        GameHost host = OpenSettings();
        // The skip setting asks for confirmation before skipPursuit becomes 1.
        Click(host, "Skip pursuits");
        Assert.Contains("Skipping pursuits settles every chase by Air", host.Screen());
        Click(host, "Yes");
        Assert.Equal(1f, SettingsManager.Instance.skipPursuit);
    }

    [Fact]
    public void EscapeOpensAndClosesTheSettingsWhichPauseTheSystemMenu()
    {
        GameHost host = Run();
        Assert.Contains("SystemMenu: Menu", host.Screen());
        // Escape opens settings, which hides the system menu button and disables its UI_Manager. A
        // second Escape reverses both.
        host.Command("key Escape");
        Assert.Contains("CloseSettings: Close", host.Screen());
        Assert.DoesNotContain("SystemMenu: Menu", host.Screen());
        Assert.False(GameObject.Find("SystemMenu").GetComponent<UI_Manager>().ui_enabled);
        host.Command("key Escape");
        Assert.DoesNotContain("CloseSettings: Close", host.Screen());
        Assert.Contains("SystemMenu: Menu", host.Screen());
    }

    [Fact]
    public void TheMenuButtonQuitsFromTheMainMenuAndLeadsBackToItFromTheGame()
    {
        GameHost host = Run();
        Click(host, "New Game");
        // Inside a game, the system menu offers Main Menu, which reports the last save and returns
        // to the title. On the title, the same button offers Quit, which confirms and then sets
        // host.Quit.
        host.Command("click SystemMenu");
        Click(host, "Main Menu");
        Assert.Contains("The game was last saved less than a minute ago.", host.Screen());
        Click(host, "Yes");
        Assert.Contains("NewGame: New Game", host.Screen());

        host.Command("click SystemMenu");
        Assert.Contains("MainMenuButton: Quit", host.Screen());
        host.Command("click MainMenuButton");
        Assert.Contains("Are you sure you want to quit the game?", host.Screen());
        Click(host, "Yes");
        Assert.True(host.Quit);
    }
}
