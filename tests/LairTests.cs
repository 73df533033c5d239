using UnityEngine;
using Xunit;

/// <summary>The lair: entered from the story, its greeting and messages, its buttons and menus.</summary>
public class LairTests : HostTest
{
    internal static GameHost EnterLair()
    {
        GameHost host = InTheValley();
        Click(host, "Make the dry den your lair.");
        return host;
    }

    [Fact]
    public void TheStoryLeadsToTheLairWhichSavesAndGreets()
    {
        GameHost host = EnterLair();
        string screen = host.Screen();
        Assert.Contains("Morning light reaches into the den.", screen);
        Assert.Contains("Exit: EXIT", screen);
        Assert.True(SaveAndLoad.HasSaveState("CURRENT_STATE"));
        Assert.True(SaveAndLoad.HasSaveState("RESTORE_POINT"));
        Assert.Equal("LairUI", SaveAndLoad.currentSave.gameStates["CURRENT_STATE"].lastLocation);
    }

    [Fact]
    public void RestLeadsToSleep()
    {
        GameHost host = EnterLair();
        Click(host, "REST");
        Assert.Contains("You curl up in the dry hollow", host.Screen());
        Assert.Contains("Sleep until the next sun.", host.Screen());
    }

    [Fact]
    public void TheExitsTimedEventWinsOverThePlainExit()
    {
        GameHost host = EnterLair();
        PlayerAttributes.Instance.SetAttribute("TIME", 1f);
        Click(host, "EXIT");
        Assert.Contains("a long shadow falls across the entrance", host.Screen());
        Click(host, "Back away into the den.");
        Assert.Contains("Morning light reaches into the den.", host.Screen());

        Click(host, "EXIT");
        Assert.DoesNotContain("a long shadow", host.Screen());
        Assert.DoesNotContain("Morning light reaches into the den.", host.Screen());
    }
}
