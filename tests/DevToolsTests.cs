/*
 * Checks the developer tools by driving a fresh GameHost with text commands. These tools are a
 * component's context-menu item reached by object name, the dev console, the story-graph analysis
 * over an event file the test writes, and the F9 report with its screenshot and upload. The
 * console has to be opened with BackQuote, and its first typed line has to start with
 * DevToolsScreens.DevPassword. Later lines in the same test then go without the password. The
 * graph tests write their events into the copy that CopyTheData makes, and only then call Run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The tools the code offers its developers: the editor's context menu, the dev console, exports, the report.</summary>
public class DevToolsTests : HostTest
{
    /// <summary>
    /// The command names the object, then the item's text. It returns true when the item ran and
    /// false when the object has no item by that text, which the last assert checks.
    /// </summary>
    [Fact]
    public void MenuRunsTheContextMenuItemOfAComponentOnTheNamedObject()
    {
        GameHost host = Run();
        Assert.True(host.Command("menu Managers Generate checksum"));
        // Running the item leaves ChecksumXML's current checksum equal to the checksum the scene
        // expects of the data.
        Assert.Equal(Scene.DataChecksum, ChecksumXML.Instance.currentChecksum);
        Assert.False(host.Command("menu Managers No such item"));
    }

    [Fact]
    public void TheDevConsoleRunsCommandsOnlyAfterThePassword()
    {
        GameHost host = Run();
        Assert.True(host.Command("key BackQuote"));
        Assert.True(HiddenObjectRegistry.Instance.DevConsole.activeSelf);
        host.Command("type set FIRE 5");
        // Without the password the line changes nothing, so FIRE stays at its starting 0.
        Assert.Equal(0f, PlayerAttributes.Instance.GetAttribute("FIRE"));

        // The password goes in front of the command on one typed line. After it, the console takes
        // commands bare, as the next lines show.
        host.Command("type " + DevToolsScreens.DevPassword + " set FIRE 5");
        Assert.Equal(5f, PlayerAttributes.Instance.GetAttribute("FIRE"));
        host.Command("type elements");
        // elements is checked only by WATER reaching 10, and fly away by FIRE going from the 5 set
        // above to 10.
        Assert.Equal(10f, PlayerAttributes.Instance.GetAttribute("WATER"));
        host.Command("type fly away");
        Assert.Equal(10f, PlayerAttributes.Instance.GetAttribute("FIRE"));

        // A second BackQuote closes the console again.
        host.Command("key BackQuote");
        Assert.False(HiddenObjectRegistry.Instance.DevConsole.activeSelf);
    }

    [Fact]
    public void ClearAllDataReloadsTheSceneAtTheMainMenuWithNoSave()
    {
        GameHost host = Run();
        // A new game is started before clearing, so there is a save that clearalldata has to
        // remove.
        Click(host, "New Game");
        Click(host, "Follow the scent into the valley.");
        host.Command("key BackQuote");
        host.Command("type " + DevToolsScreens.DevPassword + " clearalldata");
        // Afterwards the menu lists New Game as entry 1, offers no Load Game, and SceneReloader is
        // set to load MainMenu on start.
        Assert.Contains("[1] NewGame: New Game", host.Screen());
        Assert.DoesNotContain("LoadGame: Load Game", host.Screen());
        Assert.Equal("MainMenu", SceneReloader.Instance.loadOnStart);
    }

    [Fact]
    public void TheConsolesHuntFightAndChaseLeadBackToTheEventTheyStartedFrom()
    {
        GameHost host = InTheValley();
        host.Command("key BackQuote");
        // The console starts the hunt of the named prey directly. Giving it up returns to the
        // valley event, whose body text is checked.
        host.Command("type " + DevToolsScreens.DevPassword + " hunt Treetail");
        Click(host, "Continue");
        Click(host, "Give up the hunt.");
        Assert.Contains("The valley floor is soft with moss.", host.Screen());

        // The console is still open and unlocked, so fight needs no password. Retreating raises a
        // message that must be clicked away before the valley shows.
        host.Command("type fight Treetail");
        Click(host, "Continue");
        Click(host, "Retreat");
        Click(host, "UI_Message(Clone)");
        Assert.Contains("The valley floor is soft with moss.", host.Screen());

        // Left alone, the chased prey escapes.
        host.Command("type chase Treetail");
        // The chase is given thirty seconds with no input.
        host.Command("wait 30");
        Assert.Contains("The valley floor is soft with moss.", host.Screen());
    }

    /// <summary>
    /// Builds one option of the event XML. Its text and destination id are both the destination,
    /// and it adds add to stat. A non-empty requires adds a dependence that needs that stat at 5 or
    /// more. For example, Option("g_a", "EARTH", 1) goes to g_a and adds 1 to EARTH with no
    /// dependence.
    /// </summary>
    static string Option(string destination, string stat, int add, string requires = "")
    {
        return "<option><option_text>" + destination + "</option_text><destinations><destination><destination_id>" + destination + "</destination_id>" +
            (requires == "" ? "" : "<dependencies><dependence><stat>" + requires + "</stat><min>5</min></dependence></dependencies>") +
            "<influences><influence><stat>" + stat + "</stat><type>add</type><offset>" + add + "</offset></influence></influences></destination></destinations></option>";
    }

    [Fact]
    public void TheStoryGraphAnalysisWalksEachBranchToItsEndAndDigestsTheStats()
    {
        // g_start's first option is hidden behind FIRE 5; the others lead through g_a, g_b, g_c to the end.
        File.WriteAllText(Path.Combine(CopyTheData(), "Resources/Main/Events/graph.xml"), "<events>" +
            "<event><event_name>g_start</event_name><event_body>Start.</event_body><event_options>" +
            Option("g_locked", "EARTH", 9, "FIRE") + Option("g_a", "EARTH", 1) + Option("g_b", "EARTH", 4) + Option("g_c", "EARTH", 1) + "</event_options></event>" +
            "<event><event_name>g_a</event_name><event_body>A.</event_body><event_options>" + Option("g_end", "FIRE", 1) + "</event_options></event>" +
            "<event><event_name>g_b</event_name><event_body>B.</event_body><event_options>" + Option("g_end", "FIRE", 1) + "</event_options></event>" +
            "<event><event_name>g_c</event_name><event_body>C.</event_body><event_options>" + Option("g_end", "FIRE", 1) + "</event_options></event>" +
            "</events>");
        // Run comes after the file is written into the copied data that Application.dataPath now
        // points at.
        GameHost host = Run();
        // The walk's settings are set on the component before its menu item runs.
        BranchTraversal graph = GameObject.Find("StoryGraph").GetComponent<BranchTraversal>();
        graph.startingLocation = "g_start";
        graph.terminationEvents = new List<string> { "g_end" };
        graph.importantStats = new List<string> { "EARTH" };
        // Repeated-location pruning is turned off for a graph whose three branches all meet again
        // at g_end.
        graph.alwaysPruneRepeatedLocations = false;

        // The StoryGraph object's Test item runs the walk. Of completedStates, endState marks the
        // states that reached a termination event.
        Assert.True(host.Command("menu StoryGraph Test"));
        // Sorting makes the check independent of the order in which the walk finished the
        // branches.
        Assert.Equal(new[] { "g_start->g_a->g_end", "g_start->g_b->g_end", "g_start->g_c->g_end" },
            graph.completedStates.Where(s => s.endState).Select(graph.PrintPath).OrderBy(p => p));
        // FIRE starts at 0, so g_locked stays hidden. The end paths add 1, 4 and 1 to EARTH,
        // giving a maximum of 4 and a median of 1.
        Assert.Equal(4f, graph.importantStatDigest["EARTH"].max);
        Assert.Equal(1f, graph.importantStatDigest["EARTH"].median);
    }

    [Fact]
    public void TheStoryGraphAnalysisShowsAnOptionOnlyWhenEveryDependenceOfItsGroupPasses()
    {
        // g_start names the prey "fox"; at g_a the wolf's option needs PREY wolf and EARTH at 0, the fox's PREY fox.
        string group = "<appearance_groups><appearance_dependencies><dependence><stat>PREY</stat><min_stat>,{0}</min_stat></dependence>{1}</appearance_dependencies></appearance_groups>";
        File.WriteAllText(Path.Combine(CopyTheData(), "Resources/Main/Events/graph.xml"), "<events>" +
            "<event><event_name>g_start</event_name><event_body>Start.</event_body><event_options><option><option_text>On.</option_text><destinations><destination>" +
            "<destination_id>g_a</destination_id><influences><influence><stat>PREY</stat><type>set</type><influencer>,fox</influencer></influence></influences></destination></destinations></option></event_options></event>" +
            "<event><event_name>g_a</event_name><event_body>A.</event_body><event_options>" +
            Option("g_wolf", "EARTH", 1).Replace("<destinations>", string.Format(group, "wolf", "<dependence><stat>EARTH</stat><min>0</min></dependence>") + "<destinations>") +
            Option("g_fox", "EARTH", 1).Replace("<destinations>", string.Format(group, "fox", "") + "<destinations>") + "</event_options></event>" +
            "</events>");
        GameHost host = Run();
        BranchTraversal graph = GameObject.Find("StoryGraph").GetComponent<BranchTraversal>();
        graph.startingLocation = "g_start";
        // EARTH at 0 passes the wolf's second dependence, so the failing PREY dependence alone
        // decides whether that option is hidden.
        graph.terminationEvents = new List<string> { "g_wolf", "g_fox" };
        graph.importantStats = new List<string> { "EARTH" };

        Assert.True(host.Command("menu StoryGraph Test"));
        // Only the fox's path ends, because PREY was set to fox on the way.
        Assert.Equal(new[] { "g_start->g_a->g_fox" }, graph.completedStates.Where(s => s.endState).Select(graph.PrintPath));
    }

    [Fact]
    public void TheReportKeyAndQuittingWriteAReportAndAScreenshotInTheDocumentsFolder()
    {
        GameHost host = Run();
        Click(host, "New Game");
        // F9 writes into a folder under Documents in HOME, which HostTest points at the test's
        // save folder.
        Assert.True(host.Command("key F9"));
        string folder = Directory.GetDirectories(Path.Combine(saves, "Documents")).Single();
        string report = File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "Logs"), "log-*.log").Single());
        Assert.Contains("Current event: xml/intro", report);
        // The path lists the events from the main menu to the current one, and its lines end in
        // CRLF.
        Assert.Contains("Event path:\r\nmainmenu  ->  intro  ->  xml/intro", report);
        Assert.Single(Directory.GetFiles(Path.Combine(folder, "Screenshots"), "screenshot-*.png"));

        // Quitting writes a log as well. Any log in Logs that contains the quit text passes, so
        // the F9 log and the quit log need not be told apart.
        host.Command("quit");
        Assert.Contains(Directory.GetFiles(Path.Combine(folder, "Logs")).Select(File.ReadAllText), r => r.Contains("Quitting game"));
    }

    [Fact]
    public void TheUploadedReportArrivesAtTheReceiver()
    {
        // Binding to port 0 lets the operating system choose a free port. The listener is stopped
        // at once so that ReportReceiver can bind that port.
        System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        free.Start();
        int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        string received = Path.Combine(saves, "received");
        // The upload address is a static setting, so it is kept here and put back in finally for
        // the tests that run after this one.
        string setting = DevToolsScreens.ReportUploadUri;
        DevToolsScreens.ReportUploadUri = "http://127.0.0.1:" + port + "/";
        try
        {
            using (new ReportReceiver(port, received))
            {
                GameHost host = Run();
                host.Command("key BackQuote");
                // The PostLog effect, started from the console, sends the report. Exactly one file
                // is then expected in the receiver's folder.
                host.Command("type " + DevToolsScreens.DevPassword + " effect PostLog");
                Assert.Contains("Current event: mainmenu", File.ReadAllText(Directory.GetFiles(received).Single()));
            }
        }
        finally { DevToolsScreens.ReportUploadUri = setting; }
    }
}
