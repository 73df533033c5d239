using UnityEngine;
using Xunit;

/// <summary>The tutorial, taken from a new game's first event: the reflection panel, the ambush, the fight, the map, the den and the chase.</summary>
public class TutorialTests : HostTest
{
    static float Attribute(string name) { return PlayerAttributes.Instance.GetAttribute(name); }

    /// <summary>A tutorial event of the story, loaded as the story loads it.</summary>
    static GameHost At(string eventName)
    {
        GameHost host = Run();
        Click(host, "New Game");
        EventChanger.Instance.LoadNewEvent(eventName, "fade");
        host.Settle();
        return host;
    }

    [Fact]
    public void TheReflectionPanelStepsThroughTheElementsAndClosingItLoadsP8a()
    {
        GameHost host = Run();
        Click(host, "New Game");
        Click(host, "Ask the old dragon to teach you the hunt.");
        Assert.Contains("Open your MENU and Reflect", host.Screen());
        Assert.True(host.Command("click Menu"));
        Assert.True(host.Command("click Reflection"));
        Assert.Contains("A moment of reflection will make", host.Screen());
        Assert.Equal(2f, Attribute("TUTORIAL"));
        // Out of turn, an element says nothing and the step stays.
        Assert.True(host.Command("click AIRGem"));
        Assert.Equal(2f, Attribute("TUTORIAL"));
        // Closing before the last element is refused.
        Assert.True(host.Command("click Reflection"));
        Assert.NotNull(GameObject.Find("StatusText"));
        foreach (string gem in new[] { "FIREGem", "WATERGem", "AIRGem", "EARTHGem" }) Assert.True(host.Command("click " + gem));
        Assert.Contains("The Earth element governs patience", host.Screen());
        Assert.Equal(6f, Attribute("TUTORIAL"));
        Assert.True(host.Command("click Reflection"));
        Assert.Equal(7f, Attribute("TUTORIAL"));
        Assert.Contains("hunger takes their place", host.Screen());
        Assert.DoesNotContain("A moment of reflection", host.Screen());
    }

    [Fact]
    public void TheMapTutorialRevealsZoomsStepsBackAndExploresTheMarshOnItsClick()
    {
        GameHost host = At("tutorial_map");
        // The valley is revealed as the map starts, its den popping in once the cover has faded.
        Assert.Contains("Your Den", host.Screen());
        Assert.DoesNotContain("The Reed Beds", host.Screen());
        Transform zones = GameObject.Find("Zones").transform;
        Click(host, "Look closer at your valley.");
        Assert.True(zones.localScale.x > 1.9f);
        Assert.Contains("Your den lies in the valley.", host.Screen());
        Click(host, "Step back and look beyond.");
        Assert.True(zones.localScale.x < 1.1f);
        Assert.Equal(7f, Attribute("TEMP_MAP_TUTORIAL"));
        Assert.Equal(GameObject.Find("5").transform.position.x, GameObject.Find("Indicator").transform.position.x);
        Click(host, "5: The Misty Marsh");
        Assert.Contains("The mist parts over the reed beds.", host.Screen());
        Assert.Contains("The Reed Beds", host.Screen());
        Click(host, "Go home to your den.");
        Assert.Null(GameObject.Find("TutorialMap"));
        Assert.True(host.Command("click Menu"));
        Assert.True(GameObject.Find("TreasurePanel").activeInHierarchy);
    }
}
