using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The tools the code offers its developers: the editor's context menu, the dev console, exports, the report.</summary>
public class DevToolsTests : HostTest
{
    [Fact]
    public void MenuRunsTheContextMenuItemOfAComponentOnTheNamedObject()
    {
        GameHost host = Run();
        Assert.True(host.Command("menu Managers Generate checksum"));
        Assert.Equal(Scene.DataChecksum, ChecksumXML.Instance.currentChecksum);
        Assert.False(host.Command("menu Managers No such item"));
    }
}
