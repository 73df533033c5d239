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
}
