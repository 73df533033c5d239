using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The hunt as the host runs it: stalking, the ambush and the chase.</summary>
public class HuntTests : HostTest
{
    /// <summary>From New Game along the deer's trail to the stalking of the chosen scent.</summary>
    static GameHost Stalk(string scent)
    {
        GameHost host = Run();
        Click(host, "New Game");
        Click(host, "Follow the scent into the valley.");
        Click(host, "Continue");
        Click(host, "Follow the deer's trail.");
        Click(host, scent);
        return host;
    }

    /// <summary>Clicks a stalking option while the prey looks away, and goes on past the text's breaks.</summary>
    static void Choose(GameHost host, string option)
    {
        while (PlayerAttributes.Instance.GetAttribute("TEMP_PREY_ATTENTIVE") == 1) host.Command("wait 0.2");
        Click(host, option);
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
        GameHost host = Stalk("A sweet, sappy scent, toward the forest.");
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
}
