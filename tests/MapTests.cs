using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MapTests : HostTest
{
    readonly ITestOutputHelper output;
    public MapTests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void Explore()
    {
        GameHost host = Run();
        Click(host, "New Game");
        EventChanger.Instance.LoadNewEvent("Map", "fade");
        host.Settle();
        output.WriteLine(host.Screen());
        Click(host, "The Valley Floor");
        output.WriteLine(host.Screen());
        Click(host, "The Old Shrine");
        output.WriteLine(host.Screen());
        Click(host, "Return to the map.");
        output.WriteLine(host.Screen());
        Click(host, "The Mist Marsh");
        output.WriteLine(host.Screen());
        Click(host, "Yes.");
        output.WriteLine(host.Screen());
        Assert.True(host.Command("3"));
        output.WriteLine(host.Screen());
        output.WriteLine("TIME " + PlayerAttributes.Instance.GetAttribute("TIME") + " " + PlayerAttributes.Instance.GetAttributeString("CEDAR_VALE_BLOCKED")+ " " + PlayerAttributes.Instance.GetAttributeString("CEDAR_VALE_EXPLORED"));
        EventChanger.Instance.LoadNewEvent("Map", "fade");
        host.Settle();
        output.WriteLine(host.Screen());
        output.WriteLine(GameObject.Find("RidgeDarkness") + "");
        Click(host, "The Mist Marsh");
        output.WriteLine(host.Screen());
    }
}
