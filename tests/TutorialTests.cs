using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The tutorial, taken from a new game's first event: the reflection panel, the ambush, the fight, the map, the den and the chase.</summary>
public class TutorialTests : HostTest
{
    static float Attribute(string name) { return PlayerAttributes.Instance.GetAttribute(name); }

    /// <summary>A tutorial event of the story, loaded as the story loads it, in a new game's tutorial.</summary>
    static GameHost At(string eventName)
    {
        GameHost host = Run();
        Click(host, "New Game");
        Click(host, "Ask the old dragon to teach you the hunt.");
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

    /// <summary>Runs the loop until the screen shows the text (at most the seconds given).</summary>
    static void WaitFor(GameHost host, string text, float seconds = 6f)
    {
        for (float t = 0f; t < seconds && !host.Screen().Contains(text); t += 0.1f) host.Command("wait 0.1");
        Assert.Contains(text, host.Screen());
    }

    [Fact]
    public void TheTutorialAmbushTakesAnotherRoundAfterAnEarlyStrikeAndTheStrikeInTheWindowLeadsToTheFight()
    {
        GameHost host = At("p8a");
        Click(host, "Continue");
        Material spotlight = GameObject.Find("AmbushCircle(Clone)").GetComponent<SpriteRenderer>().material;
        float built = EngineHost.prefabs["Prey/AmbushCircle"].GetComponent<SpriteRenderer>().material.color.a;
        // A round starts a second and a half after the last one ran out.
        WaitFor(host, "Too late...");
        WaitFor(host, "Click when the circles align.");
        host.Command("wait 1.2");
        Assert.True(host.Command("press"));
        WaitFor(host, "Too soon...");
        host.Command("wait 0.5");
        Assert.True(spotlight.color.a < 0.01f);
        // The next round fades the spotlight in again, to its alpha as built.
        WaitFor(host, "Click when the circles align.");
        host.Command("wait 1");
        Assert.Equal(built, spotlight.color.a, 2);
        WaitFor(host, "Now!");
        Assert.True(host.Command("press"));
        host.Settle();
        Assert.Contains("The treetail turns to fight.", host.Screen());
        Assert.Null(GameObject.Find("TutorialAmbush"));
    }

    [Fact]
    public void TheTutorialClashMirrorsTheGemsWhenTheTreetailWinsAndTheWinningStrikeKillsIt()
    {
        GameHost host = At("tutorial_fight");
        // The clash is looked at while it plays, before the screen settles.
        host.Screen();
        EngineHost.Click(GameObject.Find("Messages").transform.parent.GetComponentsInChildren<Message>().First(m => m.GetComponentInChildren<TMPro.TextMeshPro>().text.Contains("Strike with Water.")).gameObject);
        GameObject clash = null;
        for (int i = 0; i < 100 && clash == null; i++) { host.Command("wait 0.1"); clash = GameObject.Find("CombatGemAnimator(Clone)"); }
        Assert.Equal(-1f, clash.transform.localScale.x);
        Assert.True(clash.transform.Find("PlayerGem/Shaker/Air").gameObject.activeSelf);
        host.Settle();
        Assert.Contains("scatters your water", host.Screen());
        Click(host, "Try again.");
        Click(host, "Strike with Fire.");
        Assert.Contains("The treetail lies still.", host.Screen());
        Assert.Equal(1f, Attribute("TEMP_COMBAT_TUTORIAL_ENEMY_DEAD"));
    }

    [Fact]
    public void TheTutorialChaseMovesOnThroughItsPhasesAsThePreyIsClickedFollowedAndStruck()
    {
        GameHost host = At("tutorial_chase");
        Click(host, "Chase after it!");
        ChaseManager chase = ChaseManager.instance;
        TutorialChaseText text = chase.tutorialHolder.GetComponent<TutorialChaseText>();
        Assert.Contains("Click the prey to close in!", host.Screen());
        Assert.Equal(0, text.phase);
        // The treetail stands in the middle of the screen.
        Assert.True(host.Command("mouse 960 540"));
        for (int i = 0; i < 3; i++) Assert.True(host.Command("press"));
        Assert.Equal(1, text.phase);
        Assert.Contains("Change lanes to follow it!", host.Screen());
        // The treetail breaks to the right.
        Assert.True(host.Command("hold RightArrow 1"));
        for (int i = 0; i < 60 && !chase.sequenceEnd; i++) host.Command("press");
        Assert.Equal(2, text.phase);
        Assert.Contains("Swipe down to strike!", host.Screen());
        // The hatchling's Fire of the tutorial kills the treetail at the strike; the tutorial ends in the valley.
        Assert.True(host.Command("swipe down"));
        host.Settle();
        Click(host, "Follow the scent into the valley.");
        Assert.Contains("The valley floor is soft with moss.", host.Screen());
        Assert.Equal(0f, Attribute("TUTORIAL"));
    }

    [Fact]
    public void TheTutorialChaseOffersItsSkipAfterHalfAMinuteAndTakingItWinsThePursuit()
    {
        GameHost host = At("tutorial_chase");
        Click(host, "Chase after it!");
        host.Command("wait 30");
        Assert.Contains("Skipping pursuits settles every chase by Air", host.Screen());
        Click(host, "Yes");
        Assert.Contains("Now you know the ways of the hunt", host.Screen());
    }
}
