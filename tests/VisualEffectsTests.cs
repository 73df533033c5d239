using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The effects that follow the player's attributes on the screens.</summary>
public class VisualEffectsTests : HostTest
{
    [Fact]
    public void TheHudFollowsThePlayersHealthInAFight()
    {
        GameHost host = CombatTests.Fight("Drop on the treetail.");
        PlayerAttributes.Instance.SetAttribute("HEALTH", 1f);
        // The wait lets the game run after the change, so the checks below see the HUD's response.
        Assert.True(host.Command("wait 2"));
        GameObject hud = GameObject.Find("HUD");
        AnimatorControllerParameter[] parameters = hud.GetComponent<Animator>().parameters;
        Assert.Equal(1f, parameters.First(p => p.name == "Health").defaultFloat);
        Assert.True(parameters.First(p => p.name == "DeathsDoor").defaultBool);
        // Precision 3 compares alpha to three decimals, so 0.9004 still passes.
        Assert.Equal(0.9f, hud.transform.Find("Wounds").GetComponent<SpriteRenderer>().color.a, 3);
    }
}
