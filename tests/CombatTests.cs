/*
 * Each test fights the prey through a GameHost, reached from New Game as a player would. Fight
 * walks to the clearing and runs an optional hook before the prey's option is clicked. This lets a
 * test set attributes such as TEMP_ADDENEMYABILITIES or COMBAT_ROUND_LIMIT before that click, and
 * then continues into the first round. Use plays one round by picking a category, stepping the
 * slide bar to the action and choosing it. Round adds the Continue that leads back to the
 * categories. Results are read from the screen dump, from player attributes like HEALTH and
 * TEMP_ENEMY_HEALTH, and from ActionManager's AI controller. Several comments trace the damage
 * numbers.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The fight with the prey in HuntingBaseCombat, reached from the story's trail as a player reaches it.</summary>
public class CombatTests : HostTest
{
    /// <summary>
    /// Shorthand for reading a numeric player attribute.
    /// </summary>
    static float Stat(string name) { return PlayerAttributes.Instance.GetAttribute(name); }

    /// <summary>From New Game along the valley's trail to the fight with the prey of the option, at its categories.</summary>
    internal static GameHost Fight(string option, Action beforeFight = null)
    {
        GameHost host = InTheValley();
        Click(host, "Follow the musk to the clearing.");
        // The hook runs after the clearing is reached and before the prey's option is clicked.
        if (beforeFight != null) beforeFight();
        Click(host, option);
        Click(host, "Continue");
        return host;
    }

    /// <summary>Picks the category, selects the action on the slide bar and chooses it; the round plays out.</summary>
    internal static void Use(GameHost host, string category, string action)
    {
        // The screen dump is the failure message, so a missing category shows what was on screen
        // instead.
        Assert.True(host.Screen().Contains("] " + category), host.Screen());
        Click(host, category);
        // Starts at index 1, the second ActionButton line in the dump, and feeds the number
        // NumberIn finds in each line to the host as a command. It stops once the slide bar names
        // the wanted action. If the buttons run out first, ElementAt throws.
        for (int i = 1; !host.Screen().Contains("ActionSlideBar: " + action); i++)
        {
            string line = host.Screen().Split('\n').Where(l => l.Contains("ActionButton(Clone)")).ElementAt(i);
            Assert.True(host.Command(NumberIn(line)));
        }
        Click(host, "Choose");
    }

    /// <summary>Uses the action, then continues to the next round's categories.</summary>
    static void Round(GameHost host, string category, string action)
    {
        Use(host, category, action);
        // Continue closes the round's results and returns to the categories for the next round.
        Click(host, "Continue");
    }

    [Fact]
    public void AFightEndsWithThePreysDeathAtTheSuccessLocationAndTheWinningElementAddsItsBonus()
    {
        GameHost host = Fight("Drop on the treetail.");
        string screen = host.Screen();
        Assert.Contains("The Dance begins", screen);
        Assert.Contains("Your health: Healthy", screen);
        Assert.Contains("] FIRE: FIRE", screen);
        Assert.Contains("] Retreat: Retreat", screen);
        // A player without treasures gets no Treasure category.
        Assert.DoesNotContain("] Treasure", screen);

        Use(host, "FIRE", "Power Strike");
        // Fire 12 outdoes the treetail's Earth 8: 12 x 0.6 x 1.3 rounds up to 10.
        Assert.Equal(10f, Stat("TEMP_ENEMY_DAMAGE_TAKEN"));
        Assert.Contains("Your prey lies still.", host.Screen());
        // A won fight leaves DEATH_LOCK at 0.
        Assert.Equal(0f, Stat("DEATH_LOCK"));
    }

    [Fact]
    public void ArmourTurnsAsideABlowWhoseFireIsBelowItsEarth()
    {
        GameHost host = Fight("Charge the stonehide.");
        Use(host, "FIRE", "Power Strike");
        Assert.Contains("You bounce off of its armor with a thud!", host.Screen());
        Assert.Contains("Your prey hunkers down and waits.", host.Screen());
        // A blow of the Body always leaves a mark of 1.
        Assert.Equal(23f, Stat("TEMP_ENEMY_HEALTH"));
        // The player's health stays at its full 30 because the prey only hunkers down.
        Assert.Equal(30f, Stat("HEALTH"));
    }

    [Fact]
    public void ThePlayersDeathLeadsToDeath()
    {
        GameHost host = Fight("Charge the stonehide.");
        // With 3 health the stonehide's blows over the next two rounds are enough to kill.
        PlayerAttributes.Instance.SetAttribute("HEALTH", 3);
        Round(host, "EARTH", "Brace");
        Use(host, "EARTH", "Rend");
        Assert.Contains("Your legs give way beneath you, and the forest goes dark.", host.Screen());
        // DEATH reads 2 after the fall, and the health line shows the crippled state.
        Assert.Equal(2f, Stat("DEATH"));
        Assert.Contains("Your health: Crippled", host.Screen());

        // The new life starts whole: the crippled state of the death is not carried into it.
        Click(host, "Look back on your life.");
        Click(host, "Continue");
        host.Wait(10f);
        Click(host, "Wake in the hollow of the old cedar.");
        Click(host, "Yes");
        // The cedar wake gives FIRE 2.
        Assert.Equal(2f, Stat("FIRE"));
        Assert.Contains("Your health: Healthy", host.Screen());
    }

    [Fact]
    public void RetreatLeadsToTheRetreatLocation()
    {
        GameHost host = Fight("Charge the stonehide.");
        Click(host, "Retreat");
        Assert.Contains("You end the Dance and flee away.", host.Screen());
        // UI_Message(Clone) is the continue sigil that leads on to the retreat location.
        Click(host, "UI_Message(Clone)");
        Assert.Contains("You slink away from the fight", host.Screen());
    }

    [Fact]
    public void TheRoundLimitLeadsToTheFailLocation()
    {
        // With a limit of 2, the fight survives the first round and ends at the fail location
        // after the second.
        GameHost host = Fight("Charge the stonehide.", () => PlayerAttributes.Instance.SetAttribute("COMBAT_ROUND_LIMIT", 2));
        Round(host, "EARTH", "Brace");
        Assert.DoesNotContain("Your prey slips away", host.Screen());
        Use(host, "EARTH", "Brace");
        Assert.Contains("Your prey slips away into the brush", host.Screen());
    }

    [Fact]
    public void PoisonTicksEachRoundUntilItEnds()
    {
        GameHost host = Fight("Wade after the reedhopper.");
        StatusEffectsManager effects = PlayerAttributes.Instance.statusEffects;
        Round(host, "EARTH", "Brace");
        // The poison is on after one round, takes health in the next and is gone after the third.
        Assert.True(effects.HasEffect("POISONED"));
        float health = Stat("HEALTH");
        Round(host, "EARTH", "Brace");
        Assert.True(effects.HasEffect("POISONED"));
        Assert.True(Stat("HEALTH") < health);
        Round(host, "EARTH", "Brace");
        Assert.False(effects.HasEffect("POISONED"));
    }

    [Fact]
    public void AStunnedPlayerCannotPickAnElement()
    {
        GameHost host = Fight("Wade after the reedhopper.");
        Round(host, "EARTH", "Brace");
        Round(host, "EARTH", "Brace");
        Assert.Contains("] EARTH: EARTH", host.Screen());
        Round(host, "EARTH", "Brace");
        // Once stunned, the element categories are gone from the screen and only Retreat stays.
        Assert.True(PlayerAttributes.Instance.statusEffects.HasEffect("STUNNED"));
        Assert.DoesNotContain("] EARTH: EARTH", host.Screen());
        Assert.Contains("] Retreat: Retreat", host.Screen());
    }

    [Fact]
    public void ThoughtspeedStrikesTwiceThroughTheElementChoice()
    {
        GameHost host = Fight("Wade after the reedhopper.", () => PlayerAttributes.Instance.SetAttribute("AIR", 20));
        Use(host, "AIR", "Thoughtspeed");
        // Thoughtspeed asks for a second category and action, which Use plays as a normal choice.
        Assert.Contains("Which action will you use with Thoughtspeed?", host.Screen());
        Use(host, "FIRE", "Power Strike");
        // Water beats Fire: each strike is 12 x 0.6 x 0.75, rounded up to 6, and lands twice.
        Assert.Equal(12f, Stat("TEMP_ENEMY_DAMAGE_TAKEN"));
    }

    [Fact]
    public void AUsableTreasureIsAnActionOfTheFightAndItsFireSetsOffAnExplodingPrey()
    {
        GameHost host = Fight("Charge the stonehide.", () => {
            PlayerAttributes.Instance.SetAttribute("TEMP_HIDETREASURES", 1);
            // TEMP_HIDETREASURES is set along with the Firestone and 2 uses, and the Treasure
            // category appears in the fight.
            PlayerAttributes.Instance.SetAttribute("TREASURE_FIRESTONE", 1);
            PlayerAttributes.Instance.SetAttribute("TREASURE_USES_FIRESTONE", 2);
        });
        Use(host, "Treasure", "Firestone");
        Assert.Equal(18f, Stat("TEMP_ENEMY_HEALTH"));
        // One use is spent, and the Firestone's blow leaves the stonehide at 18.
        Assert.Equal(1f, Stat("TREASURE_USES_FIRESTONE"));
        // The fire sets off the stonehide, once.
        Assert.Contains("Your fire sets it off, and it bursts in a blast of flame", host.Screen());
        Assert.Equal(1f, Stat("TEMP_EXPLODED"));
        // The stonehide's burst of flame also hurts the player, below the starting 30.
        Assert.True(Stat("HEALTH") < 30f);
    }

    [Fact]
    public void ArmourIgnoringDamageDoesNotCountPendingDamageAgain()
    {
        // Extra prey abilities are given as a semicolon-separated list.
        GameHost host = Fight("Charge the stonehide.", () => PlayerAttributes.Instance.SetAttribute("TEMP_ADDENEMYABILITIES", "IGNORE_ARMOR;SPIKES"));
        Round(host, "EARTH", "Brace");
        Use(host, "EARTH", "Rend");
        // The spikes' 15 less the hide's 1, and the stonehide's 5 through the armour.
        Assert.Equal(11f, Stat("HEALTH"));
    }

    [Fact]
    public void AnUnknownFreeActionDoesNothing()
    {
        GameHost host = Fight("Charge the stonehide.");
        string screen = host.Screen();
        // Record.Exception returns null when the call throws nothing.
        Assert.Null(Record.Exception(() => ActionManager.Instance.PerformFreeAction("NO_SUCH_ACTION", true)));
        host.Settle();
        // After the host settles the screen is unchanged, so the unknown action left no trace.
        Assert.Equal(screen, host.Screen());
    }

    [Fact]
    public void StartingCombatAgainKeepsOneBaseStance()
    {
        Fight("Charge the stonehide.");
        CombatAnimationElement element = ActionManager.Instance.ai.animationElement;
        int stances = element.stances.Length;
        element.StartCombat();
        // Starting combat a second time leaves the number of stances the same.
        Assert.Equal(stances, element.stances.Length);
    }

    [Fact]
    public void ATagRestrictionEndsWithItsEffect()
    {
        GameHost host = Fight("Charge the stonehide.");
        // STRANGLED is given for 2 rounds. After two rounds the effect is gone and no tags stay
        // disallowed.
        ActionManager.Instance.ai.statusEffects.AddEffect("STRANGLED", "ROUND", 2);
        Round(host, "EARTH", "Brace");
        Round(host, "EARTH", "Brace");
        Assert.False(ActionManager.Instance.ai.statusEffects.HasEffect("STRANGLED"));
        Assert.Empty(ActionManager.Instance.ai.disallowedTags);
    }

    [Fact]
    public void AMoveThePreyIsImmuneToLeavesItsOwnMove()
    {
        GameHost host = Fight("Charge the stonehide.", () => PlayerAttributes.Instance.SetAttribute("TEMP_ADDENEMYABILITIES", "IMMUNE_TO_FIRE"));
        Use(host, "FIRE", "Power Strike");
        Assert.Contains("did not seem to be affected.", host.Screen());
        Assert.Contains("Your prey hunkers down and waits.", host.Screen());
    }

    [Fact]
    public void APassiveRageTheStoryGivesEnragesThePreyAndIsSpent()
    {
        Fight("Charge the stonehide.", () => PlayerAttributes.Instance.SetAttribute("TEMP_ADDENEMYABILITIES", "PASSIVE_RAGE"));
        AICombatController ai = ActionManager.Instance.ai;
        Assert.True(ai.statusEffects.HasEffect("ENRAGED"));
        // The story-given rage starts the prey ENRAGED, and the prey no longer holds the RAGE
        // ability.
        Assert.False(ai.HasAbility("RAGE"));
    }

    [Fact]
    public void ADiseasedPreyChargesItsDiseaseOnceAKill()
    {
        GameHost host = Fight("Drop on the treetail.", () => PlayerAttributes.Instance.SetAttribute("TEMP_ADDENEMYABILITIES", "DISEASE_RIDDEN"));
        // The damage dealt to the player is set to 25 before the killing blow, and DISEASE ends at
        // 2.
        ActionManager.Instance.damageDealtToPlayer = 25f;
        Use(host, "FIRE", "Power Strike");
        Assert.Equal(2f, Stat("DISEASE"));
    }

    [Fact]
    public void ASummonerCallsItsCreatureInTheFourthRound()
    {
        GameHost host = Fight("Charge the stonehide.", () => PlayerAttributes.Instance.SetAttribute("TEMP_ADDENEMYABILITIES", "SUMMON_CREATOR"));
        Round(host, "EARTH", "Brace");
        Round(host, "EARTH", "Brace");
        Round(host, "EARTH", "Brace");
        Use(host, "EARTH", "Brace");
        Assert.Contains("Your prey calls out, and something answers.", host.Screen());
        AICombatController ai = ActionManager.Instance.ai;
        // After the call, the AI fights as a Treetail under PROTEC and keeps no dismissed prey.
        Assert.Equal("Treetail", ai.selfInfo.prey_name);
        Assert.True(ai.statusEffects.HasEffect("PROTEC"));
        Assert.Null(ai.dismissedPrey);
        // Poison on the summoned creature wears at it.
        ai.statusEffects.AddEffect("POISONED", "ROUND", 2);
        Click(host, "Continue");
        Use(host, "EARTH", "Brace");
        // After the poisoned round the summoned creature has 6 health left.
        Assert.Equal(6f, ai.selfInfo.health);
    }

    [Fact]
    public void IntuitionForetellsTheElementOfThePreysNextMoveAndNothingOfACallForHelp()
    {
        GameHost host = Fight("Charge the stonehide.", () => PlayerAttributes.Instance.SetAttribute("TEMP_ADDENEMYABILITIES", "SUMMON_CREATOR"));
        // The semicolon list adds Intuition as a second pre-effect of Brace, so each Brace
        // foretells the prey's next move.
        ActionManager.Instance.GetAction("BRACE").preEffectString = "Brace;Intuition";
        Round(host, "EARTH", "Brace");
        Assert.Contains("Your opponent will next use an Earth ability.", host.Screen());
        Round(host, "EARTH", "Brace");
        Round(host, "EARTH", "Brace");
        // Logged gathers the exception logs raised while the round plays, and none are raised when
        // the prey calls for help.
        Assert.Empty(Logged(() => Use(host, "EARTH", "Brace"), LogType.Exception));
        Assert.Contains("Your prey calls out, and something answers.", host.Screen());
    }

    [Fact]
    public void ASlowBurnTheStoryGivesThePreyBurnsThePreyAndNotThePlayer()
    {
        GameHost host = Fight("Drop on the treetail.", () => PlayerAttributes.Instance.SetAttribute("TEMP_ADDENEMYABILITIES", "SLOW_BURN"));
        Use(host, "EARTH", "Brace");
        Assert.Contains("You deal light damage to the Treetail.", host.Screen());
        // Its nip costs 1; the burn's 2 come off its Earth 8.
        Assert.Equal(29f, Stat("HEALTH"));
        // The treetail's Earth of 8, less the burn's 2, leaves it at 6.
        Assert.Equal(6f, ActionManager.Instance.ai.selfInfo.health);
    }

    [Fact]
    public void TheMimicStrikesWithTheElementOfThePlayersLastMove()
    {
        GameHost host = Fight("Drop on the treetail.");
        Round(host, "WATER", "Flowing Strike");
        Use(host, "EARTH", "Brace");
        // After a Water strike, the next round's Brace meets the treetail's flank strike.
        Assert.Contains("Your prey slips aside and strikes at your flank", host.Screen());
    }

    [Fact]
    public void ACowardlyPreyFleesToTheFailLocation()
    {
        // With AIR 4 set before the fight, the reedhopper flees after the second round.
        GameHost host = Fight("Wade after the reedhopper.", () => PlayerAttributes.Instance.SetAttribute("AIR", 4));
        Round(host, "WATER", "Flowing Strike");
        Use(host, "EARTH", "Brace");
        Assert.Contains("smelling its own Destruction, flees", host.Screen());
        // The actions stay up: back to the categories, and back to the story drawer.
        Click(host, "Back");
        Click(host, "Back");
        Click(host, "UI_Message(Clone)");
        Assert.Contains("Your prey slips away into the brush", host.Screen());
    }

    [Fact]
    public void TheStonehidesTellsForeshadowItsMoves()
    {
        GameHost host = Fight("Charge the stonehide.");
        // The first tell shows at the start, and the heat tell only shows after one round.
        Assert.Contains("The stonehide lowers its head and digs its feet into the mud.", host.Screen());
        Assert.DoesNotContain("Heat shimmers", host.Screen());
        Use(host, "EARTH", "Brace");
        Assert.Contains("Heat shimmers over the stonehide's hide.", host.Screen());
    }

    [Fact]
    public void TheEnemyStateTheStoryAsksForShapesThePrey()
    {
        GameHost host = Fight("Charge the stonehide.", () => PlayerAttributes.Instance.SetAttribute("TEMP_ENEMYSTATE", "young"));
        // The young stonehide starts with Earth 12.
        Assert.Equal(12f, ActionManager.Instance.ai.selfInfo.earth);
        Use(host, "FIRE", "Power Strike");
        // No armour: 12 x 0.6 against its brace, halved and rounded up.
        Assert.Equal(20f, Stat("TEMP_ENEMY_HEALTH"));
        // The fight clears TEMP_ENEMYSTATE to an empty string once it has been used.
        Assert.Equal("", PlayerAttributes.Instance.GetAttributeString("TEMP_ENEMYSTATE"));
    }

    [Fact]
    public void BlinkTurnsTheRoundAgainstABracedFoeThatThenStrikesAsItMeant()
    {
        // WATER 20 is set before the fight, and Blink becomes available as a Water action.
        GameHost host = Fight("Charge the stonehide.", () => PlayerAttributes.Instance.SetAttribute("WATER", 20));
        Round(host, "EARTH", "Brace");
        Assert.Contains("Heat shimmers over the stonehide's hide.", host.Screen());
        Use(host, "WATER", "Blink");
        Assert.Contains("Which action will you use with Blink?", host.Screen());
        Use(host, "EARTH", "Rend");
        // The Blink round leaves the player's health at 30.
        Assert.Equal(30f, Stat("HEALTH"));
        Click(host, "Continue");
        Use(host, "EARTH", "Brace");
        // The stonehide's blow comes in the next round, and health then drops below 30.
        Assert.True(Stat("HEALTH") < 30f);
    }

    [Fact]
    public void HyperimmunityTurnsAsideVenomAndTheScaledHideTheBlows()
    {
        GameHost host = Fight("Wade after the reedhopper.", () => PlayerAttributes.Instance.SetAttribute("EARTH", 60));
        Round(host, "EARTH", "Brace");
        Assert.Contains("You were unaffected by your foe's attack.", host.Screen());
        // The reedhopper's venom leaves no poison.
        Assert.False(PlayerAttributes.Instance.statusEffects.HasEffect("POISONED"));
        Use(host, "EARTH", "Brace");
        // 16 x 0.5 x 0.7 rounds up to 6, braced to 3; the scaled hide leaves the least, 1.
        Assert.Equal(59f, Stat("HEALTH"));
    }

    [Fact]
    public void AQueueOfPreyIsFoughtOneAfterAnother()
    {
        GameHost host = Fight("Drop on the treetail.");
        // The queue is semicolon-separated. Killing the head pops it, counts the combat and starts
        // the Stonehide fight instead of ending with the prey lying still.
        PlayerAttributes.Instance.SetAttribute("CURRENT_PREY", "treetail;stonehide");
        Use(host, "FIRE", "Power Strike");
        Assert.Equal("stonehide", PlayerAttributes.Instance.GetAttributeString("CURRENT_PREY"));
        Assert.Equal(1f, Stat("TEMP_COMBAT_NUM"));
        Assert.Equal("Stonehide", ActionManager.Instance.ai.selfInfo.prey_name);
        Assert.DoesNotContain("Your prey lies still.", host.Screen());
    }
}
