/*
 * Plays the labyrinth and the intro sigils through GameHost. IntoTheLabyrinth takes the valley
 * path into Heartbone Valley, and each test clicks room exits and checks the screen, the labyrinth
 * attributes, and the prefab EventChanger last cached. The sigil tests find IntroSigils(Clone)
 * again after every click before checking its children. They read the bloom camera's
 * post-processing profile to see what BloomAdjustment did.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

/// <summary>The labyrinth that the valley leads into, and the intro sigils that the opening shows.</summary>
public class LabyrinthTests : HostTest
{
    internal static GameHost IntoTheLabyrinth()
    {
        GameHost host = InTheValley();
        Click(host, "Follow the bones down into Heartbone Valley.");
        return host;
    }

    [Fact]
    public void TheValleyLeadsIntoTheLabyrinthWhoseMovesChangeTheRoom()
    {
        GameHost host = IntoTheLabyrinth();
        Assert.Contains("The valley stretches out before you", host.Screen());
        Click(host, "North, to the bone hollow");
        string screen = host.Screen();
        Assert.Contains("Old bones lie half sunk in the moss.", screen);
        Assert.DoesNotContain("East, to the spring", screen);
        // One move puts the player in room 1 with one step taken, and the exit east is not offered
        // from here.
        Assert.Equal(1f, PlayerAttributes.Instance.GetAttribute("LABYRINTH_ROOM"));
        Assert.Equal(1f, PlayerAttributes.Instance.GetAttribute("TEMP_STEPS_TAKEN"));

        Click(host, "Old bones");
        screen = host.Screen();
        Assert.Contains("The bones are picked clean.", screen);
        // The way back moves below the new message, once.
        Assert.Single(screen.Split('\n'), l => l == "Step back from the bones and choose a path.");
        Assert.True(screen.IndexOf("picked clean") < screen.IndexOf("Step back from the bones"));

        // A later run's Load Game resumes in the room.
        host = Run();
        Click(host, "Load Game");
        Assert.Contains("Old bones lie half sunk in the moss.", host.Screen());
    }

    [Fact]
    public void TheLabyrinthsExitLeadsBackIntoTheStory()
    {
        GameHost host = IntoTheLabyrinth();
        Click(host, "South, out of the valley");
        Assert.Contains("The valley floor is soft with moss.", host.Screen());
        Assert.Null(GameObject.Find("heartbonevalley(Clone)"));
        Assert.Equal(1f, PlayerAttributes.Instance.GetAttribute("LAB_MUTE_MUSIC"));
    }

    [Fact]
    public void TheDaysStepsEndInTheNewDayAndThenAnEncounterIsFoughtAndFled()
    {
        GameHost host = IntoTheLabyrinth();
        Click(host, "North, to the bone hollow");
        // Two steps, out and back, use up the day's steps and bring the new day, and the labyrinth
        // background stays cached.
        Click(host, "South, to the valley mouth");
        Assert.Contains("The Sun rises over Heartbone Valley.", host.Screen());
        Assert.Equal("backgrounds/labyrinths/heartbonevalley/heartbonevalley", EventChanger.Instance.event_prefab_name_cache);

        Click(host, "East, to the spring");
        // The next move meets an encounter. The combat prefab loads with the stonehide as prey,
        // the labyrinth as its success location, and encounter level 0.
        Assert.Equal("huntingbasecombat", EventChanger.Instance.event_prefab_name_cache);
        Assert.Contains("The stonehide lowers its head", host.Screen());
        Assert.Equal("stonehide", PlayerAttributes.Instance.GetAttributeString("CURRENT_PREY"));
        Assert.Equal("Backgrounds/Labyrinths/HeartboneValley/heartbonevalley", PlayerAttributes.Instance.GetAttributeString("HUNT_SUCCESS_LOCATION"));
        Assert.Equal(0f, PlayerAttributes.Instance.GetAttribute("TEMP_CURRENT_ENCOUNTERLEVEL"));

        Click(host, "Continue");
        // Retreating from this fight returns to the labyrinth's retreat text rather than the
        // clearing's.
        Click(host, "Retreat");
        Click(host, "UI_Message(Clone)");
        Assert.Contains("climb out of Heartbone Valley", host.Screen());
    }

    [Fact]
    public void TheOpeningsSigilsMoveAsTheStorysOptionsChooseTheEarth()
    {
        GameHost host = Run();
        Click(host, "New Game");
        Transform sigils = GameObject.Find("IntroSigils(Clone)").transform;
        // At the start of a new game the ring is showing.
        Assert.True(sigils.Find("Ring").gameObject.activeSelf);

        Click(host, "Look up at the two signs above the ridge.");
        sigils = GameObject.Find("IntroSigils(Clone)").transform;
        Assert.False(sigils.Find("Ring").gameObject.activeSelf);
        // Both signs must sit within 0.1 units of their places, the sun on the left and the earth
        // on the right.
        Assert.True(Vector3.Distance(new Vector3(-3f, 2f, 0f), sigils.Find("Sun").position) < 0.1f);
        Assert.True(Vector3.Distance(new Vector3(3f, 2f, 0f), sigils.Find("Earth").position) < 0.1f);

        Click(host, "Reach for the earth.");
        sigils = GameObject.Find("IntroSigils(Clone)").transform;
        Assert.False(sigils.Find("Sun").gameObject.activeSelf);
        Assert.True(Vector3.Distance(new Vector3(0f, 1.5f, 0f), sigils.Find("Earth").position) < 0.1f);
        // Choosing the earth hides the sun, centres the earth, and records the choice in
        // SIGIL_CHOSEN and EARTH.
        Assert.Equal(3f, PlayerAttributes.Instance.GetAttribute("SIGIL_CHOSEN"));
        Assert.Equal(2f, PlayerAttributes.Instance.GetAttribute("EARTH"));
        // The earth's clip bloomed the bloom camera up, and then off.
        Assert.True(sigils.GetComponent<BloomAdjustment>().t > 0f);
        Assert.Equal(0f, GameObject.FindWithTag("BloomCamera").GetComponent<PostProcessingBehaviour>().profile.bloom.settings.bloom.intensity);

        Click(host, "Close your eyes and let the signs fade.");
        sigils = GameObject.Find("IntroSigils(Clone)").transform;
        Assert.Contains("You wake in the hollow of an old cedar.", host.Screen());
        // The signs fade by having their renderers turned off. The objects stay active, so Find
        // still reaches them, and SIGIL_CHOSEN keeps its value.
        Assert.False(sigils.Find("Sun").GetComponent<Renderer>().enabled);
        Assert.False(sigils.Find("Earth").GetComponent<Renderer>().enabled);
        Assert.Equal(3f, PlayerAttributes.Instance.GetAttribute("SIGIL_CHOSEN"));
    }

    [Fact]
    public void ARepeatingBloomWithNoCurveYetKeepsRunningUntilItGetsOne()
    {
        GameHost host = Run();
        Click(host, "New Game");
        BloomAdjustment bloom = GameObject.Find("IntroSigils(Clone)").GetComponent<BloomAdjustment>();
        // With repeat on and whichCurve 0, the bloom must keep running through half a second.
        // After whichCurve becomes 2, t passes 0.3 and the camera's intensity rises above 0.
        bloom.repeat = true;
        bloom.whichCurve = 0;
        bloom.BloomItUpEvent();
        Assert.True(host.Command("wait 0.5"));

        bloom.whichCurve = 2;
        Assert.True(host.Command("wait 0.5"));
        Assert.True(bloom.t > 0.3f);
        Assert.True(GameObject.FindWithTag("BloomCamera").GetComponent<PostProcessingBehaviour>().profile.bloom.settings.bloom.intensity > 0f);
    }
}
