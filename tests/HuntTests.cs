using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The hunt as the host runs it: stalking, the ambush and the chase.</summary>
public class HuntTests : HostTest
{
    /// <summary>From the lair out over the map to a hunting ground, and on to the stalking of its first scent.</summary>
    static GameHost Stalk(string zone, string ground)
    {
        GameHost host = LairTests.EnterLair();
        Click(host, "EXIT");
        Click(host, zone);
        Click(host, ground);
        Click(host, "The familiar scent of " + PlayerAttributes.Instance.GetAttributeString("TEMP_BASE_PREY") + ".");
        return host;
    }

    /// <summary>Clicks a stalking option while the prey looks away, and goes on past the text's breaks.</summary>
    static void Choose(GameHost host, string option)
    {
        while (PlayerAttributes.Instance.GetAttribute("TEMP_PREY_ATTENTIVE") == 1) host.Command("wait 0.2");
        // The newest of the lines: the options chosen before stay in the drawer above.
        string line = host.Screen().Split('\n').Last(l => l.StartsWith("[") && l.TrimEnd().EndsWith(option));
        Assert.True(host.Command(line.Substring(1, line.IndexOf(']') - 1)));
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

        AmbushQTE qte = Ambush(host);
        Assert.False(qte.completed);
        Assert.Equal(1f, PlayerAttributes.Instance.GetAttribute("AMBUSH_ACTIVE"));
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
        Assert.Contains("The Dance of Destruction begins.", host.Screen());
    }
}
