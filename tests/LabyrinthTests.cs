using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class LabyrinthTests : HostTest
{
    readonly ITestOutputHelper output;
    public LabyrinthTests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void Explore()
    {
        GameHost host = Run();
        Click(host, "New Game");
        Click(host, "Follow the scent into the valley.");
        Click(host, "Continue");
        output.WriteLine(host.Screen());
        Click(host, "Follow the bones down into Heartbone Valley.");
        output.WriteLine(host.Screen());
        Click(host, "North, to the bone hollow");
        output.WriteLine(host.Screen());
        Click(host, "Old bones");
        output.WriteLine(host.Screen());
        Click(host, "South, to the valley mouth");
        output.WriteLine(host.Screen());
        output.WriteLine(EventChanger.Instance.event_prefab_name_cache);
    }
}
