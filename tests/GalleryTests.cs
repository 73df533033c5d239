/*
 * Opens the gallery from a GameHost's main menu and reads the rendered screen, counting lines that
 * are exactly "Locked" to see how many entries stay hidden. One test sets progress up with
 * LabyrinthTests.IntoTheLabyrinth before starting the host; the other earns it by playing and then
 * starts a fresh host to see the unlock carry over.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The gallery that the main menu opens.</summary>
public class GalleryTests : HostTest
{
    /// <summary>
    /// Only lines equal to "Locked" in full are counted.
    /// </summary>
    static int Locked(GameHost host) { return host.Screen().Split('\n').Count(l => l == "Locked"); }

    [Fact]
    public void TheMenusGalleryPagesItsEntriesAndShowsOneFullscreen()
    {
        // Called before Run, so the host starts with this progress already in place.
        LabyrinthTests.IntoTheLabyrinth();
        GameHost host = Run();
        Click(host, "Gallery");
        Assert.Contains("Page 1 of 2", host.Screen());
        Assert.Equal(1, Locked(host));
        Click(host, "The Old Cedar");
        // No Close button appears, so clicking this entry did not open it fullscreen.
        Assert.DoesNotContain("Close", host.Screen());
        Click(host, "Page >");
        Assert.Contains("Page 2 of 2", host.Screen());
        Click(host, "< Page");

        Click(host, "The Two Signs");
        Assert.Contains("The sun and the earth over the ridge", host.Screen());
        Assert.DoesNotContain("< Picture", host.Screen());
        Click(host, "Picture >");
        Assert.Contains("White bones in green moss", host.Screen());
        Assert.Contains("Page 2 of 2", host.Screen());
        Click(host, "Animate");
        Assert.NotNull(GameObject.Find("HEARTBONEVALLEY_ANIMATED(Clone)"));
        Click(host, "Close");
        Assert.DoesNotContain("White bones in green moss", host.Screen());
        Assert.Null(GameObject.Find("HEARTBONEVALLEY_ANIMATED(Clone)"));
        Assert.Equal(2f, GlobalAttributes.Instance.GetAttribute("BG_LABYRINTHS_HEARTBONEVALLEY"));

        Click(host, "Back");
        Assert.Contains("[1] NewGame: New Game", host.Screen());
    }

    [Fact]
    public void TheStoryUnlocksAnEntryByShowingItsBackground()
    {
        GameHost host = Run();
        Click(host, "Gallery");
        // With no progress, three entries start locked.
        Assert.Equal(3, Locked(host));
        Click(host, "Back");
        Click(host, "New Game");
        Assert.Equal(1f, GlobalAttributes.Instance.GetAttribute("BG_SIGILS_INTROSIGILS"));
        Click(host, "Listen to the old cedar.");

        // A fresh host after the story step shows the unlock kept: the locked count drops from 3
        // to 1.
        host = Run();
        Click(host, "Gallery");
        Assert.Equal(1, Locked(host));
        Click(host, "The Old Cedar");
        Assert.Contains("The old cedar above the valley", host.Screen());
    }
}
