/*
 * Each test starts the game with Run() and drives it the way a player would: it reads the screen
 * text and clicks the numbered entries through the HostTest helpers. It then checks that text and
 * the state held in PlayerAttributes.Instance or SettingsManager.Instance. Each test has its own
 * save folder, and that folder outlives a single Run() within the test. A test can therefore make
 * progress or change a setting in one run, then call Run() again and check what the next start
 * finds.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The game started as the host starts it, driven with the host's own commands.</summary>
public class GameTests : HostTest
{
    [Fact]
    public void NewGameLeadsFromTheMenuIntoTheStoryAndAnOptionLeadsOn()
    {
        GameHost host = Run();
        // The screen lists each clickable as "[N] Name: label". With an empty save folder, New
        // Game is number 1 and no Load Game button is listed.
        Assert.Contains("[1] NewGame: New Game", host.Screen());
        Assert.DoesNotContain("LoadGame: Load Game", host.Screen());
        // A button that the screen does not list takes no click.
        Assert.False(host.Command("click LoadGame"));

        // Click finds the screen line ending with the given text and sends that line's number as
        // the command.
        Click(host, "New Game");
        string screen = host.Screen();
        Assert.Contains("You wake in the hollow of an old cedar.", screen);
        Assert.Contains("Follow the scent into the valley.", screen);
        Assert.Contains("Climb to the burning ridge.", screen);

        Click(host, "Follow the scent into the valley.");
        Assert.Contains("The valley floor is soft with moss.", host.Screen());
        // The valley text stops at a break, and its next part shows only after Continue.
        Assert.DoesNotContain("You find the deer's trail", host.Screen());
        Assert.Equal(2f, PlayerAttributes.Instance.GetAttribute("EARTH"));
        Click(host, "Continue");
        Assert.Contains("You find the deer's trail", host.Screen());
    }

    [Fact]
    public void AnOptionLeadsOnlyOnceItsStatCheckPasses()
    {
        GameHost host = Run();
        Click(host, "New Game");
        Click(host, "Climb to the burning ridge.");
        // The ridge option fails its stat check at this point, so the screen stays on the same
        // choice.
        Assert.DoesNotContain("Heat rises from the stones", host.Screen());
        Assert.Contains("Follow the scent into the valley.", host.Screen());

        Click(host, "Follow the scent into the valley.");
        Click(host, "Continue");
        // Hovered, the option's energy change shows on the HUD's energy bar before it is taken.
        host.Command("hover " + NumberOf(host, "Rest on the sun-warmed stones, then climb back up."));
        host.Command("wait 1");
        Assert.True(GameObject.Find("EnergyBar").GetComponent<SpriteRenderer>().material.GetFloat("_Edges") > 0.05f);
        Click(host, "Rest on the sun-warmed stones, then climb back up.");
        Assert.Equal(3f, PlayerAttributes.Instance.GetAttribute("FIRE"));
        Assert.Equal(10f, PlayerAttributes.Instance.GetAttribute("ENERGY"));
        // The rest raised FIRE to 3, so the same ridge option now passes its check.
        Click(host, "Climb to the burning ridge.");
        Assert.Contains("Heat rises from the stones", host.Screen());
    }

    [Fact]
    public void LoadGameResumesTheSavedEventInAFreshRun()
    {
        GameHost host = Run();
        Click(host, "New Game");
        Click(host, "Follow the scent into the valley.");
        // The valley choice already wrote the save, so the next Run() reads it from this test's
        // folder.
        host.Command("quit");
        Assert.True(host.Quit);

        host = Run();
        Click(host, "Load Game");
        Assert.Contains("The valley floor is soft with moss.", host.Screen());
        Assert.Equal(1f, PlayerAttributes.Instance.GetAttribute("IN_GAME"));
    }

    [Fact]
    public void WithASaveNewGameAsksFirstAndNoKeepsTheMenu()
    {
        GameHost host = Run();
        Click(host, "New Game");
        Click(host, "Follow the scent into the valley.");

        // The save from the first run makes New Game ask before overwriting it.
        host = Run();
        Click(host, "New Game");
        Assert.Contains("overwrite your saved game", host.Screen());
        Click(host, "No");
        Assert.DoesNotContain("overwrite your saved game", host.Screen());
        Assert.DoesNotContain("You wake in the hollow", host.Screen());
        Click(host, "New Game");
        Click(host, "Yes");
        Assert.Contains("You wake in the hollow of an old cedar.", host.Screen());
    }

    [Fact]
    public void ASettingChangedInTheMenuHoldsInTheNextRun()
    {
        GameHost host = Run();
        Click(host, "Settings");
        Click(host, "White text");
        Assert.Equal(1f, SettingsManager.Instance.GetUserPref("WHITE_TEXT"));

        // A new Run() reads the preferences from the same folder; skipPursuit, left untouched,
        // stays at 0.
        host = Run();
        Assert.Equal(1f, SettingsManager.Instance.GetUserPref("WHITE_TEXT"));
        Assert.Equal(0f, SettingsManager.Instance.skipPursuit);
    }

    [Fact]
    public void ChangedDataFilesStopTheGame()
    {
        // The copy moves Application.dataPath to this test's folder, so the appended line changes
        // only its own files.
        string data = CopyTheData();
        File.AppendAllText(Path.Combine(data, "Resources/Main/Data/treasures.xml"), "<!-- changed -->");

        GameHost host = Run();
        Assert.Contains("The game's data files have been changed", host.Screen());
    }

    [Fact]
    public void QuitEndsTheGame()
    {
        GameHost host = Run();
        // The Quit button alone sets host.Quit, with no quit command sent.
        Click(host, "Quit");
        Assert.True(host.Quit);
    }
}
