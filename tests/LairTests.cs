/*
 * Drives the lair through GameHost, starting from a new game. Helpers reach it from the valley by
 * the den option, some of them digging up treasures or opening the stat distribution on the way.
 * The tests then click screen lines by their text and send click, wait and look commands. They set
 * PlayerAttributes or GlobalAttributes directly to reach states the story would be slow to build.
 * Such a set comes before the click or menu opening whose screen it should change, because the
 * checks read the screen that follows, along with attributes, the save's game states and scene
 * objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The lair: entered from the story, its greeting and messages, its buttons, menus and the stat distribution.</summary>
public class LairTests : HostTest
{
    /// <summary>
    /// Also used by HuntTests to set out from the lair. It returns the host at the lair's first
    /// screen.
    /// </summary>
    internal static GameHost EnterLair()
    {
        GameHost host = InTheValley();
        Click(host, "Make the dry den your lair.");
        return host;
    }

    /// <summary>Digs up the den's treasures and collects their pop-ups.</summary>
    static GameHost EnterLairWithTreasures()
    {
        GameHost host = EnterLair();
        Click(host, "TREASURE");
        // The number of pop-ups is not fixed, so the loop clicks TreasureGain by name until none
        // is left on the screen.
        Click(host, "Dig through the loose earth at the back.");
        while (host.Screen().Contains("TreasureGain")) host.Command("click TreasureGain");
        Click(host, "Turn back to the den.");
        return host;
    }

    /// <summary>
    /// Sends raw host commands and asserts that each one succeeds. The command is the assert's
    /// message, so a failure names the command that failed.
    /// </summary>
    static void Do(GameHost host, params string[] commands)
    {
        foreach (string command in commands) Assert.True(host.Command(command), command);
    }

    [Fact]
    public void TheStoryLeadsToTheLairWhichSavesGreetsAndWarns()
    {
        GameHost host = EnterLair();
        string screen = host.Screen();
        Assert.Contains("Morning light reaches into the den.", screen);
        Assert.Contains("Exit: EXIT", screen);
        // Entering the lair saves: the current state and the restore point both record LairUI as
        // the last location.
        Assert.Equal("LairUI", SaveAndLoad.currentSave.gameStates["CURRENT_STATE"].lastLocation);
        Assert.Equal("LairUI", SaveAndLoad.currentSave.gameStates["RESTORE_POINT"].lastLocation);
        // The greeting shows first, and the hunger warning follows after Continue.
        Click(host, "Continue");
        Assert.Contains("Your belly gnaws at you.", host.Screen());

        // A new host on the same save folder loads back into the lair greeting, so the save
        // written on entry is the one that is loaded.
        host.Command("quit");
        host = Run();
        Click(host, "Load Game");
        Assert.Contains("Morning light reaches into the den.", host.Screen());
    }

    [Fact]
    public void RestLeadsToSleep()
    {
        GameHost host = EnterLair();
        Click(host, "REST");
        Assert.Contains("You curl up in the dry hollow", host.Screen());
        Assert.Contains("Sleep until the next sun.", host.Screen());
    }

    [Fact]
    public void TheExitsTimedEventWinsOverThePlainExit()
    {
        GameHost host = EnterLair();
        // With TIME at 1 the timed event shows on EXIT. Back in the den, a second EXIT shows the
        // plain exit text.
        PlayerAttributes.Instance.SetAttribute("TIME", 1f);
        Click(host, "EXIT");
        Assert.Contains("a long shadow falls across the entrance", host.Screen());
        Click(host, "Back away into the den.");
        Assert.Contains("Morning light reaches into the den.", host.Screen());

        Click(host, "EXIT");
        Assert.Contains("The Cedar Vale lies below the ridge", host.Screen());
    }

    [Fact]
    public void TreasuresAreEarnedListedWithTheirDetailsResearchedAndUsed()
    {
        GameHost host = EnterLairWithTreasures();
        // Three shins count in the player's attributes, while the Bezoar's collection is recorded
        // in GlobalAttributes.
        Assert.Equal(3f, PlayerAttributes.Instance.GetAttribute("TREASURE_SHIN"));
        Assert.Equal(1f, GlobalAttributes.Instance.GetAttribute("TREASURE_COLLECTED_BEZOAR"));

        Do(host, "click Menu", "click TreasureHolder(Clone)");
        Assert.Contains("A small bright thing", host.Screen());
        // The menu lists one TreasureHolder row per treasure kind, and three rows are expected.
        Assert.Equal(3, host.Screen().Split('\n').Count(l => l.Contains("TreasureHolder(Clone)")));
        host.Command("click CloseMenu");

        Click(host, "TREASURE");
        Click(host, "Spend a Sun studying the Bezoar.");
        // A Sun spent studying the Bezoar raises RAW_WATER to 1.
        Assert.Equal(1f, PlayerAttributes.Instance.GetAttribute("RAW_WATER"));

        // Poison is set before the menu opens, so the menu built next sees it.
        PlayerAttributes.Instance.SetAttribute("POISONED", 1f);
        Do(host, "click Menu");
        // The second TreasureHolder row is the Bezoar's, in the order this menu lists them.
        string bezoar = host.Screen().Split('\n').Where(l => l.Contains("TreasureHolder(Clone)")).ElementAt(1);
        Do(host, NumberIn(bezoar));
        Assert.Contains("It draws poison out of the blood.", host.Screen());
        Click(host, "Use");
        Assert.Contains("You swallow the bitter stone.", host.Screen());
        // Using the Bezoar consumes it, so HasTreasure gives 0.
        Assert.Equal(0f, TreasureManager.Instance.HasTreasure("BEZOAR"));
    }

    [Fact]
    public void TheDaysEndAppliesTheDailyCostAndMovesTheDial()
    {
        GameHost host = EnterLairWithTreasures();
        // With the warm stone marked researched, one night ends with ENERGY 5 above its value
        // before REST.
        PlayerAttributes.Instance.SetAttribute("TREASURE_RESEARCHED_WARM_STONE", 1f);
        float energy = PlayerAttributes.Instance.GetAttribute("ENERGY");
        Click(host, "REST");
        Click(host, "Sleep until the next sun.");
        Assert.Contains("Morning light reaches into the den.", host.Screen());
        Assert.Equal(energy + 5f, PlayerAttributes.Instance.GetAttribute("ENERGY"));
        Material shadow = GameObject.Find("SunDial").GetComponent<SunDialBase>().shadowObject.GetComponent<SpriteRenderer>().material;
        // The dial's shadow material reads 0.1, compared to three decimal places.
        Assert.Equal(0.1f, shadow.GetFloat("_Value"), 3);
    }

    [Fact]
    public void TheKnowledgeTabShowsThePreyItsMasteryAllows()
    {
        GameHost host = EnterLair();
        Do(host, "click Menu", "click KnowledgeTab");
        Assert.Contains("A nimble climber", host.Screen());
        Assert.Contains("You know little of this creature yet.", host.Screen());

        // Mastery 5 unlocks more of the entry. DisplayByID redraws it with the new mastery, and
        // look reads the screen again.
        PlayerAttributes.Instance.SetAttribute("REEDHOPPER_MASTERY", 5f);
        Assert.True(KnowledgeManager.Instance.GetComponent<MiddleManager>().DisplayByID("reedhopper"));
        Do(host, "look");
        Assert.Contains("It tires in deep water", host.Screen());
    }

    [Fact]
    public void AnAbilityIsUsedFromItsRow()
    {
        GameHost host = EnterLair();
        PlayerAttributes.Instance.SetAttribute("ENERGY", 20f);
        Do(host, "click Menu", "click AbilitiesTab");
        // Two ability lists are empty, each shown as its own None yet line.
        Assert.Equal(2, host.Screen().Split('\n').Count(l => l.StartsWith("[") && l.EndsWith("None yet.")));
        Click(host, "Kindle");
        Assert.Contains("Stoke the fire of your Core.", host.Screen());
        // Below the Body's full health, which HealthManager keeps as the cap.
        PlayerAttributes.Instance.SetAttribute("HEALTH", 1f);
        float health = PlayerAttributes.Instance.GetAttribute("HEALTH");
        Click(host, "Use");
        // Kindle costs 5 energy, taking ENERGY from 20 to 15, and it raises HEALTH from the 1 set
        // above.
        Assert.Equal(15f, PlayerAttributes.Instance.GetAttribute("ENERGY"));
        Assert.True(PlayerAttributes.Instance.GetAttribute("HEALTH") > health);
    }

    [Fact]
    public void AnAbilityGainedWhereNoneWasTakesClicks()
    {
        GameHost host = EnterLair();
        // The tab is opened once before WATER and ENERGY rise and opened again after, so Flowing
        // Strike must appear on a tab that was first built without it.
        Do(host, "click Menu", "click AbilitiesTab", "click TarotTab");
        PlayerAttributes.Instance.SetAttribute("WATER", 20f);
        PlayerAttributes.Instance.SetAttribute("ENERGY", 20f);
        Do(host, "click AbilitiesTab");
        Click(host, "Flowing Strike");
        Assert.Contains("Move like Water around your foe's guard", host.Screen());
        Click(host, "Intuition");
        Click(host, "Use");
        Assert.Equal(1f, PlayerAttributes.Instance.GetAttribute("TEMP_USED_INTUITION"));
    }

    [Fact]
    public void MoreAbilitiesOfAnElementThanItsListHasRowsFillTheRowsWithoutFailing()
    {
        GameHost host = EnterLair();
        Ability rend = AbilityManager.Instance.GetAbilityById("STANDARD_ATK");
        // Fourteen extra copies of STANDARD_ATK give one element more abilities than its list has
        // rows. Opening the tab must log no exception.
        AbilityManager.Instance.abilities = AbilityManager.Instance.abilities.Concat(Enumerable.Repeat(rend, 14)).ToArray();
        Assert.Empty(Logged(() => Do(host, "click Menu", "click AbilitiesTab"), LogType.Exception));
    }

    [Fact]
    public void TheStatusTabTellsEachElementsGradeAndClosingPopsUpTheLairMessages()
    {
        GameHost host = EnterLair();
        PlayerAttributes.Instance.SetAttribute("FIRE", 25f);
        Do(host, "click Menu", "click StatusTab");
        // FIRE at 25 reads as the second grade, while AIR at its starting value has no grade.
        Assert.Contains("You have achieved the second grade of mastery in the fire element.", host.Screen());
        Assert.Contains("You have not yet reached any grade of mastery in the air element.", host.Screen());


        // With ENERGY at 20, closing the menu raises no hunger message. At 5, closing it does.
        PlayerAttributes.Instance.SetAttribute("ENERGY", 20f);
        Do(host, "click CloseMenu");
        Assert.DoesNotContain("Your belly gnaws at you.", host.Screen());
        PlayerAttributes.Instance.SetAttribute("ENERGY", 5f);
        Do(host, "click Menu", "click CloseMenu");
        Assert.Contains("Your belly gnaws at you.", host.Screen());
    }

    [Fact]
    public void TheTarotTabCyclesThroughTheCardsAndOpensWithNone()
    {
        GameHost host = EnterLair();
        TarotManager.Instance.cards[1].hint = "";
        Do(host, "click Menu", "click TarotTab");
        Assert.DoesNotContain("painted card", host.Screen());

        GlobalAttributes.Instance.SetAttribute("TAROT_SUN", 1f);
        TarotManager.Instance.cards[1].hint = "Seen only by those who hunt at night.";
        // Switching to Status and back rebuilds the tarot tab, so it sees the card that TAROT_SUN
        // now grants.
        Do(host, "click StatusTab", "click TarotTab");
        Assert.Contains("A painted card, warm to the touch.", host.Screen());
        Click(host, "Next");
        Assert.Contains("Seen only by those who hunt at night.", host.Screen());
    }

    [Fact]
    public void TheStatDistributionSpendsItsPointsOnTheElementsAsTheyAreAndTheLairShowsTheGradeGained()
    {
        GameHost host = EnterLair();
        PlayerAttributes.Instance.SetAttribute("FIRE", 15f);
        float water = PlayerAttributes.Instance.GetAttribute("WATER");
        PlayerAttributes.Instance.SetAttribute("ENERGY", 7f);
        Click(host, "REST");
        Click(host, "Meditate on the Four Elements.");
        Assert.Contains("Give your strength to the Four Elements.", host.Screen());
        // Seven energy shows as three points to give. Finishing with them unspent asks to confirm,
        // and No returns to the distribution.
        Assert.Contains("You have 7 energy", host.Screen());
        Click(host, "Finish");
        Assert.Contains("You still have 3 points to give.", host.Screen());
        Click(host, "No");
        Assert.Empty(Logged(() => Do(host, "click FIREUp", "click FIREUp", "click WATERUp", "wait 1"), LogType.Exception));
        // The three points go two to FIRE, from 15 to 17, and one to WATER. The spent pool then
        // removes the raise buttons.
        Assert.Equal(17f, PlayerAttributes.Instance.GetAttribute("FIRE"));
        Assert.Equal(water + 1f, PlayerAttributes.Instance.GetAttribute("WATER"));
        Assert.DoesNotContain("FIREUp", host.Screen());
        Click(host, "Finish");
        // Back in the den, the grade that the Fire reached shows.
        Assert.Contains("Morning light reaches into the den.", host.Screen());
        // FIRE at 17 reaches the first grade, which the den shows and GRADEUP_FIRE records.
        Assert.Contains("You have achieved the first grade of mastery in the Fire element.", host.Screen());
        Assert.Equal(1f, PlayerAttributes.Instance.GetAttribute("GRADEUP_FIRE"));
    }

    [Fact]
    public void EscapeClosesTheSettingsThatTheButtonOpened()
    {
        GameHost host = Run();
        Click(host, "Settings");
        Assert.Contains("White text", host.Screen());
        Do(host, "key Escape");
        Assert.DoesNotContain("White text", host.Screen());
    }

    static GameHost EnterStatDistribution()
    {
        GameHost host = EnterLair();
        Click(host, "REST");
        Click(host, "Meditate on the Four Elements.");
        return host;
    }

    [Fact]
    public void AStatWithoutAGemStillLetsTheDistributionFinish()
    {
        GameHost host = EnterStatDistribution();
        // Changing the element text leaves the AIR stat without a gem that matches it, and the
        // distribution must still finish.
        GameObject.Find("AIR").GetComponent<StatDistributionGem>().element = "Air";
        Do(host, "click AIRUp", "click AIRUp", "click AIRUp", "wait 1");
        Click(host, "Finish");
        Assert.Contains("Morning light reaches into the den.", host.Screen());
    }

    [Fact]
    public void QuickRaisesSpendOnlyThePoolAndTheDistributionStillFinishes()
    {
        GameHost host = EnterStatDistribution();
        float earth = PlayerAttributes.Instance.GetAttribute("EARTH");
        StatDistributionHandler handler = GameObject.Find("EARTH").GetComponentInParent<StatDistributionHandler>();
        // Four direct raises are made against a pool of three points. EARTH rises by 3, and the
        // fourth raise spends nothing.
        for (int i = 0; i < 4; i++) handler.IncreaseStat("EARTH");
        Do(host, "wait 1");
        Assert.Equal(earth + 3f, PlayerAttributes.Instance.GetAttribute("EARTH"));
        Click(host, "Finish");
        Assert.Contains("Morning light reaches into the den.", host.Screen());
    }

    [Fact]
    public void TheDiamondStopsPulsingOnceThePointsAreSpent()
    {
        GameHost host = EnterStatDistribution();
        // The wait between the first click and the last two gives the first raise time to run
        // before the other two are sent in a row.
        Do(host, "click EARTHUp", "wait 0.5", "click EARTHUp", "click EARTHUp");
        AlphaPulse[] glows = GameObject.Find("Diamond").GetComponentsInChildren<AlphaPulse>();
        for (int i = 0; i < 30; i++)
        {
            Do(host, "wait 0.1");
            // At each of 30 checks, 0.1 apart, every pulse in the Diamond is fully faded.
            Assert.All(glows, g => Assert.True(g.sp.color.a < 0.01f));
        }
    }

    [Fact]
    public void TheLairWarnsOfAnEmptyCoreOnceAndWakesTheReawakened()
    {
        GameHost host = InTheValley();
        // The lock is set before the den is entered. Entering shows the empty-Core warning and
        // clears the lock, so the warning comes only once.
        PlayerAttributes.Instance.SetAttribute("ENERGY_DEATH_LOCK", 1f);
        Click(host, "Make the dry den your lair.");
        Assert.Contains("Your Core is empty, and the Void calls.", host.Screen());
        Assert.Equal(0f, PlayerAttributes.Instance.GetAttribute("ENERGY_DEATH_LOCK"));

        PlayerAttributes.Instance.SetAttribute("REAWAKENING", 1f);
        Click(host, "TREASURE");
        Click(host, "Turn back to the den.");
        // On the way back to the den, REAWAKENING brings the waking text instead of the warning,
        // and it is cleared as well.
        Assert.Contains("Your legs give way beneath you", host.Screen());
        Assert.DoesNotContain("Your Core is empty", host.Screen());
        Assert.Equal(0f, PlayerAttributes.Instance.GetAttribute("REAWAKENING"));
    }
}
