/*
 * Drives the running game through GameHost to walk the old cedar's tale in xUnit tests, and checks
 * each event feature as the story reaches it: values and conditions in text, colour tags, timers,
 * typed answers, hover checks on the gems, effects, poison and the ending. Each test starts the
 * game with Run, acts through Click and Command, and reads the result from the screen text, from
 * live Message objects, or from the PlayerAttributes, GlobalAttributes and EventChanger
 * singletons. Reach shortcuts past the tale's opening by loading an event directly and then
 * calling Settle. The test then reads the screen only once the event's transition has run.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The cedar's tale: what an event can do, met as the story reaches it.</summary>
public class StoryTests : HostTest
{
    /// <summary>A new game into the tale, then straight on to the named event.</summary>
    static GameHost Reach(string eventName)
    {
        // A new game is started first, so the cedar's opening sets its attributes and background
        // before the direct jump.
        GameHost host = Run();
        Click(host, "New Game");
        // The overwrite prompt appears only when a saved game already exists, so the Yes click is
        // made only when the screen asks for it.
        if (host.Screen().Contains("overwrite your saved game")) Click(host, "Yes");
        Click(host, "Listen to the old cedar.");
        // Loading the event by name skips every step between the cedar and that event.
        EventChanger.Instance.LoadNewEvent(eventName, "fade");
        host.Settle();
        return host;
    }

    static Message[] Messages()
    {
        // Every Message component in the scene is gathered, so tests can look at image messages
        // and raw text that the screen dump does not show.
        return Object.FindObjectsOfType(typeof(Message)).Cast<Message>().ToArray();
    }

    static string Tagged(string shown)
    {
        // The search strips rich-text tags so it can match the visible words, but it returns the
        // tagged text so that tests can assert on colour tags. First throws if no message contains
        // the words.
        return Messages().Select(m => m.text_object.GetComponent<TextMeshPro>().text).First(t => System.Text.RegularExpressions.Regex.Replace(t, "<[^>]*>", "").Contains(shown));
    }

    static int Lines(GameHost host, string text)
    {
        // Only lines that equal the text once trimmed are counted, so a duplicated option gives 2
        // instead of 1.
        return host.Screen().Split('\n').Count(l => l.Trim() == text);
    }

    [Fact]
    public void TheTaleShowsValuesConditionsTagsAndItsEffectsInTurn()
    {
        GameHost host = Run();
        Click(host, "New Game");
        Click(host, "Listen to the old cedar.");
        string screen = host.Screen();
        // A new game's Core of 1 selects the young branch of the conditional text, and the strong
        // branch must not appear.
        Assert.Contains("\"Your Core burns at 1, little one.\" \"You are still young, so listen closely.\"", screen);
        Assert.DoesNotContain("strong enough", screen);
        // With default settings, the tag around the phrase keeps its authored colour.
        Assert.Contains("<#B87333FF>creaking wood</color>", Tagged("creaking wood"));
        // Listening leaves four traces: a player flag, the current background, a global flag for
        // that background, and a live Embers effect object.
        Assert.Equal(1f, PlayerAttributes.Instance.GetAttribute("HEARD_CEDAR"));
        Assert.Equal("cedar", EventChanger.Instance.GetCurrentBackground());
        Assert.Equal(1f, GlobalAttributes.Instance.GetAttribute("BG_CEDAR"));
        Assert.NotNull(GameObject.Find("Embers"));

        // The cedar's trunk takes one click as a continue.
        Click(host, "CedarTrunk");
        Assert.Contains("Your Fire grows a little.", host.Screen());
        Assert.Contains("hisses a salamander", host.Screen());
        Assert.Equal(1f, PlayerAttributes.Instance.GetAttribute("CEDAR_VISITS"));
        // The gradient runs from red to yellow, and the colour shift stays on its own word.
        string embers = Tagged("Embers rise");
        // The first red tag must open directly on the E of "Embers", so the gradient begins on the
        // word's first letter.
        Assert.StartsWith("<#FF3000FF>E", embers.Substring(embers.IndexOf("<#FF3000FF>")));
        // The word's last letter gets the end colour of the gradient in its own tag.
        Assert.Contains("<#FFC100FF>e</color>", embers);
        TextMeshPro line = Messages().Select(m => m.text_object.GetComponent<TextMeshPro>()).First(t => t.text.Contains("shudders"));
        // The character index is taken from the text with its tags stripped, because the mesh
        // holds characters, not markup.
        int shudders = System.Text.RegularExpressions.Regex.Replace(line.text, "<[^>]*>", "").IndexOf("shudders");
        // Half a second lets the colour shift animate before the vertex colours are read.
        host.Wait(0.5f);
        Color32[] colors = line.textInfo.meshInfo[0].colors32;
        // Each character is a quad of four vertices, so index times four reaches that character's
        // first vertex. Two letters into "shudders", the blue channel has been shifted away from
        // 255.
        Assert.NotEqual(255, colors[(shudders + 2) * 4].b);
        // Nine characters on lies past the eight letters of "shudders", and there the blue channel
        // is untouched.
        Assert.Equal(255, colors[(shudders + 9) * 4].b);

        Click(host, "Continue");
        // This step shows an image message, not text, so it is found by its image path.
        Assert.Contains(Messages(), m => m.messageType.is_image && m.messageType.image_path == "UI/mark_of_the_cedar");
        Click(host, "Continue");
        Assert.Contains("The embers die down.", host.Screen());
        // Once the embers are cleared, their object is gone from the scene.
        Assert.Null(GameObject.Find("Embers"));

        Click(host, "Close your eyes.");
        Assert.Contains("A fox of fire runs along the ridge.", host.Screen());
        // Four seconds pass so the timed follow-up line is written after the fox line.
        host.Command("wait 4");
        Assert.Contains("\"What do foxes fear most?\"", host.Screen());
    }

    [Fact]
    public void AStrongCoreHearsTheWholeTaleAndWhiteTextWhitensItsColours()
    {
        GameHost host = Run();
        // White text is switched on before the new game starts, so tagged colours are rendered
        // from the first message onward.
        Click(host, "Settings");
        Click(host, "White text");
        Click(host, "Close");
        Click(host, "New Game");
        // The valley route, followed by resting on the stones, raises the Core to 3 before the
        // cedar speaks.
        Click(host, "Follow the scent into the valley.");
        Click(host, "Continue");
        Click(host, "Rest on the sun-warmed stones, then climb back up.");
        Click(host, "Listen to the old cedar.");
        Assert.Contains("\"Your Core burns at 3, little one.\" \"You are strong enough to hear the whole tale.\"", host.Screen());
        Assert.DoesNotContain("still young", host.Screen());
        // With white text on, the same tag that was coloured in the first test reads as full
        // white.
        Assert.Contains("<#FFFFFFFF>creaking wood</color>", Tagged("creaking wood"));
    }

    [Fact]
    public void AQuestionTakesTheTypedAnswer()
    {
        GameHost host = Reach("story_question");
        // The question places an input object on screen before anything is typed.
        Assert.Contains("UI_Input(Clone): |", host.Screen());
        host.Command("type Flame!");
        // "Flame!" comes back as "flame.", so the test expects the answer lower-cased and stripped
        // of punctuation before it is matched.
        Assert.Contains("\"flame. Yes,\" the cedar rumbles.", host.Screen());

        host = Reach("story_question");
        host.Command("type water");
        // A wrong answer is echoed with a question mark and refused, and the retry option leads
        // back to the same question.
        Assert.Contains("\"water?\" The cedar sighs. \"No.\"", host.Screen());
        Click(host, "Answer again.");
        host.Command("type fire");
        Assert.Contains("\"fire. Yes,\"", host.Screen());
    }

    [Fact]
    public void TheRiddleStoneOpensOnlyForItsAnswer()
    {
        GameHost host = Reach("story_riddle");
        Assert.Contains("What is the result?", host.Screen());
        float answer = PlayerAttributes.Instance.GetAttribute("TEMP_MATH_ANSWER");
        // The stored answer plus one is sure to be wrong.
        host.Command("type " + (answer + 1));
        // The expected text formats the float the same way the game does, so an answer of 12 reads
        // "12".
        Assert.Contains("The riddle stone stays shut. The answer was " + answer + ".", host.Screen());

        Click(host, "Try another riddle.");
        // The attribute is read again because a new riddle stores a new answer.
        host.Command("type " + PlayerAttributes.Instance.GetAttribute("TEMP_MATH_ANSWER"));
        Assert.Contains("The riddle stone grinds aside", host.Screen());
        // This continue is an image message rather than a labelled option, so its GameObject is
        // clicked directly and Settle is called by hand.
        EngineHost.Click(Messages().Single(m => m.messageType.image_path == "UI/continue_sigil").gameObject);
        host.Settle();
        Assert.Contains("A shadow drops from the branches!", host.Screen());
    }

    [Fact]
    public void TheOwlStrikesWhenTheTimerRunsOut()
    {
        GameHost host = Reach("story_owl");
        Click(host, "Continue");
        Assert.Contains("Leap aside.", host.Screen());
        // Seven seconds outlast the owl's timer, so the timeout option fires and applies poison.
        host.Command("wait 7");
        Assert.Contains("Too slow.", host.Screen());
        Assert.True(PlayerAttributes.Instance.statusEffects.HasEffect("POISONED"));
    }

    [Fact]
    public void TheTimeoutWaitsForAPendingContinue()
    {
        GameHost host = Reach("story_owl");
        // Continue has not been clicked yet, so the timeout is held back even after eight seconds.
        host.Command("wait 8");
        Assert.DoesNotContain("Too slow.", host.Screen());
        Click(host, "Continue");
        // Taking the pending continue lets the held timeout fire at once.
        Assert.Contains("Too slow.", host.Screen());
    }

    [Fact]
    public void AnEffectLeftBehindLeavesTheManagersTableWithIt()
    {
        GameHost host = Reach("story_owl");
        // The cedar's embers, cleared when the tale moved on, left the manager's table with them.
        Assert.False(FXManager.Instance.effect_references.ContainsKey("embers"));
        Click(host, "Continue");
        // The timer object exists only while the timed options wait for a choice.
        Assert.NotNull(GameObject.Find("Timer"));
        Click(host, "Leap aside.");
        // Choosing an option before the timer runs out removes the timer.
        Assert.Null(GameObject.Find("Timer"));
        // Rage multiplies the Core (with a friend's strength of 10 on top).
        Assert.Contains("Rage lights your Core, which burns at 11.25 now.", host.Screen());
    }

    [Fact]
    public void PoisonTicksEachNightAndWearsOffWithItsFX()
    {
        GameHost host = Reach("story_owl");
        Click(host, "Continue");
        host.Command("wait 7");
        // The poison effect's Drip object is parented to the main camera, so it stays in view as
        // the scene moves.
        Assert.NotNull(GameObject.Find("Drip"));
        Assert.Equal(Camera.main.transform, GameObject.Find("Drip").transform.parent);
        Click(host, "Limp home to the den.");
        // The friend took half of the owl's blow (past the 1 that no armour stops).
        Assert.Contains("It is day 1, and you have 18 health. Poison burns in your blood. Your friend's strength is 7.", host.Screen());

        // Poison lasts two nights here: it is still present on day 2, and on day 3 it is gone
        // along with its Drip object.
        Click(host, "Sleep until morning.");
        Assert.Contains("It is day 2", host.Screen());
        Assert.True(PlayerAttributes.Instance.statusEffects.HasEffect("POISONED"));
        Click(host, "Sleep until morning.");
        Assert.Contains("It is day 3", host.Screen());
        Assert.Contains("Your blood runs clean.", host.Screen());
        Assert.False(PlayerAttributes.Instance.statusEffects.HasEffect("POISONED"));
        Assert.Null(GameObject.Find("Drip"));
    }

    [Fact]
    public void TheStorysPoisonWearsOffOverTheLairsNights()
    {
        GameHost host = Reach("story_owl");
        Click(host, "Continue");
        host.Command("wait 7");
        EventChanger.Instance.LoadNewEvent("LairUI", "fade");
        host.Settle();
        // Poison is checked before each of three lair rests, and only after the third rest must it
        // be gone.
        for (int night = 0; night < 3; night++)
        {
            Assert.True(PlayerAttributes.Instance.statusEffects.HasEffect("POISONED"));
            Click(host, "REST");
            Click(host, "Sleep until the next sun.");
        }
        Assert.False(PlayerAttributes.Instance.statusEffects.HasEffect("POISONED"));
    }

    [Fact]
    public void TheChosenWallOfHistoryTellsItsOwnTale()
    {
        GameHost host = Reach("story_history");
        // Entering the history event stores a save state named STONE_WALLS.
        Assert.True(SaveAndLoad.HasSaveState("STONE_WALLS"));
        UI_SlideBar bar = GameObject.Find("TestOfHistory").GetComponent<UI_SlideBar>();
        // A wall not yet selected takes a first click to be read, and a second to be chosen.
        int wall = bar.selectedButton == 0 ? 1 : 0;
        string text = bar.buttons[wall].text;
        // The wall's command number is taken from the screen line at the same position among the
        // Wall(Clone) lines as the chosen button.
        string number = NumberIn(host.Screen().Split('\n').Where(l => l.TrimEnd().EndsWith("] Wall(Clone)")).ElementAt(wall));
        Assert.True(host.Command(number));
        Assert.Contains(text, host.Screen());
        Assert.DoesNotContain("You read", host.Screen());
        host.Command("wait 2");
        Assert.True(host.Command(number));
        // The name is cut from index 4 up to the colon, so with the colon at index 12 the name is
        // characters 4 through 11.
        Assert.Contains("You read the " + text.Substring(4, text.IndexOf(':') - 4) + ",", host.Screen());
    }

    [Fact]
    public void HoveringAnOptionShowsItsChecksOnTheGems()
    {
        GameHost host = Reach("story_crossing");
        GemUI earth = GameObject.Find("EARTHGem").GetComponent<GemUI>();
        GemUI fire = GameObject.Find("FIREGem").GetComponent<GemUI>();
        float shown = 0f;
        // The loop's increment also waits 0.1 seconds, so the sigil's alpha is polled up to 40
        // times, about four seconds, until it shows.
        for (int i = 0; i < 40 && shown == 0f; i++, host.Wait(0.1f)) shown = earth.requirementDisplaySigil.GetComponent<Renderer>().material.color.a;
        Assert.True(shown > 0f);
        Click(host, "Continue");
        // After Continue, the option must appear exactly once, not once per redraw.
        Assert.Equal(1, Lines(host, "Follow the glint."));

        host.Command("hover " + NumberOf(host, "Climb the burning ridge."));
        host.Command("wait 0.5");
        Assert.True(fire.requirementDisplaySigil.GetComponent<Renderer>().material.color.a > 0f);
        // The hovered option's FIRE check sets the sigil material's _Level float, compared here to
        // three decimal places.
        Assert.Equal(0.7f, fire.requirementDisplaySigil.GetComponent<Renderer>().material.GetFloat("_Level"), 3);

        // FIRE 30 is above the player's grade and fails; EARTH 1 is below a grade of 10 and passes.
        PlayerAttributes.Instance.SetAttribute("EARTH", 10f);
        host.Command("hover " + NumberOf(host, "Walk the stone path."));
        host.Command("wait 0.5");
        // Only RGB is compared, because the sigil's alpha changes while it fades.
        Assert.Equal(Rgb(fire.failColor), Rgb(fire.requirementDisplaySigil.GetComponent<Renderer>().material.color));
        Assert.Equal(Rgb(earth.successColor), Rgb(earth.requirementDisplaySigil.GetComponent<Renderer>().material.color));
        // This check keeps the two colour assertions from passing on one shared colour.
        Assert.NotEqual(Rgb(fire.failColor), Rgb(earth.successColor));
    }

    /// <summary>
    /// Alpha is dropped so colours compare by hue alone.
    /// </summary>
    static Vector3 Rgb(Color c) { return new Vector3(c.r, c.g, c.b); }

    [Fact]
    public void TheEndSigilEndsTheTaleAndTheForestRemembersItInANewGame()
    {
        GameHost host = Reach("story_end");
        // Reaching the end sets the global completion flag as the event loads.
        Assert.Equal(1f, GlobalAttributes.Instance.GetAttribute("ACT_1_COMPLETE"));
        Message sigil = Messages().Single(m => m.messageType.image_path == "UI/continue_sigil");
        EngineHost.Click(sigil.gameObject);
        host.Settle();
        // Clicking the end sigil returns to the main menu and clears IN_GAME.
        Assert.Contains("[1] NewGame: New Game", host.Screen());
        Assert.Equal(0f, PlayerAttributes.Instance.GetAttribute("IN_GAME"));

        // The global flag outlives the ended game, so a new run that overwrites the save hears the
        // cedar's line for a second life.
        host = Run();
        Click(host, "New Game");
        Click(host, "Yes");
        Click(host, "Listen to the old cedar.");
        Assert.Contains("\"I have told you this tale before, in another life.\"", host.Screen());
    }

    [Fact]
    public void TheEndCanGoBackToTheSavedWalls()
    {
        GameHost host = Reach("story_history");
        // The walls were saved by visiting the history event first, which gives the end event a
        // state to return to.
        EventChanger.Instance.LoadNewEvent("story_end", "fade");
        host.Settle();
        Click(host, "Return to the stone walls.");
        Assert.Contains("Three walls of carved stone rise before you.", host.Screen());
        Assert.Contains("Wall(Clone)", host.Screen());

        EventChanger.Instance.LoadNewEvent("story_end", "fade");
        host.Settle();
        Click(host, "Listen once more.");
        Assert.Contains("The cedar falls silent.", host.Screen());
        // Listening once more keeps the player at the end, and the save's CURRENT_STATE records
        // story_end as its last location.
        Assert.Equal("story_end", SaveAndLoad.currentSave.gameStates["CURRENT_STATE"].lastLocation);
    }

    [Fact]
    public void ABareKeyRevealsItsOptionWithoutTakingAnotherMessage()
    {
        GameHost host = Reach("story_answer_wrong");
        EventActor actor = new EventActor();
        actor.event_body = "The grass is tall.";
        // The event is built in code: one visible option, then two options hidden behind an
        // appearance group that needs NEVER at 1.
        EventOption seen = new EventOption("Walk on.", new[] { new EventDestination("story_den", "fade", 0, new EventOptionStatDependence[0], new EventOptionStatInfluence[0], new FXEffect[0]) }, new EventOptionAppearanceGroup[0]);
        // The hidden option's fourth argument is a bracketed key, so the option has no hint text
        // of its own.
        EventOption bare = new EventOption("Dig.", seen.option_destinations, new[] { new EventOptionAppearanceGroup(new[] { new EventOptionStatDependence("NEVER", 1f) }) }, "[dig]");
        EventOption teased = new EventOption("Sniff.", seen.option_destinations, bare.option_appear_dependence, "Something smells.");
        actor.options = new[] { seen, bare, teased };
        EventChanger.Instance.LoadEventIntoUI(actor, "fade");
        host.Settle();
        // The hidden-option message reveals the teased option's hint text.
        Click(host, "There is a hidden option.");
        Assert.Contains("Something smells.", host.Screen());

        // Activating the key reveals "Dig." among the options without removing the hint already
        // shown.
        EventChanger.Instance.ActivateOption("dig");
        host.Settle();
        Assert.Contains("Something smells.", host.Screen());
        // The revealed option is listed once.
        Assert.Equal(1, Lines(host, "Dig."));
    }

    [Fact]
    public void NoFriendshipStrengthMeansNoFriendsToShareABlow()
    {
        GameHost host = Reach("story_den");
        PlayerAttributes.Instance.SetAttribute("FRIENDSHIP_TOTAL", 10f);
        PlayerAttributes.Instance.SetAttribute("FRIENDSHIP_SHARING", 1f);
        // Total and sharing are both set, yet the derived friend count stays 0.
        Assert.Equal(0f, PlayerAttributes.Instance.GetAttribute("FRIENDSHIP_DERIVED_FRIENDS"));
        PlayerAttributes.Instance.SetAttribute("DAMAGE", 6f);
        host.Command("wait 0.5");
        // With no friends to share it, the whole blow of 6 lands on health, and the friendship
        // total is left unchanged.
        Assert.Equal(15f, PlayerAttributes.Instance.GetAttribute("HEALTH"));
        Assert.Equal(10f, PlayerAttributes.Instance.GetAttribute("FRIENDSHIP_TOTAL"));
    }

    [Fact]
    public void ASecondGlobalAttributesLeavesTheFirstInPlace()
    {
        Run();
        GlobalAttributes first = GlobalAttributes.Instance;
        first.SetAttribute("TALE_TOLD", 1f);
        // A second component added on a new object leaves the existing instance in place, along
        // with its stored values.
        new GameObject("Copy").AddComponent<GlobalAttributes>();
        Assert.Same(first, GlobalAttributes.Instance);
        Assert.Equal(1f, GlobalAttributes.Instance.GetAttribute("TALE_TOLD"));
    }

    [Fact]
    public void AMessageWithALoneLessThanSignIsStillSet()
    {
        GameHost host = Run();
        Click(host, "New Game");
        // A lone "<" that opens no tag must not stop the message from being set.
        MessageManager.Instance.AddMessage(new MessageManager.MessageType("The stag stands < 3 paces away."));
        Assert.Contains("The stag stands", host.Screen());
    }

    [Fact]
    public void GibberishWithNoTimeLeavesItsWordsAndTheGameRunning()
    {
        GameHost host = Run();
        Click(host, "New Game");
        MessageManager.Instance.AddMessage(new MessageManager.MessageType("The stone hums <gibberish xyz 0>old words</gibberish>."));
        // The wait runs beside the test, which would otherwise hang with the game.
        System.Threading.Thread wait = new System.Threading.Thread(() => host.Command("wait 0.5")) { IsBackground = true };
        // The thread is a background thread, so if the wait hangs it cannot keep the test process
        // alive.
        wait.Start();
        // Join gives the wait ten seconds, and a false result means the game hung.
        Assert.True(wait.Join(10000));
        // A gibberish tag with a time of 0 leaves its inner words in place, with the tags removed.
        Assert.Contains("The stone hums old words.", host.Screen());
    }
}
