using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The effect prefabs and the scene's sound and effect objects, run as the game starts them.</summary>
public class EffectsTests : HostTest
{
    [Fact]
    public void EveryEffectStartsRunsAndEndsWithoutAnError()
    {
        GameHost host = Run();
        PlayerAttributes.Instance.SetAttribute("BANNER", 1f);
        List<string> errors = new List<string>();
        Application.LogCallback log = (message, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(message + stack); };
        Application.logMessageReceived += log;
        try
        {
            foreach (string name in EffectsScreens.Names) Assert.True(FXManager.Instance.StartEffect(name, name) != null, name);
            host.Command("wait 1");
            foreach (string name in EffectsScreens.Names) FXManager.Instance.RemoveEffect(name);
            host.Command("wait 0.1");
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }
        finally { Application.logMessageReceived -= log; }
    }

    [Fact]
    public void TheBannerAnimatesInWhileItsAttributeIsSetAndOutWhenCleared()
    {
        GameHost host = Run();
        GameObject banner = FXManager.Instance.StartEffect("Banner");
        host.Command("wait 0.5");
        PlayerAttributes.Instance.SetAttribute("BANNER", 1f);
        host.Command("wait 3");
        Assert.Equal(3f, banner.transform.localPosition.y, 3);
        Assert.Equal(1f, banner.GetComponentInChildren<TMPro.TextMeshPro>().color.a, 3);
        Assert.Contains("Heartbone Valley", host.Screen());
        PlayerAttributes.Instance.SetAttribute("BANNER", 0f);
        host.Command("wait 3");
        Assert.DoesNotContain("Heartbone Valley", host.Screen());
    }
}
