using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The hunt as the host runs it: stalking, the ambush and the chase.</summary>
public class HuntTests : HostTest
{
    /// <summary>From the lair out over the map to a hunting ground, and on to the stalking of its first scent.</summary>
    static GameHost Stalk(string zone, string ground, bool startled = false)
    {
        GameHost host = LairTests.EnterLair();
        Click(host, "EXIT");
        Click(host, zone);
        Click(host, ground);
        if (startled) Startled();
        Click(host, "The familiar scent of " + PlayerAttributes.Instance.GetAttributeString("TEMP_BASE_PREY") + ".");
        return host;
    }

    /// <summary>Clicks a stalking option while the prey looks away, and goes on past the text's breaks.</summary>
    static void Choose(GameHost host, string option)
    {
        while (PlayerAttributes.Instance.GetAttribute("TEMP_PREY_ATTENTIVE") == 1) host.Command("wait 0.2");
        // The newest of the lines: the options chosen before stay in the drawer above.
        string line = host.Screen().Split('\n').Last(l => l.StartsWith("[") && l.TrimEnd().EndsWith(option));
        Assert.True(host.Command(NumberIn(line)));
        while (host.Screen().Contains("] Button: Continue")) Click(host, "Continue");
    }

    /// <summary>Stalks to striking distance and strikes: the ambush ring starts.</summary>
    static AmbushQTE Ambush(GameHost host)
    {
        while (host.Screen().Contains("] Button: Continue")) Click(host, "Continue");
        while (PlayerAttributes.Instance.GetAttribute("PREY_DISTANCE") > 1) Choose(host, "Creep closer.");
        Choose(host, "Strike!");
        return Object.FindObjectsOfType(typeof(AmbushQTE)).Cast<AmbushQTE>().Single();
    }

    [Fact]
    public void AScentLeadsIntoStalkingAndCreepingCloserReachesTheAmbush()
    {
        GameHost host = Stalk("The Valley Floor", "The Cedar Forest");
        string screen = host.Screen();
        Assert.Contains("Treetail", screen);
        Assert.Contains("treetail(Clone)", screen);
        while (host.Screen().Contains("] Button: Continue")) Click(host, "Continue");
        Assert.Contains("Creep closer.", host.Screen());
        Assert.Equal(1f, PlayerAttributes.Instance.GetAttribute("PREY_ALERTNESS"));
        Click(host, "treetail(Clone)");
        Assert.Equal(1f, PlayerAttributes.Instance.GetAttribute("TEMP_PREY_GEMS_SHOWN"));
        Assert.True(GameObject.Find("Gems").GetComponent<UI_Element>().isActive);
        Click(host, "treetail(Clone)");
        Assert.Equal(0f, PlayerAttributes.Instance.GetAttribute("TEMP_PREY_GEMS_SHOWN"));

        // From far the sneak's difficulty is below 0: a WATER of 10 passes it as well as none does.
        PlayerAttributes.Instance.SetAttribute("WATER", 10f);
        Choose(host, "Creep closer.");
        Assert.Equal(1f, PlayerAttributes.Instance.GetAttribute("PREY_ALERTNESS"));
        AmbushQTE qte = Ambush(host);
        Assert.False(qte.completed);
        Assert.Equal(1f, PlayerAttributes.Instance.GetAttribute("AMBUSH_ACTIVE"));
        // The heartbeat sounds while the ring waits.
        Assert.True(FXManager.Instance.effect_references.ContainsKey("Heartbeat"));
    }

    [Fact]
    public void APressInTheStrikeWindowWoundsThePrey()
    {
        GameHost host = Stalk("The Valley Floor", "The Cedar Forest");
        AmbushQTE qte = Ambush(host);
        while (!qte.strike) host.Command("wait 0.05");
        Assert.True(host.Command("press"));
        host.Command("wait 2");
        Assert.Contains("Your prey yet lives. Finish it!", host.Screen());
        Assert.Equal(2f, PlayerAttributes.Instance.GetAttribute("STALK_TRANSITION"));
    }

    [Fact]
    public void APressAtOnceMissesAndTheFightStillFollows()
    {
        GameHost host = Stalk("The Valley Floor", "The Cedar Forest");
        Ambush(host);
        Assert.True(host.Command("press"));
        host.Command("wait 2");
        Assert.Contains("You missed your moment", host.Screen());
        Click(host, "Begin the Dance of Destruction.");
        Assert.Contains("The Dance begins", host.Screen());
    }

    /// <summary>The next prey starts at striking distance and alert, as an event forcing them would set it.</summary>
    static void Startled()
    {
        PlayerAttributes.Instance.SetAttribute("TEMP_FORCED_DISTANCE", 1f);
        PlayerAttributes.Instance.SetAttribute("TEMP_FORCED_ALERTNESS", 3f);
    }

    /// <summary>Stalks to striking distance and strikes while the prey looks: it flees.</summary>
    static void Startle(GameHost host)
    {
        while (host.Screen().Contains("] Button: Continue")) Click(host, "Continue");
        while (PlayerAttributes.Instance.GetAttribute("PREY_DISTANCE") > 1) Choose(host, "Creep closer.");
        while (PlayerAttributes.Instance.GetAttribute("TEMP_PREY_ATTENTIVE") == 0) host.Command("wait 0.1");
        Click(host, "Strike!");
        while (host.Screen().Contains("] Button: Continue")) Click(host, "Continue");
    }

    /// <summary>Startles the prey and chases after it.</summary>
    static ChaseManager Chase(GameHost host)
    {
        Startle(host);
        Assert.Contains("It notices you and flees.", host.Screen());
        Click(host, "Chase after it!");
        return ChaseManager.instance;
    }

    [Fact]
    public void AStartledPreyIsChasedAcrossTheLanesToTheStrike()
    {
        GameHost host = Stalk("The Valley Floor", "The Cedar Forest");
        ChaseManager chase = Chase(host);
        Assert.True(FXManager.Instance.effect_references.ContainsKey("ChaseMusic"));
        Assert.Equal(1, chase.GetCameraLane());
        Assert.True(host.Command("hold RightArrow 1"));
        Assert.Equal(2, chase.GetCameraLane());
        Assert.Equal(2, chase.preyContainer.currentLane);
        Assert.True(host.Command("swipe left"));
        Assert.Equal(1, chase.GetCameraLane());
        host.Command("wait 0.4");
        Assert.True(host.Command("swipe right"));
        Assert.Equal(2, chase.GetCameraLane());
        // Armour the prey as a PASSIVE_ARMOR in its data would: the strike's claws then glance off.
        chase.preyInfo.Abilities.Add("ARMOR");
        chase.preyInfo.ActivateAbility("ARMOR");
        for (int i = 0; i < 30 && !chase.sequenceEnd; i++) host.Command("press");
        Assert.True(chase.sequenceEnd);
        Assert.Equal(0, chase.tutorialHolder.GetComponent<TutorialChaseText>().phase);
        Assert.True(host.Command("swipe down"));
        host.Command("wait 2");
        Assert.Equal(8f, PlayerAttributes.Instance.GetAttribute("ENEMY_HP"));
        Assert.Contains("The Dance begins", host.Screen());
        Assert.False(FXManager.Instance.effect_references.ContainsKey("ChaseMusic"));
    }

    [Fact]
    public void APreyLeftToRunGetsAwayPastTheObstaclesToTheHuntingGround()
    {
        // This seed's run puts an obstacle in the hunter's lane: it is hit.
        Random.InitState(3);
        GameHost host = Stalk("The Valley Floor", "The Cedar Forest", true);
        Click(host, "Chase after it!");
        bool hit = false;
        for (int i = 0; i < 80 && !host.Screen().Contains("The forest is quiet"); i++)
        {
            host.Command("wait 0.25");
            hit |= Object.FindObjectsOfType(typeof(ObstacleElement)).Cast<ObstacleElement>().Any(o => o.hit && o.laneIndex >= 0);
        }
        Assert.True(hit);
        Assert.Contains("The forest is quiet under the Sun.", host.Screen());
        Assert.Equal(1f, PlayerAttributes.Instance.GetAttribute("TREETAIL_MASTERY"));
    }

    [Fact]
    public void WithPursuitsSkippedTheChaseIsSettledByAir()
    {
        GameHost host = Run();
        Click(host, "Settings");
        Click(host, "Skip pursuits");
        Click(host, "Yes");
        host = Stalk("The Valley Floor", "The Cedar Forest", true);
        Assert.Contains("The agile Treetail has escaped.", host.Screen());
        Click(host, "UI_Message(Clone)");
        Assert.Contains("The forest is quiet under the Sun.", host.Screen());

        PlayerAttributes.Instance.SetAttribute("AIR", 20f);
        Startled();
        Click(host, "The familiar scent of Treetail.");
        Assert.Contains("your Air-mastery gave you victory in the chase!", host.Screen());
        Click(host, "Indeed! Let us Dance!");
        Assert.Contains("The Dance begins", host.Screen());
    }

    [Fact]
    public void PursuitsSkippedInTheMiddleOfAChaseSettleItByAir()
    {
        GameHost host = Stalk("The Valley Floor", "The Cedar Forest", true);
        Click(host, "Chase after it!");
        PlayerAttributes.Instance.SetAttribute("AIR", 20f);
        host.Command("wait 1");
        host.Command("key Escape");
        Click(host, "Skip pursuits");
        Click(host, "Yes");
        Assert.Contains("The Dance begins", host.Screen());
    }

    /// <summary>A new game's stalking of the given prey, as an event setting CURRENT_PREY would start it.</summary>
    static GameHost StalkInTheValley(object prey, float mastery = 0f)
    {
        GameHost host = Run();
        Click(host, "New Game");
        // It grazes unaware within reach.
        PlayerAttributes.Instance.SetAttribute("TEMP_FORCED_DISTANCE", 1f);
        PlayerAttributes.Instance.SetAttribute("TEMP_FORCED_ALERTNESS", 1f);
        PlayerAttributes.Instance.SetAttribute("REEDHOPPER_MASTERY", mastery);
        if (prey is string) PlayerAttributes.Instance.SetAttribute("CURRENT_PREY", (string)prey);
        else PlayerAttributes.Instance.SetAttribute("CURRENT_PREY", (float)prey);
        EventChanger.Instance.LoadNewEvent("HuntingBase", "fade");
        host.Settle();
        return host;
    }

    [Fact]
    public void APreyGivenByNumberOrFirstInAQueueIsStalked()
    {
        GameHost host = StalkInTheValley(1f);
        Assert.Contains("Reedhopper", host.Screen());
        Assert.NotNull(GameObject.Find("HeartboneValleyBkg(Clone)"));

        PlayerAttributes.Instance.SetAttribute("CURRENT_PREY", "Treetail;Stonehide");
        EventChanger.Instance.LoadNewEvent("HuntingBase", "fade");
        host.Settle();
        Assert.Contains("Treetail", host.Screen());
    }

    [Fact]
    public void ATailBreakerLosesItsTailAndEscapes()
    {
        // A first hunt leaves it a one-in-ten chance to keep its tail: this seed's roll breaks it.
        Random.InitState(2);
        GameHost host = StalkInTheValley("Reedhopper");
        Ambush(host);
        Assert.True(host.Command("press"));
        host.Command("wait 2");
        Assert.Contains("The Reedhopper twists free, leaving its tail behind, and is gone.", host.Screen());
        Assert.Equal(2f, PlayerAttributes.Instance.GetAttribute("REEDHOPPER_MASTERY"));
    }

    [Fact]
    public void AWellMasteredTailBreakerCannotBreakFree()
    {
        GameHost host = StalkInTheValley("Reedhopper", 10f);
        Ambush(host);
        Assert.True(host.Command("press"));
        host.Command("wait 2");
        Assert.Contains("You missed your moment", host.Screen());
    }
}
