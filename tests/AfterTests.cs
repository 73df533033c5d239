/*
 * Each test plays the game through a GameHost the way a player would. It clicks options by their
 * text, lets simulated seconds pass with Wait or "wait" commands, and checks the screen dump and
 * the attribute singletons. ToTheTrail builds on InTheValley, and AKillAndItsResults and
 * ToANewLife build on ToTheTrail, so the tests share one route in and branch off at the hunt, the
 * death or the results. Some tests set attributes directly to force a state before the next click,
 * such as a mastery count, a treasure or a reawakening flag. The clicks must follow the screens in
 * the order a player meets them.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>After the hunt and after death: results, mastery, the merit screen, the awakening, the new life, tarot cards.</summary>
public class AfterTests : HostTest
{
    /// <summary>New Game, then the valley's trail to the treetail and the stonehide.</summary>
    static GameHost ToTheTrail()
    {
        GameHost host = InTheValley();
        // This is the valley option that leads to both the treetail and the stonehide, which the
        // callers choose between.
        Click(host, "Follow the deer's trail.");
        return host;
    }

    /// <summary>A kill and its results, on to the way back.</summary>
    static GameHost AKillAndItsResults()
    {
        GameHost host = ToTheTrail();
        Click(host, "Run the treetail down.");
        Click(host, "Continue");
        Click(host, "Continue");
        Click(host, "Look back on the hunt.");
        // Six seconds lets the results screen run on, as the won-hunt test does, before its
        // Continue leads to the way back.
        host.Wait(6f);
        Click(host, "Continue");
        return host;
    }

    [Fact]
    public void AWonHuntShowsItsStatGainsMasteryAndResultsWithAGradeUp()
    {
        GameHost host = ToTheTrail();
        Click(host, "Run the treetail down.");
        Click(host, "Continue");
        // The Essence's +10 Fire on the continue reads as a gain of 10, not 20.
        Assert.Contains("Your Fire grows a little.", host.Screen());
        Click(host, "Continue");
        Assert.Contains("You understand the ways of the Treetail a little better.", host.Screen());

        Click(host, "Look back on the hunt.");
        string screen = host.Screen();
        Assert.Contains("The hunt is over.", screen);
        Assert.Contains("You have achieved the first grade of mastery in the Fire element.", screen);
        Assert.Contains("Power Strike", screen);
        // The grade-up is recorded as a player attribute as well as shown, and the kill count for
        // the prey id rises to 1.
        Assert.Equal(1f, PlayerAttributes.Instance.GetAttribute("GRADEUP_FIRE"));
        Assert.Equal(1, PreyEnvironmentManager.Instance.GetPreyKills("TREETAIL"));

        host.Wait(6f);
        // After six simulated seconds the mastery message has left the screen, so the Continue
        // that follows reaches the way back.
        Assert.DoesNotContain("grade of mastery", host.Screen());
        Click(host, "Continue");
        Assert.Contains("You carry what is left of the kill back along the trail.", host.Screen());
    }

    [Fact]
    public void TheFireSigilFillsToTheFireJustGained()
    {
        GameHost host = ToTheTrail();
        Click(host, "Run the treetail down.");
        Click(host, "Continue");
        // The sigil's shader _Level is one minus the fire fraction of 100. For example, RAW_FIRE
        // 30 gives 0.7. The comparison holds to 3 decimal places.
        float level = 1f - PlayerAttributes.Instance.GetAttribute("RAW_FIRE") / 100f;
        Assert.Equal(level, PlayerGainStat_Holder.Instance.fire_sigil.GetComponent<Renderer>().material.GetFloat("_Level"), 3);
    }

    [Fact]
    public void AFightWonLeadsToTheResultsAndBackToTheValley()
    {
        // CombatTests.Fight reaches the fight with the treetail, and one Power Strike ends it
        // there.
        GameHost host = CombatTests.Fight("Drop on the treetail.");
        CombatTests.Use(host, "FIRE", "Power Strike");
        Click(host, "Continue");
        Click(host, "Look back on the hunt.");
        Assert.Contains("The hunt is over.", host.Screen());
        Assert.Equal(1, PreyEnvironmentManager.Instance.GetPreyKills("TREETAIL"));
        // Four seconds on the results screen comes before the Continue that returns to the valley.
        host.Wait(4f);
        Click(host, "Continue");
        Assert.Contains("The valley floor is soft with moss.", host.Screen());
    }

    [Fact]
    public void APreySlainInTheAmbushLeadsToTheResultsAndBackToTheHuntingGround()
    {
        GameHost host = LairTests.EnterLair();
        Click(host, "EXIT");
        Click(host, "The Valley Floor");
        Click(host, "The Cedar Forest");
        // The prey starts at striking distance, and the strike is strong enough to slay it.
        PlayerAttributes.Instance.SetAttribute("TEMP_FORCED_DISTANCE", 1f);
        PlayerAttributes.Instance.SetAttribute("FIRE", 12f);
        PlayerAttributes.Instance.SetAttribute("TREETAIL_MASTERY", 3f);
        // The option's text names the prey the hunting ground chose, read back from
        // TEMP_BASE_PREY, so the test clicks whichever scent was rolled.
        Click(host, "The familiar scent of " + PlayerAttributes.Instance.GetAttributeString("TEMP_BASE_PREY") + ".");
        while (host.Screen().Contains("] Button: Continue")) Click(host, "Continue");
        while (PlayerAttributes.Instance.GetAttribute("TEMP_PREY_ATTENTIVE") == 1) host.Command("wait 0.2");
        Click(host, "Strike!");
        // Single also asserts that exactly one AmbushQTE is in the scene.
        AmbushQTE qte = Object.FindObjectsOfType(typeof(AmbushQTE)).Cast<AmbushQTE>().Single();
        while (!qte.strike) host.Command("wait 0.05");
        host.Command("press");
        host.Command("wait 3");
        Assert.Contains("You strike true", host.Screen());
        Click(host, "Continue");
        Assert.Contains("Its Essence flows into you as you feed.", host.Screen());
        host.Command("wait 1");
        Click(host, "Continue");
        Assert.Contains("You understand the ways of the Treetail a little better.", host.Screen());

        // The event's end: the continue sigil, an option without text.
        Click(host, "UI_Message(Clone)");
        Assert.Contains("The hunt is over.", host.Screen());
        // Once the results show, no object tagged Prey is left in the scene.
        Assert.Empty(GameObject.FindGameObjectsWithTag("Prey"));
        Assert.Equal(1, PreyEnvironmentManager.Instance.GetPreyKills("TREETAIL"));
        host.Wait(4f);
        Click(host, "Continue");
        Assert.Contains("Scents drift between the trees. Which will you follow?", host.Screen());
    }

    [Fact]
    public void ACompletedMasteryPlaysItsPoemAndGivesItsRewardOnce()
    {
        GameHost host = ToTheTrail();
        // Three hunts of the treetail before this one, as the hunt counts them.
        PlayerAttributes.Instance.SetAttribute("TREETAIL_MASTERY", 15f);
        float air = PlayerAttributes.Instance.GetAttribute("AIR");
        Click(host, "Run the treetail down.");
        Click(host, "Continue");
        Click(host, "Continue");
        Assert.Contains("You understand the ways of the Treetail a little better.", host.Screen());
        Click(host, "Look back on the hunt.");
        host.Wait(6f);
        Click(host, "Continue");
        Assert.Contains("Now you run faster.", host.Screen());
        // The completed mastery's reward is one point of AIR, and the mastery value is set to 100.
        Assert.Equal(air + 1f, PlayerAttributes.Instance.GetAttribute("AIR"));
        Assert.Equal(100f, PlayerAttributes.Instance.GetAttribute("TREETAIL_MASTERY"));

        // The two presses with waits play through the poem to the way back. AIR is checked again
        // afterwards so that a second reward would show up.
        host.Command("press");
        host.Wait(2f);
        host.Command("press");
        host.Wait(3f);
        Assert.Contains("You carry what is left of the kill back along the trail.", host.Screen());
        Assert.Equal(air + 1f, PlayerAttributes.Instance.GetAttribute("AIR"));
    }

    [Fact]
    public void ALostFightLeadsThroughTheMeritScreenAndTheAwakeningToANewLife()
    {
        GameHost host = ToTheTrail();
        // With the health gone, HealthManager takes the charge's Death option itself.
        Click(host, "Stand against the stonehide.");
        Click(host, "Look back on your life.");
        string screen = host.Screen();
        Assert.Contains("The Silence Reclaims You", screen);
        Assert.Contains("You never tasted the Essence of a kill.", screen);
        Assert.Contains("You have achieved no grade of Mastery in the Fire Element.", screen);
        // A death on the trail in the first life leaves no save file at the default path under the
        // test's save folder.
        Assert.False(File.Exists(saves + SaveAndLoad.DEFAULT_SAVE_PATH));

        Click(host, "Continue");
        // Counts the dump lines that are exactly "(life)". The awakening shows three of them.
        Assert.Equal(3, host.Screen().Split('\n').Count(l => l == "(life)"));
        host.Wait(10f);
        // After the awakening's ten seconds LIVES reads 2.
        Assert.Equal(2f, PlayerAttributes.Instance.GetAttribute("LIVES"));
        Assert.Contains("Another life waits for you. Where will you wake?", host.Screen());

        Click(host, "Wake by the river, among the reeds.");
        Click(host, "Yes");
        Assert.Contains("Choose what to carry into your new life. You have 0 points to spend.", host.Screen());
        // The river wake gives WATER 2 before any treasure is picked, and with nothing collected
        // the pool is 0.
        Assert.Equal(2f, PlayerAttributes.Instance.GetAttribute("WATER"));
        Click(host, "Finish");
        Assert.Contains("You wake in the hollow of an old cedar.", host.Screen());
    }

    [Fact]
    public void TheLairsReawakeningLosesALifeAndRestoresTheLairsSave()
    {
        GameHost host = InTheValley();
        // What a story's narrow escape sets before the den.
        PlayerAttributes.Instance.SetAttribute("REAWAKENING", 1f);
        Click(host, "Make the dry den your lair.");
        Assert.Contains("Your legs give way beneath you", host.Screen());
        Click(host, "Look back on your life.");
        // Unlike the death on the trail, the lair's reawakening keeps the save file at the default
        // path.
        Assert.True(File.Exists(saves + SaveAndLoad.DEFAULT_SAVE_PATH));
        Click(host, "Continue");
        Assert.Contains("draws you back to where you last slept", host.Screen());
        host.Wait(10f);
        Assert.Equal(2f, PlayerAttributes.Instance.GetAttribute("LIVES"));
        // The reawakening flag is cleared to 0, and the screen offers REST, back at the lair.
        Assert.Equal(0f, PlayerAttributes.Instance.GetAttribute("REAWAKENING"));
        Assert.Contains("REST", host.Screen());
    }

    /// <summary>A death on the trail, through the merit screen and the awakening to the new life select.</summary>
    static GameHost ToANewLife()
    {
        GameHost host = ToTheTrail();
        // With the health gone, HealthManager takes the charge's Death option itself.
        Click(host, "Stand against the stonehide.");
        Click(host, "Look back on your life.");
        Click(host, "Continue");
        host.Wait(10f);
        return host;
    }

    [Fact]
    public void ANewLifeKeepsTheTreasuresPickedAndFinishesAtASpentPool()
    {
        // Treasures collected in earlier lives.
        GameHost host = Run();
        // Three treasures marked collected make the pool of 3 the new life offers. A global
        // attribute set after Run() still holds through the run ToANewLife starts.
        foreach (string id in new[] { "SHIN", "BEZOAR", "WARM_STONE" }) GlobalAttributes.Instance.SetAttribute("TREASURE_COLLECTED_" + id, 2f);
        host = ToANewLife();
        Click(host, "Wake in the hollow of the old cedar.");
        Click(host, "Yes");
        Assert.Contains("You have 3 points to spend.", host.Screen());
        Click(host, "Finish");
        // Finishing with points left asks first. No keeps the selection screen open.
        Assert.Contains("You still have 3 points to spend. Leave the rest behind?", host.Screen());
        Click(host, "No");

        // With the Bezoar's cost of 2, these two picks spend the pool of 3, so Finish goes on
        // without asking.
        Click(host, "Warm Stone");
        Click(host, "Bezoar");
        Click(host, "Finish");
        Assert.DoesNotContain("Leave the rest behind?", host.Screen());
        Assert.Equal(1f, PlayerAttributes.Instance.GetAttribute("TREASURE_WARM_STONE"));
        // While the gains play, the treasures are away with the controls.
        Assert.Contains("Warm Stone", host.Screen());
        // During the gains the treasure's own button line, "] WARM_STONE", is gone while its name
        // still shows.
        Assert.DoesNotContain("] WARM_STONE", host.Screen());
        Assert.DoesNotContain("You wake in the hollow", host.Screen());
        while (host.Screen().Contains("TreasureGain")) host.Command("click TreasureGain");
        Assert.Contains("You wake in the hollow of an old cedar.", host.Screen());
        Assert.Equal(1f, PlayerAttributes.Instance.GetAttribute("TREASURE_BEZOAR"));
    }

    [Fact]
    public void ANewLifeOffersNoTreasureDearerThanItsPool()
    {
        // One treasure collected: a pool of 1, and the Bezoar costs 2.
        GameHost host = Run();
        GlobalAttributes.Instance.SetAttribute("TREASURE_COLLECTED_BEZOAR", 2f);
        host = ToANewLife();
        Click(host, "Wake in the hollow of the old cedar.");
        Click(host, "Yes");
        Assert.Contains("You have 1 points to spend.", host.Screen());
        // "] BEZOAR" is the treasure's button line. It is absent because its cost of 2 is above
        // the pool of 1.
        Assert.DoesNotContain("] BEZOAR", host.Screen());
    }

    [Fact]
    public void ATarotCardFoundPopsUpOnceAndGivesItsBonusOnce()
    {
        GameHost host = AKillAndItsResults();
        float fire = PlayerAttributes.Instance.GetAttribute("FIRE");
        Click(host, "Continue");
        Assert.Contains("A painted card, warm to the touch.", host.Screen());
        // The card is recorded globally as 1, and its bonus of one Fire is added at once.
        Assert.Equal(1f, GlobalAttributes.Instance.GetAttribute("TAROT_SUN"));
        Assert.Equal(fire + 1f, PlayerAttributes.Instance.GetAttribute("FIRE"));

        Click(host, "The Sun");
        host.Wait(1.5f);
        Assert.DoesNotContain("A painted card", host.Screen());
        Click(host, "Go back to the valley.");
        // Leaving after the popup closes does not add the Fire bonus a second time.
        Assert.Equal(fire + 1f, PlayerAttributes.Instance.GetAttribute("FIRE"));
    }

    [Fact]
    public void ATarotCardSeenInAnEarlierLifeDoesNotPopUpNorHoldTheStory()
    {
        GameHost host = AKillAndItsResults();
        // A value of 2 marks the card as seen in an earlier life, so no popup opens and no effect
        // holds the story.
        GlobalAttributes.Instance.SetAttribute("TAROT_SUN", 2f);
        Click(host, "Continue");
        Assert.DoesNotContain("A painted card, warm to the touch.", host.Screen());
        Assert.Equal(0, FXManager.Instance.effectHolders);
        Click(host, "Go back to the valley.");
        Assert.Contains("The valley floor is soft with moss.", host.Screen());
    }

    [Fact]
    public void BrightThingsEndingReleaseOnlyTheirOwnHoldOnTheStory()
    {
        GameHost host = Run();
        Click(host, "New Game");
        PlayerAttributes.Instance.SetAttribute("TREASURE_WARM_STONE", 1f);
        PlayerAttributes.Instance.SetAttribute("TREASURE_SHIN", 1f);
        // Four seconds lets the ShinyGain effect finish while the Warm Stone's text is still up.
        host.Wait(4f);
        Assert.Null(GameObject.Find("ShinyGain"));
        Assert.Contains("A stone that stays warm long after the Sun has set.", host.Screen());
        // One hold is left after the ShinyGain object is gone, so the end of the ShinyGain
        // released only its own.
        Assert.Equal(1, FXManager.Instance.effectHolders);
    }

    [Fact]
    public void BrightThingsThatCloseFasterThanTheyAppearStillEnd()
    {
        GameHost host = Run();
        Click(host, "New Game");
        ShinyGainManager shiny = FXManager.Instance.StartEffect("ShinyGain", string.Empty, string.Empty).GetComponent<ShinyGainManager>();
        shiny.spawnStagger = 0.5f;
        shiny.amount = 10f;
        // Initialize is called after the stagger and amount are set, so it starts with them.
        shiny.Initialize();
        host.Wait(10f);
        Assert.Null(GameObject.Find("ShinyGain"));
        // After ten seconds the effect's object is gone and it holds nothing, even with a stagger
        // this long.
        Assert.Equal(0, FXManager.Instance.effectHolders);
    }

    [Fact]
    public void ASecondTarotManagerLeavesTheFirstInCharge()
    {
        Run();
        TarotManager first = TarotManager.Instance;
        new GameObject("Extra").AddComponent<TarotManager>();
        // Adding a second TarotManager leaves Instance pointing at the first one.
        Assert.Same(first, TarotManager.Instance);
    }
}
