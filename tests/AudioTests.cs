/*
 * Drives a GameHost started by Run through menu clicks and console-style commands, then checks
 * scene objects and screen text to see which music and effects are live.
 */
using UnityEngine;
using Xunit;

/// <summary>The sound and the small parts of the screens that the player sees.</summary>
public class AudioTests : HostTest
{
    [Fact]
    public void TheTitleMusicPlaysOnTheMainMenuOnlyAndTheVersionShows()
    {
        GameHost host = Run();
        Assert.True(HiddenObjectRegistry.Instance.MenuMusic.activeSelf);
        Assert.Contains("v" + GameVersion.VERSION, host.Screen());
        Click(host, "New Game");
        Assert.False(HiddenObjectRegistry.Instance.MenuMusic.activeSelf);
    }

    [Fact]
    public void ClearingTheSoundEffectsEndsTheStormWhileItsThunderSounds()
    {
        GameHost host = Run();
        host.Command("key BackQuote");
        // The dev password is typed before the first effect command only; the later
        // ClearAllAudioEffects command is typed without it.
        host.Command("type " + DevToolsScreens.DevPassword + " effect SpiritWoodStorm");
        // The thunder object appears some time after the storm starts, so this polls in steps of
        // 0.1 for up to 100 steps before asserting.
        for (int i = 0; i < 100 && GameObject.Find("SpiritWoodThunder(Clone)") == null; i++) host.Command("wait 0.1");
        Assert.NotNull(GameObject.Find("SpiritWoodThunder(Clone)"));
        host.Command("type effect ClearAllAudioEffects");
        Assert.Null(GameObject.Find("SpiritWoodThunder(Clone)"));
        Assert.Null(GameObject.Find("SpiritWoodStorm"));
    }
}
