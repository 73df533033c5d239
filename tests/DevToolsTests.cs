using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The tools the code offers its developers: the editor's context menu, the dev console, exports, the report.</summary>
public class DevToolsTests : HostTest
{
    [Fact]
    public void MenuRunsTheContextMenuItemOfAComponentOnTheNamedObject()
    {
        GameHost host = Run();
        Assert.True(host.Command("menu Managers Generate checksum"));
        Assert.Equal(Scene.DataChecksum, ChecksumXML.Instance.currentChecksum);
        Assert.False(host.Command("menu Managers No such item"));
    }

    [Fact]
    public void TheDevConsoleRunsCommandsOnlyAfterThePassword()
    {
        GameHost host = Run();
        Assert.True(host.Command("key BackQuote"));
        Assert.True(HiddenObjectRegistry.Instance.DevConsole.activeSelf);
        host.Command("type set FIRE 5");
        Assert.Equal(0f, PlayerAttributes.Instance.GetAttribute("FIRE"));

        host.Command("type " + DevToolsScreens.DevPassword + " set FIRE 5");
        Assert.Equal(5f, PlayerAttributes.Instance.GetAttribute("FIRE"));
        host.Command("type elements");
        Assert.Equal(10f, PlayerAttributes.Instance.GetAttribute("WATER"));
        host.Command("type fly away");
        Assert.Equal(10f, PlayerAttributes.Instance.GetAttribute("FIRE"));

        host.Command("key BackQuote");
        Assert.False(HiddenObjectRegistry.Instance.DevConsole.activeSelf);
    }

    [Fact]
    public void ClearAllDataReloadsTheSceneAtTheMainMenuWithNoSave()
    {
        GameHost host = Run();
        Click(host, "New Game");
        Click(host, "Follow the scent into the valley.");
        host.Command("key BackQuote");
        host.Command("type " + DevToolsScreens.DevPassword + " clearalldata");
        Assert.Contains("[1] NewGame: New Game", host.Screen());
        Assert.DoesNotContain("LoadGame: Load Game", host.Screen());
        Assert.Equal("MainMenu", SceneReloader.Instance.loadOnStart);
    }
}
