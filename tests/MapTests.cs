/*
 * Drives the game through a GameHost from the lair's exit onto the map. Tests click labels on the
 * screen text and check the screen, PlayerAttributes and the managers' singletons. ToTheMap,
 * Sleep, Hunt and Exit chain the clicks the tests repeat, and every test starts a fresh run
 * through LairTests.EnterLair or Run. Each sleep, exploration or retired hunt raises TIME by one.
 * A hunting ground's state is read three ways: PreyEnvironmentManager's depletion level, the
 * colour of the ground's sprite, and whether the map stays the loaded event when the ground is
 * clicked.
 */
using UnityEngine;
using Xunit;

/// <summary>The map, its zones and hunting grounds, and the day's end, reached from the lair's exit.</summary>
public class MapTests : HostTest
{
    /// <summary>
    /// Starts a fresh game already in the lair and clicks EXIT, which lands on the map with no zone
    /// chosen.
    /// </summary>
    static GameHost ToTheMap()
    {
        GameHost host = LairTests.EnterLair();
        Click(host, "EXIT");
        return host;
    }

    /// <summary>
    /// Ends the day from the lair: REST opens the rest choices and the second click picks sleeping,
    /// after which the tests expect TIME one higher.
    /// </summary>
    static void Sleep(GameHost host)
    {
        Click(host, "REST");
        Click(host, "Sleep until the next sun.");
    }

    /// <summary>
    /// Reads the numeric player attribute afresh on each call, so it sees changes made between
    /// clicks.
    /// </summary>
    static float Attribute(string name) { return PlayerAttributes.Instance.GetAttribute(name); }

    [Fact]
    public void TheLairsExitShowsTheMapAndAZoneClickShowsItsLocations()
    {
        GameHost host = ToTheMap();
        string screen = host.Screen();
        // Before any zone is clicked, only the zones show. Locations such as the shrine stay
        // hidden, and Zone3 is not yet listed.
        Assert.Contains("The Cedar Vale lies below the ridge", screen);
        Assert.Contains("Zone1: The Valley Floor", screen);
        Assert.Contains("Zone2: The Mist Marsh", screen);
        Assert.DoesNotContain("Zone3", screen);
        Assert.DoesNotContain("Shrine: The Old Shrine", screen);

        // Clicking a zone swaps the listing for that zone's locations and hides the other zones.
        Click(host, "The Valley Floor");
        screen = host.Screen();
        Assert.Contains("forest: The Cedar Forest", screen);
        Assert.Contains("Shrine: The Old Shrine", screen);
        Assert.DoesNotContain("Zone2", screen);
        Click(host, "The Old Shrine");
        Assert.Contains("Moss covers an old stone shrine", host.Screen());
    }

    [Fact]
    public void ExploringAZoneEndsTheDayInTheLairAndLeavesTheRidgeBehindItDark()
    {
        GameHost host = ToTheMap();
        // On a new game the marsh is unexplored, so clicking it asks to explore instead of listing
        // its locations.
        Click(host, "The Mist Marsh");
        Assert.Contains("Would you like to explore this area?", host.Screen());
        Click(host, "Yes.");
        Assert.Contains("The mist parts over the marsh.", host.Screen());
        Assert.Contains("The Reed Beds", host.Screen());
        // Dismissing the reveal message ends the day. The hunter wakes in the den with TIME at 1,
        // and the marsh's 2 now follows 1 in the semicolon-ended explored list.
        Click(host, "UI_Message(Clone)");
        Assert.Contains("Morning light reaches into the den.", host.Screen());
        Assert.Equal(1f, Attribute("TIME"));
        Assert.Equal("1;2;", PlayerAttributes.Instance.GetAttributeString("CEDAR_VALE_EXPLORED"));

        // Leaving the lair the next day meets its timed event first, hence the back-away click and
        // the second EXIT.
        Click(host, "EXIT");
        Click(host, "Back away into the den.");
        Click(host, "EXIT");
        Assert.Contains("Zone2: The Mist Marsh", host.Screen());
        Assert.DoesNotContain("Zone3", host.Screen());
        // The darkness object over the ridge still exists after the marsh is explored, matching
        // Zone3 staying unlisted.
        Assert.NotNull(GameObject.Find("RidgeDarkness"));
    }

    [Fact]
    public void ExploringAZoneWithRevealTextAppliesItsInfluencesOnce()
    {
        GameHost host = ToTheMap();
        Click(host, "The Mist Marsh");
        // Calls ExploreLocation directly instead of clicking Yes; Settle then lets the fade and
        // the reveal finish before the screen is read.
        MapManager.Instance.ExploreLocation();
        host.Settle();
        Assert.Contains("The mist parts over the marsh.", host.Screen());
        Click(host, "UI_Message(Clone)");
        // The whole string is compared, so it must read exactly 0;3;, with no repeated entry from
        // the influences being applied twice.
        Assert.Equal("0;3;", PlayerAttributes.Instance.GetAttributeString("CEDAR_VALE_BLOCKED"));
    }

    [Fact]
    public void TheDayEndTicksStatusEffectsOnTime()
    {
        GameHost host = ToTheMap();
        Click(host, "The Valley Floor");
        Click(host, "The Old Shrine");
        // Tasting the berries at the shrine adds POISONED, and the way back to the den goes
        // through the zone's listing.
        Click(host, "Taste the red berries.");
        Click(host, "The Valley Floor");
        Click(host, "Your Den");
        Assert.True(PlayerAttributes.Instance.statusEffects.HasEffect("POISONED"));

        PlayerAttributes.Instance.SetAttribute("EARTH", 10f);
        // Health is read after EARTH is fixed, so each night's loss below is measured from this
        // value.
        float health = Attribute("HEALTH");
        Sleep(host);
        Assert.Contains("Morning light reaches into the den.", host.Screen());
        // The poison's 2 a day, less the hide's 1, as HealthManager takes it.
        Assert.Equal(health - 1f, Attribute("HEALTH"));
        Assert.True(PlayerAttributes.Instance.statusEffects.HasEffect("POISONED"));
        Sleep(host);
        Assert.Equal(health - 2f, Attribute("HEALTH"));
        // After the second night the poison is gone, so here it ticked twice, and two sleeps have
        // brought TIME to 2.
        Assert.False(PlayerAttributes.Instance.statusEffects.HasEffect("POISONED"));
        Assert.Equal(2f, Attribute("TIME"));
    }

    [Fact]
    public void ATimedDayEventWinsOverTheWayBack()
    {
        GameHost host = LairTests.EnterLair();
        // With TIME at 2, the next sleep lands on day 3, whose timed event shows in place of the
        // usual morning in the den.
        PlayerAttributes.Instance.SetAttribute("TIME", 2f);
        Sleep(host);
        Assert.Contains("Frost rimes the grass this morning.", host.Screen());
        Assert.Equal(3f, Attribute("TIME"));
        // The timed event's own option raises TIME again, to 4, and then gives the ordinary
        // morning.
        Click(host, "Wake when the Sun returns.");
        Assert.Contains("Morning light reaches into the den.", host.Screen());
        Assert.Equal(4f, Attribute("TIME"));

        // The following day has no timed event, so sleeping shows the ordinary morning.
        Sleep(host);
        Assert.Contains("Morning light reaches into the den.", host.Screen());
    }

    [Fact]
    public void ThePermanentDepletionAttributeClosesTheGround()
    {
        GameHost host = ToTheMap();
        Click(host, "The Valley Floor");
        Click(host, "The Old Shrine");
        Click(host, "Swear to spare the reed beds; hunt there no more.");
        // The oath sets the reed-hopper permanent depletion attribute to 3, and the manager
        // reports level 3 for the 2_Reedhopper ground, the level at which a ground is closed.
        Assert.Equal(3f, Attribute("ENV_HGPERMANENTDEPLETION_2reedhopper"));
        Assert.Equal(3, PreyEnvironmentManager.Instance.GetDepletionLevel("2_Reedhopper"));

        // The marsh must be explored before its grounds are listed, and exploring ends the day, so
        // the lair is left again before the ground is checked.
        Click(host, "The Mist Marsh");
        Click(host, "Yes.");
        Click(host, "UI_Message(Clone)");
        Click(host, "EXIT");
        Click(host, "Back away into the den.");
        Click(host, "EXIT");
        Click(host, "The Mist Marsh");
        // A closed ground is drawn gray. Clicking it keeps the map as the loaded event and sets no
        // current hunting ground.
        Assert.Equal(Color.gray, GameObject.Find("marsh").GetComponent<SpriteRenderer>().color);
        Click(host, "The Reed Beds");
        Assert.Equal("map", EventChanger.Instance.event_prefab_name_cache);
        Assert.Equal("", PlayerAttributes.Instance.GetAttributeString("CURRENT_HUNTING_GROUND"));
    }

    [Fact]
    public void TheOverlookZoomsTheCameraInOnItsViewAndBack()
    {
        GameHost host = ToTheMap();
        Click(host, "The Ridge Overlook");
        Assert.Contains("From the overlook the whole vale lies open", host.Screen());
        // The overlook sets the orthographic camera to size 2. Going back restores the position
        // (0, 0, -10) and size 5.
        Assert.Equal(2f, Camera.main.orthographicSize);
        Click(host, "Back to the map");
        Assert.DoesNotContain("From the overlook", host.Screen());
        Assert.Equal(new Vector3(0f, 0f, -10f), Camera.main.transform.position);
        Assert.Equal(5f, Camera.main.orthographicSize);
    }

    [Fact]
    public void LoadGameResumesOnTheMap()
    {
        GameHost host = ToTheMap();
        // The quit command ends this run, and a new Run then has to resume on the map through Load
        // Game.
        host.Command("quit");
        host = Run();
        Click(host, "Load Game");
        Assert.Contains("Zone1: The Valley Floor", host.Screen());
        Click(host, "The Valley Floor");
        Assert.Contains("forest: The Cedar Forest", host.Screen());
    }

    [Fact]
    public void KillsMadeAfterALoadAreCounted()
    {
        GameHost host = LairTests.EnterLair();
        host.Command("quit");
        host = Run();
        Click(host, "Load Game");
        // Right after a load, adding one Treetail kill by count and name reads back as 1.
        PreyEnvironmentManager.Instance.AddPreyKills(1, "Treetail");
        Assert.Equal(1, PreyEnvironmentManager.Instance.GetPreyKills("Treetail"));
    }

    /// <summary>Into the forest from the map; a scent picked, and back from the hunt to the ground, as the hunt's end leads.</summary>
    static void Hunt(GameHost host)
    {
        Click(host, "The Valley Floor");
        Click(host, "The Cedar Forest");
        Click(host, "The familiar scent of Treetail.");
        // Instead of playing the hunt, loads the event named by HUNT_SUCCESS_LOCATION, as read
        // after the scent is picked; Settle waits for the fade.
        EventChanger.Instance.LoadNewEvent(PlayerAttributes.Instance.GetAttributeString("HUNT_SUCCESS_LOCATION"), "fade");
        host.Settle();
    }

    /// <summary>Out of the lair, past its timed event.</summary>
    static void Exit(GameHost host)
    {
        Click(host, "EXIT");
        // The timed event shows only on some days, so the extra clicks run only when its back-away
        // option is on screen.
        if (host.Screen().Contains("Back away into the den.")) { Click(host, "Back away into the den."); Click(host, "EXIT"); }
    }

    /// <summary>
    /// Maps each prey name a scent slot may roll to the line its scent shows. A rolled name missing
    /// here makes the indexer throw KeyNotFoundException.
    /// </summary>
    static readonly System.Collections.Generic.Dictionary<string, string> scents = new System.Collections.Generic.Dictionary<string, string> {
        { "Treetail", "A sweet, sappy scent drifts down from the branches." }, { "Stonehide", "A heavy, musky scent clings to the rocks." } };

    static Color ForestColor() { return GameObject.Find("forest").GetComponent<SpriteRenderer>().color; }

    [Fact]
    public void AHuntingGroundOffersTheScentsOfItsTableAndRetiringEndsTheDay()
    {
        GameHost host = ToTheMap();
        Click(host, "The Valley Floor");
        Click(host, "The Cedar Forest");
        string screen = host.Screen();
        Assert.Contains("The forest is quiet under the Sun.", screen);
        Assert.Contains("The familiar scent of Treetail.", screen);
        // TEMP_SCENT_1 and TEMP_SCENT_2 hold the prey names rolled for the two random scents, and
        // each must show its matching line.
        foreach (string scent in new[] { "TEMP_SCENT_1", "TEMP_SCENT_2" })
            Assert.Contains(scents[PlayerAttributes.Instance.GetAttributeString(scent)], screen);
        // Retiring without hunting still ends the day, taking TIME from 0 to 1.
        Click(host, "Retire for this Sun.");
        Assert.Contains("Morning light reaches into the den.", host.Screen());
        Assert.Equal(1f, Attribute("TIME"));
    }

    [Fact]
    public void EachHuntDepletesTheGroundUntilItIsClosed()
    {
        GameHost host = ToTheMap();
        Click(host, "The Valley Floor");
        // A fresh ground is green. Each hunt, followed by retiring and leaving the lair, turns it
        // yellow at depletion 1 and then red at 2.
        Assert.Equal(Color.green, ForestColor());
        Click(host, "Interactables");
        foreach (Color color in new[] { Color.yellow, Color.red })
        {
            Hunt(host);
            Click(host, "Retire for this Sun.");
            Exit(host);
            Assert.Equal(color, ForestColor());
        }
        // The last hunt that the ground allows sends the hunter home.
        Hunt(host);
        Assert.Contains("The forest has given all it will give for this Sun.", host.Screen());
        // This third day's end lands on day 3, whose timed event must be woken from before the
        // lair can be left.
        Click(host, "UI_Message(Clone)");
        Click(host, "Wake when the Sun returns.");
        Exit(host);
        // At depletion 3 the ground is gray, and clicking it leaves the map loaded.
        Assert.Equal(Color.gray, ForestColor());
        Click(host, "The Valley Floor");
        Click(host, "The Cedar Forest");
        Assert.Equal("map", EventChanger.Instance.event_prefab_name_cache);
    }

    [Fact]
    public void AGroundWhoseScentRollsFindNoPreyShowsItsStageAgainAfterAHunt()
    {
        GameHost host = ToTheMap();
        // Empties the forest's prey table so no scent roll finds prey. After the hunt, the
        // ground's stage must still offer retiring.
        HuntingGroundDataHolder.Instance.GetData("forest").possiblePreyList = new HuntingGroundEventGenerator.PreyListEntry[0];
        Hunt(host);
        Assert.Contains("Retire for this Sun.", host.Screen());
    }

    [Fact]
    public void TheDaysRecoverAGroundsDepletion()
    {
        GameHost host = ToTheMap();
        Hunt(host);
        // One hunt raises 1_Treetail to level 1, and the day's end from retiring does not recover
        // it.
        Assert.Equal(1, PreyEnvironmentManager.Instance.GetDepletionLevel("1_Treetail"));
        Click(host, "Retire for this Sun.");
        Assert.Equal(1, PreyEnvironmentManager.Instance.GetDepletionLevel("1_Treetail"));
        // Sleeping from TIME 5 brings the level back to 0.
        PlayerAttributes.Instance.SetAttribute("TIME", 5f);
        Sleep(host);
        Assert.Equal(0, PreyEnvironmentManager.Instance.GetDepletionLevel("1_Treetail"));
    }

    [Fact]
    public void LoadingAHuntingGroundDoesNotDepleteItAgain()
    {
        GameHost host = ToTheMap();
        Hunt(host);
        Assert.Equal(1, PreyEnvironmentManager.Instance.GetDepletionLevel("1_Treetail"));
        // Quitting on the ground and loading returns to the ground's stage. The level must stay at
        // 1, since loading does not count as another hunt.
        host.Command("quit");
        host = Run();
        Click(host, "Load Game");
        Assert.Contains("Retire for this Sun.", host.Screen());
        Assert.Equal(1, PreyEnvironmentManager.Instance.GetDepletionLevel("1_Treetail"));
    }

    [Fact]
    public void KillsAreFiledUnderTheirGround()
    {
        GameHost host = ToTheMap();
        Hunt(host);
        // With no arguments, AddPreyKills files the kill under the current hunt's prey, region and
        // ground: Treetail, Cedar Vale and 1_Treetail.
        PreyEnvironmentManager.Instance.AddPreyKills();
        Assert.Equal(1, PreyEnvironmentManager.Instance.GetPreyKills("Treetail", "Cedar Vale", "1_Treetail"));
    }
}
