using UnityEngine;
using Xunit;

/// <summary>The map, its zones and hunting grounds, and the day's end, reached from the lair's exit.</summary>
public class MapTests : HostTest
{
    static GameHost ToTheMap()
    {
        GameHost host = LairTests.EnterLair();
        Click(host, "EXIT");
        return host;
    }

    static void Sleep(GameHost host)
    {
        Click(host, "REST");
        Click(host, "Sleep until the next sun.");
    }

    static float Attribute(string name) { return PlayerAttributes.Instance.GetAttribute(name); }

    [Fact]
    public void TheLairsExitShowsTheMapAndAZoneClickShowsItsLocations()
    {
        GameHost host = ToTheMap();
        string screen = host.Screen();
        Assert.Contains("The Cedar Vale lies below the ridge", screen);
        Assert.Contains("Zone1: The Valley Floor", screen);
        Assert.Contains("Zone2: The Mist Marsh", screen);
        Assert.DoesNotContain("Zone3", screen);
        Assert.DoesNotContain("Shrine: The Old Shrine", screen);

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
        Click(host, "The Mist Marsh");
        Assert.Contains("Would you like to explore this area?", host.Screen());
        Click(host, "Yes.");
        Assert.Contains("The mist parts over the marsh.", host.Screen());
        Assert.Contains("The Reed Beds", host.Screen());
        Click(host, "UI_Message(Clone)");
        Assert.Contains("Morning light reaches into the den.", host.Screen());
        Assert.Equal(1f, Attribute("TIME"));
        Assert.Equal("1;2;", PlayerAttributes.Instance.GetAttributeString("CEDAR_VALE_EXPLORED"));

        Click(host, "EXIT");
        Click(host, "Back away into the den.");
        Click(host, "EXIT");
        Assert.Contains("Zone2: The Mist Marsh", host.Screen());
        Assert.DoesNotContain("Zone3", host.Screen());
        Assert.NotNull(GameObject.Find("RidgeDarkness"));
    }

    [Fact]
    public void TheDayEndTicksStatusEffectsOnTime()
    {
        GameHost host = ToTheMap();
        Click(host, "The Valley Floor");
        Click(host, "The Old Shrine");
        Click(host, "Taste the red berries.");
        Click(host, "The Valley Floor");
        Click(host, "Your Den");
        Assert.True(PlayerAttributes.Instance.statusEffects.HasEffect("POISONED"));

        PlayerAttributes.Instance.SetAttribute("EARTH", 10f);
        float health = Attribute("HEALTH");
        Sleep(host);
        Assert.Contains("Morning light reaches into the den.", host.Screen());
        // The poison's 2 a day, less the hide's 1, as HealthManager takes it.
        Assert.Equal(health - 1f, Attribute("HEALTH"));
        Assert.True(PlayerAttributes.Instance.statusEffects.HasEffect("POISONED"));
        Sleep(host);
        Assert.Equal(health - 2f, Attribute("HEALTH"));
        Assert.False(PlayerAttributes.Instance.statusEffects.HasEffect("POISONED"));
        Assert.Equal(2f, Attribute("TIME"));
    }

    [Fact]
    public void ATimedDayEventWinsOverTheWayBack()
    {
        GameHost host = LairTests.EnterLair();
        PlayerAttributes.Instance.SetAttribute("TIME", 2f);
        Sleep(host);
        Assert.Contains("Frost rimes the grass this morning.", host.Screen());
        Assert.Equal(3f, Attribute("TIME"));
        Click(host, "Wake when the Sun returns.");
        Assert.Contains("Morning light reaches into the den.", host.Screen());
        Assert.Equal(4f, Attribute("TIME"));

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
        Assert.Equal(3f, Attribute("ENV_HGPERMANENTDEPLETION_2reedhopper"));
        Assert.Equal(3, PreyEnvironmentManager.Instance.GetDepletionLevel("2_Reedhopper"));

        Click(host, "The Mist Marsh");
        Click(host, "Yes.");
        Click(host, "UI_Message(Clone)");
        Click(host, "EXIT");
        Click(host, "Back away into the den.");
        Click(host, "EXIT");
        Click(host, "The Mist Marsh");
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
        PreyEnvironmentManager.Instance.AddPreyKills(1, "Treetail");
        Assert.Equal(1, PreyEnvironmentManager.Instance.GetPreyKills("Treetail"));
    }
}
