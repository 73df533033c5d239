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
        List<string> errors = Logged(() => {
            foreach (string name in EffectsScreens.Names) Assert.True(FXManager.Instance.StartEffect(name, name) != null, name);
            host.Command("wait 1");
            // The outline's particles have left their first corner for the next.
            Assert.NotEqual(0, GameObject.Find("ParticleOutline").GetComponent<ParticleOutline>().current_particle_point);
            foreach (string name in EffectsScreens.Names) FXManager.Instance.RemoveEffect(name);
            host.Command("wait 0.1");
        }, LogType.Error, LogType.Exception);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }
}
