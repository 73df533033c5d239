/*
 * Runs the enemy side of a fight. Load finds or spawns the prey object, parents it here, and
 * applies the ability and stat changes queued in PlayerAttributes strings for the current fight
 * number, writing back only the entries it did not apply. Each round, BeginRound calls CheckHealth
 * and then ChooseAction, which bids one action to ActionManager from the opener, main or
 * second-phase pattern while skipping moves barred by status effects. It then calls CheckStatus
 * and advances seqeuenceIndex. DealDamage passes hits to HealthManager and sets the death flag,
 * and SummonCreature swaps in a new prey that shares this controller's state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AICombatController : MonoBehaviour
{
    /// <summary>
    /// The prey whose stats, abilities and action patterns drive every decision here;
    /// SummonCreature replaces it.
    /// </summary>
    public PreyInformation selfInfo;

    public CombatAnimationElement animationElement;
    public HealthManager hp;
    public StatusEffectsManager statusEffects;
    /// <summary>
    /// Position in the current action array; ChooseAction wraps it back to 0 past the end, and
    /// BeginRound adds one after each choice.
    /// </summary>
    public int seqeuenceIndex;
    /// <summary>
    /// Stat names such as "FIRE", or "ALL", that ChooseAction refuses this round; BeginRound clears
    /// the list after each choice.
    /// </summary>
    public List<string> disallowedActions;
    /// <summary>
    /// Action IDs that ChooseAction always skips; Load resets the list to empty.
    /// </summary>
    public List<string> removedActions;
    public List<string> disallowedTags;
    /// <summary>
    /// Counted up once per BeginRound; with SUMMON_CREATOR, a SUMMON bid is made on every round
    /// after the third.
    /// </summary>
    public int turnsTaken;
    /// <summary>
    /// Starts at 1 and becomes 2 once health falls below earth times healthpercentfor2ndPhase;
    /// nothing here sets it back to 1.
    /// </summary>
    private int phase = 1;

    private ActionManager ac;
    private bool loaded;

    public Vector3 groundPos;
    public Vector3 atkOffset;
    private bool isDead;
    /// <summary>
    /// True when the prey has no opener, or once the opener array has been used up.
    /// </summary>
    private bool openerComplete;
    public EnemyTells tellsManager;
    /// <summary>
    /// Makes sure a COWARD prey bids RETREAT at most once.
    /// </summary>
    private bool attemptedRetreat;
    /// <summary>
    /// Index into ActionManager.Instance.actions, read by MimicAction to copy the player's
    /// attribute.
    /// </summary>
    public int lastPlayerAction;

    /// <summary>
    /// The prey replaced by the latest SummonCreature call.
    /// </summary>
    public PreyInformation dismissedPrey;
    /// <summary>
    /// Running total of health lost across DealDamage calls, published as TEMP_ENEMY_DAMAGE_TAKEN.
    /// </summary>
    private float damageTaken;

    public GameObject[] uiToEffect;
    public GameObject tooltipPanel;

    /// <summary>
    /// Makes MessWithUI start its effect only on the first call.
    /// </summary>
    private bool effectSpawned;


    private void Start()
    {
        // BeginRound may already have called Load, so this guard stops a second load from stacking
        // the queued modifiers twice.
        if (!loaded)
        {
            Load();
        }
    }
    public void Load()
    {
        // The number of the current fight. A queued entry tagged with another number is kept for
        // later. For example, "ARMOR,3" applies only when this rounds to 3, while an entry with no
        // tag applies now.
        int loadEffectsNumber = Mathf.RoundToInt(PlayerAttributes.Instance.GetAttribute("TEMP_COMBAT_NUM"));
        disallowedActions = new List<string>();
        removedActions = new List<string>();
        turnsTaken = 0;

        // An existing Prey-tagged object in the scene is reused. Otherwise CURRENT_PREY picks the
        // prefab, read either as a string (the first ';' field) or as a number.
        GameObject status_Enemy = GameObject.FindGameObjectWithTag("Prey");

        if (status_Enemy == null)
        {
            if (PlayerAttributes.Instance.GetAttributeType("CURRENT_PREY") == typeof(string))
            {
                string loadPrey = PlayerAttributes.Instance.GetAttributeString("CURRENT_PREY").Split(';')[0];
                status_Enemy = (GameObject)Instantiate(Resources.Load(ResourceCalls.Prey(loadPrey)), Vector3.zero, Quaternion.identity);
            }
            else
            {
                status_Enemy = (GameObject)Instantiate(Resources.Load(ResourceCalls.Prey((int)PlayerAttributes.Instance.GetAttribute("CURRENT_PREY"))), Vector3.zero, Quaternion.identity);

            }
        }
        selfInfo = status_Enemy.GetComponent<PreyInformation>();
        // The prey sits at this object's local origin, so LoadVisuals can position both by moving
        // this transform.
        status_Enemy.transform.parent = gameObject.transform;
        status_Enemy.transform.localPosition = Vector3.zero;
        animationElement = status_Enemy.GetComponent<CombatAnimationElement>();
        animationElement.StartCombat();

        // ActionManager is searched among the parent's children, so this object must have a
        // parent.
        ac = transform.parent.GetComponentInChildren<ActionManager>();

        loaded = true;

        // A BALL_DEFENSE prey starts with ARMOR active, which makes ChooseAction bid BALL.
        if (selfInfo.HasAbility("BALL_DEFENSE"))
        {
            selfInfo.ActivateAbility("ARMOR");
        }

        openerComplete = !selfInfo.usesOpener;

        // The health label posted here uses the stats as they are before the queued modifiers
        // below change them.
        CheckHealth();

        // Entries are separated by ';' and each one is "ABILITY" or "ABILITY,fight". For example,
        // "SCATTER;RAGE,2" in fight 1 adds SCATTER and keeps RAGE for fight 2.
        string[] addAbilities = PlayerAttributes.Instance.GetAttributeString("TEMP_ADDENEMYABILITIES").Split(';');

        // An empty attribute splits into one empty string, and this check skips that case.
        if (addAbilities.Length > 0 && addAbilities[0] != string.Empty)
        {
            for (int i = 0; i < addAbilities.Length; i++)
            {
                string[] dat = addAbilities[i].Split(',');
                string ability = dat[0];
                int fightNumber = loadEffectsNumber;
                if (dat.Length > 1)
                {
                    fightNumber = int.Parse(dat[1]);
                }
                bool rem = false;
                if (fightNumber == loadEffectsNumber)
                {
                    selfInfo.Abilities.Add(ability);
                    rem = true;
                }

                if (rem)
                {
                    // Marks the entry as used so the rebuild below drops it.
                    addAbilities[i] = "remove";
                }
            }
        }
        // Joins the entries that were not used with ';' and stores them back, so later fights see
        // only the changes still pending.
        string pendingAddAbilities = string.Empty;
        for (int i = 0; i < addAbilities.Length; i++)
        {
            if (addAbilities[i] != "remove")
            {
                pendingAddAbilities += addAbilities[i];
                if (i < addAbilities.Length - 1)
                {
                    pendingAddAbilities += ";";
                }
            }
        }
        PlayerAttributes.Instance.SetAttribute("TEMP_ADDENEMYABILITIES", pendingAddAbilities);


        // Uses the same format as the add list. A match removes either the bare name or its
        // "PASSIVE_" form.
        string[] remAbilities = PlayerAttributes.Instance.GetAttributeString("TEMP_REMOVEENEMYABILITIES").Split(';');

        if (remAbilities.Length > 0 && remAbilities[0] != string.Empty)
        {
            for (int i = 0; i < remAbilities.Length; i++)
            {
                string[] dat = remAbilities[i].Split(',');
                string ability = dat[0];
                int fightNumber = loadEffectsNumber;
                if (dat.Length > 1)
                {
                    fightNumber = int.Parse(dat[1]);
                }
                bool rem = false;
                // Keeps removing while HasAbility still reports the ability, so duplicate copies
                // and the PASSIVE_ form are all cleared.
                while (selfInfo.HasAbility(ability) && fightNumber == loadEffectsNumber)
                {
                    if (selfInfo.Abilities.Contains(ability))
                    {
                        selfInfo.Abilities.Remove(ability);
                        rem = true;
                    }
                    else if (selfInfo.Abilities.Contains("PASSIVE_" + ability))
                    {
                        selfInfo.Abilities.Remove("PASSIVE_" + ability);
                        rem = true;
                    }

                }

                if (rem)
                {
                    remAbilities[i] = "remove";
                }
            }
        }
        string pendingRemoveAbilities = string.Empty;
        for (int i = 0; i < remAbilities.Length; i++)
        {
            if (remAbilities[i] != "remove")
            {
                pendingRemoveAbilities += remAbilities[i];
                if (i < remAbilities.Length - 1)
                {
                    pendingRemoveAbilities += ";";
                }
            }
        }
        PlayerAttributes.Instance.SetAttribute("TEMP_REMOVEENEMYABILITIES", pendingRemoveAbilities);


        // Each entry is "stat,factor[,fight]". The factor is either a number or the name of an
        // attribute whose value is used. For example, "health,1.5" turns health 40 into 60.
        // Entries with fewer than two fields, or with an unknown stat name, are left in the queue.
        string[] modStats = PlayerAttributes.Instance.GetAttributeString("TEMP_MULTIPLYENEMYSTATS").Split(';');

        if (modStats.Length > 0 && modStats[0] != string.Empty)
        {
            for (int i = 0; i < modStats.Length; i++)
            {
                string[] dat = modStats[i].Split(',');
                // An entry without a value can't be applied, so it stays in the pending string
                // unchanged.
                if (dat.Length < 2)
                {
                    continue;
                }
                string statToChange = dat[0];

                float mod;
                if (!float.TryParse(dat[1], out mod))
                {
                    mod = PlayerAttributes.Instance.GetAttribute(dat[1]);
                }

                int fightNumber = loadEffectsNumber;
                if (dat.Length > 2)
                {
                    fightNumber = int.Parse(dat[2]);
                }
                bool rem = false;
                if (fightNumber == loadEffectsNumber)
                {
                    switch (statToChange.ToLower())
                    {
                        case "fire":
                            selfInfo.fire *= mod;
                            rem = true;
                            break;
                        case "water":
                            selfInfo.water *= mod;
                            rem = true;
                            break;
                        case "air":
                            selfInfo.air *= mod;
                            rem = true;
                            break;
                        case "earth":
                            selfInfo.earth *= mod;
                            rem = true;
                            break;
                        case "health":
                            selfInfo.health *= mod;
                            rem = true;
                            break;
                        case "endratio":
                            selfInfo.endCombatHealthRatio *= mod;
                            rem = true;
                            break;
                    }
                }
                if (rem)
                {
                    modStats[i] = "remove";
                }
            }
        }
        string pendingMultiplyStats = string.Empty;
        for (int i = 0; i < modStats.Length; i++)
        {
            if (modStats[i] != "remove")
            {
                pendingMultiplyStats += modStats[i];
                if (i < modStats.Length - 1)
                {
                    pendingMultiplyStats += ";";
                }
            }
        }
        PlayerAttributes.Instance.SetAttribute("TEMP_MULTIPLYENEMYSTATS", pendingMultiplyStats);

        // Same format as the multiply list, but the value is added. For example, "fire,-2" turns
        // fire 5 into 3.
        string[] addStats = PlayerAttributes.Instance.GetAttributeString("TEMP_ADDTOENEMYSTATS").Split(';');

        if (addStats.Length > 0 && addStats[0] != string.Empty)
        {
            for (int i = 0; i < addStats.Length; i++)
            {
                string[] dat = addStats[i].Split(',');
                if (dat.Length < 2)
                {
                    continue;
                }
                string statToChange = dat[0];

                float mod;
                if (!float.TryParse(dat[1], out mod))
                {
                    mod = PlayerAttributes.Instance.GetAttribute(dat[1]);
                }

                int fightNumber = loadEffectsNumber;
                if (dat.Length > 2)
                {
                    fightNumber = int.Parse(dat[2]);
                }
                bool rem = false;
                if (fightNumber == loadEffectsNumber)
                {
                    switch (statToChange.ToLower())
                    {
                        case "fire":
                            selfInfo.fire += mod;
                            rem = true;
                            break;
                        case "water":
                            selfInfo.water += mod;
                            rem = true;
                            break;
                        case "air":
                            selfInfo.air += mod;
                            rem = true;
                            break;
                        case "earth":
                            selfInfo.earth += mod;
                            rem = true;
                            break;
                        case "health":
                            selfInfo.health += mod;
                            rem = true;
                            break;
                        case "endratio":
                            selfInfo.endCombatHealthRatio += mod;
                            rem = true;
                            break;
                    }
                }
                if (rem)
                {
                    addStats[i] = "remove";
                }
            }
        }
        string pendingAddStats = string.Empty;
        for (int i = 0; i < addStats.Length; i++)
        {
            if (addStats[i] != "remove")
            {
                pendingAddStats += addStats[i];
                if (i < addStats.Length - 1)
                {
                    pendingAddStats += ";";
                }
            }
        }
        PlayerAttributes.Instance.SetAttribute("TEMP_ADDTOENEMYSTATS", pendingAddStats);

        // The modifiers may already push health under the threshold. For example, with earth 100,
        // a ratio of 0.5 and health 40, the fight opens in phase 2.
        if(selfInfo.health < selfInfo.earth * selfInfo.healthpercentfor2ndPhase)
        {
            phase = 2;
        }

        // This may be null; BeginRound checks for that before posting tells.
        tellsManager = selfInfo.GetComponent<EnemyTells>();
    }

    /// <summary>
    /// Needs Load to have run first. It lifts this object so the bottom of the prey's collider
    /// rests on groundPos. For example, size.y 2, offset.y 0.2, scale 1 and objectScales 1.5 give
    /// (1 - 0.2) * 1.5 = 1.2.
    /// </summary>
    public void LoadVisuals()
    {
        BoxCollider2D selfCollider = selfInfo.GetComponent<BoxCollider2D>();

        float height = selfCollider.size.y/2f - selfCollider.offset.y;
        height *= selfInfo.transform.localScale.x * ac.hunting.objectScales;

        transform.localPosition = groundPos + Vector3.up * height;

        // At Attack, the whole object shifts by atkOffset and the attack object follows its x. At
        // Idle, only the attack object's x is matched. Otherwise the attack object sits at the
        // idle object's position plus atkOffset.
        if (selfInfo.combatLocation == PreyInformation.CombatPosition.Attack)
        {
            transform.position += atkOffset;
            animationElement.attackObject.transform.position = new Vector3(transform.position.x, animationElement.attackObject.transform.position.y);
        }
        else if (selfInfo.combatLocation == PreyInformation.CombatPosition.Idle)
        {
            animationElement.attackObject.transform.position = new Vector3(transform.position.x, animationElement.attackObject.transform.position.y);
        }
        else
        {
            animationElement.attackObject.transform.position = new Vector3(animationElement.idleObject.transform.position.x + atkOffset.x, animationElement.attackObject.transform.position.y + atkOffset.y);
        }

        // The stance attack objects take the attack object's x and keep their own y.
        for (int i = 0; i < animationElement.stances.Length - 1; i++)
        {
            animationElement.stances[i].stanceAttackObject.transform.position = 
                new Vector3(animationElement.attackObject.transform.position.x, animationElement.stances[i].stanceAttackObject.transform.position.y);
        }
    }

    /// <summary>
    /// Steps in order: load if needed, pick the first index, count the turn, refresh health, bid an
    /// action, set the stance on the first round, apply CheckStatus, advance the index, clear
    /// restrictions and post tells.
    /// </summary>
    public void BeginRound(bool first)
    {
        if (first)
        {
            if (!loaded)
            {
                Load();
            }

                // The first round starts at a random slot of the main pattern unless stableStart
                // pins it to 0; an opener in use also starts at its first move.
                seqeuenceIndex = UnityEngine.Random.Range(0, selfInfo.actions.Length);

                if (selfInfo.stableStart || !openerComplete)
                {
                    seqeuenceIndex = 0;
                }
        }
        // CheckHealth runs before ChooseAction, so health-based status labels and phase changes
        // count for this round's choice.
        turnsTaken++;
        CheckHealth();
        ChooseAction();

        if (first)
        {
            // On the first round the stance is set without a transition.
            animationElement.nextStanceTransition = CombatAnimationElement.StanceTransition.Immediate;
            animationElement.SetStance(animationElement.intendedStance.ToLower());
        }
        
        // This runs after the choice, so an ENRAGED effect gained from RAGE limits the next
        // round's action, not this one.
        CheckStatus();
        // After a STUNNED round, ChooseAction has stepped the index back by one, so this increment
        // repeats the same move next round.
        seqeuenceIndex++;
        // Restrictions from status effects are rebuilt each round in ChooseAction.
        disallowedActions = new List<string>();
        disallowedTags = new List<string>();

        // For the current phase only, a PHASE1 or PHASE2 tell is posted if the tells manager has a
        // non-empty one.
        if (tellsManager != null)
        {
            for (int i = 1; i <= 2; i++)
            {
                if (phase == i && tellsManager.GetTell("PHASE" + i.ToString()) != string.Empty)
                {
                    MessageManager.Instance.AddMessage(new MessageManager.MessageType(tellsManager.GetTell("PHASE" + i.ToString(), true)), false);
                }
            }
        }

        // Also posts any tell that ActionManager holds this round.
        if (ActionManager.Instance.tell != string.Empty)
        {
            MessageManager.Instance.AddMessage(new MessageManager.MessageType(ActionManager.Instance.tell), false);
        }

    }

    /// <summary>
    /// Escape is refused only when cognizant_state is 4.
    /// </summary>
    public bool AllowEscape()
    {
        return (selfInfo.cognizant_state != 4);
    }

    /// <summary>
    /// In phase 1, RAGE becomes an ENRAGED effect lasting 10000 rounds, replacing any current one.
    /// Then every RAGE and PASSIVE_RAGE entry is stripped, so this happens once per fight.
    /// </summary>
    public void CheckStatus()
    {
        if (HasAbility("RAGE") && phase == 1)
        {
            if(!statusEffects.HasEffect("ENRAGED"))
            {
                statusEffects.AddEffect("ENRAGED", "ROUND", 10000);
            }
            else
            {
                statusEffects.RemoveEffect("ENRAGED");
                statusEffects.AddEffect("ENRAGED", "ROUND", 10000);
            }
            while (HasAbility("RAGE"))
            {
                selfInfo.Abilities.Remove("RAGE");
                selfInfo.Abilities.Remove("PASSIVE_RAGE");
            }
        }
    }

    /// <summary>
    /// Picks this round's pattern, adds bans from status effects, and then bids in priority order:
    /// summon, scatter, retreat, ball, the empty-pattern fallback, the invalid-name fallback, brace
    /// when stunned, NULL when all actions are banned, and finally the next allowed move in the
    /// pattern. Each bid ends the choice.
    /// </summary>
    public void ChooseAction()
    {

        // Phase is checked again every round, because damage since Load may have crossed the
        // threshold.
        if(selfInfo.health < selfInfo.earth * selfInfo.healthpercentfor2ndPhase)
        {
            phase = 2;
        }

        string[] actions;
        // The opener takes priority over phase 2 until it has been used up.
        if (!openerComplete)
        {
            actions = selfInfo.opener;
        }
        else if(phase == 2)
        {
            actions = selfInfo.secondPhaseActions;
        }
        else
        {
            actions = selfInfo.actions;
        }

        // Wraps the index. When the opener runs out, play switches to the main pattern at 0, or at
        // a random slot if stableStart is off. For example, a two-move opener reaches index 2 and
        // moves to actions. This round uses the main pattern even if phase is 2.
        if (seqeuenceIndex >= actions.Length)
        {
            seqeuenceIndex = 0;
            if (!openerComplete)
            {
                actions = selfInfo.actions;
                if (!selfInfo.stableStart)
                {
                    seqeuenceIndex = UnityEngine.Random.Range(0, actions.Length);
                }
                openerComplete = true;
            }
        }

        if (statusEffects.HasEffect("NEGATED"))
        {
            // The NEGATED argument is a single stat name, which is added to the bans.
            disallowedActions.Add(statusEffects.GetEffectArguments("NEGATED"));
        }

        if (statusEffects.HasEffect("HYPNOTIZED"))
        {
            // All four element stats are banned except the one named by the argument.
            string hypnoAction = statusEffects.GetEffectArguments("HYPNOTIZED");
            disallowedActions.Add("FIRE");
            disallowedActions.Add("WATER");
            disallowedActions.Add("EARTH");
            disallowedActions.Add("AIR");
            disallowedActions.Remove(hypnoAction);
        }

        // An enraged enemy can use only FIRE-stat actions.
        if(statusEffects.HasEffect("ENRAGED"))
        {
            disallowedActions.Add("WATER");
            disallowedActions.Add("EARTH");
            disallowedActions.Add("AIR");
        }

        if (statusEffects.HasEffect("STRANGLED"))
        {
            disallowedTags.Add("BREATH");
            disallowedTags.Add("SONG");
        }

        if (statusEffects.HasEffect("UNDERWATER"))
        {
            disallowedTags.Add("FIRE");
        }

        // A blinded enemy has its physical damage modifier in ActionManager set to zero.
        if (statusEffects.HasEffect("BLINDED"))
        {
            ActionManager.Instance.damageModPhysicalEnemy = 0f;
        }

        if (statusEffects.HasEffect("BURNED_OUT"))
        {
            disallowedActions.Add("FIRE");
        }

        // After the opener, an UNPREDICTABLE prey ignores the pattern order and picks a random
        // slot.
        if (selfInfo.HasAbility("UNPREDICTABLE") && openerComplete)
        {
            seqeuenceIndex = UnityEngine.Random.Range(0, actions.Length);
        }
        if (selfInfo.HasAbility("SUMMON_CREATOR") && turnsTaken > 3)
        {
            ActionManager.Instance.BidAction("SUMMON", false);
            return;
        }
        // SCATTER is bid at half of earth or less, and SummonCreature then uses it to set the new
        // prey's health.
        if (selfInfo.HasAbility("SCATTER") && selfInfo.health <= selfInfo.earth * .5f)
        {
            ActionManager.Instance.BidAction("SCATTER", false);
            return;
        }
        if (!attemptedRetreat && selfInfo.HasAbility("COWARD") && selfInfo.health <= selfInfo.earth * .6f)
        {
            ActionManager.Instance.BidAction("RETREAT", false);
            attemptedRetreat = true;
            return;
        }
        if (selfInfo.HasAbility("BALL_DEFENSE") && selfInfo.HasAbility("ARMOR"))
        {
            ActionManager.Instance.BidAction("BALL", false);
            return;
        }

        // With an empty pattern, indexing below would fail, so a basic attack is bid instead.
        if(actions.Length == 0)
        {
            Debug.LogWarning("No attack pattern, using basic attack instead");
            ActionManager.Instance.BidAction("STANDARD_ATK", false);
            return;
        }

        if (!ActionManager.Instance.IsAction(actions[seqeuenceIndex]))
        {
            Debug.LogError("Invalid attack name: " + actions[seqeuenceIndex] + ". Please change this value on the " + selfInfo.gameObject.name + " object");
            ActionManager.Instance.BidAction("STANDARD_ATK", false);
            return;
        }

        

        // BRACE replaces the move, and the index steps back so BeginRound's increment returns to
        // the same slot.
        if (statusEffects.HasEffect("STUNNED"))
        {
            ActionManager.Instance.BidAction("BRACE", false);
            seqeuenceIndex--;
            return;
        }

        if (disallowedActions.Contains("ALL"))
        {
            ActionManager.Instance.BidAction("NULL", false);
            return;
        }

        // Scans forward, wrapping around, for the first move that isn't banned by stat, ID or tag.
        // changedIndex lets the loop pass the start once. For example, with [A,B,C], index 1 and B
        // banned, it lands on C; if all three are banned, it returns to 1 and stops.
        int startingIndex = seqeuenceIndex;
        bool changedIndex = false;
        while ((disallowedActions.Contains(ActionManager.Instance.GetAction(actions[seqeuenceIndex]).GetStatName()) || removedActions.Contains(actions[seqeuenceIndex]) || ActionManager.Instance.GetAction(actions[seqeuenceIndex]).CheckTags(disallowedTags)) && (startingIndex != seqeuenceIndex || !changedIndex)) //While next choices include disallowed action
        {
            changedIndex = true;
            seqeuenceIndex++;
            if (seqeuenceIndex >= actions.Length)
            {
                seqeuenceIndex = 0;
            }
        }
        if (seqeuenceIndex == startingIndex && changedIndex) //Gone through every possible option and nothing left
        {
            //Nothing to do here, standard attack
            ActionManager.Instance.BidAction("STANDARD_ATK", false);

            return;
        }


        // The pattern move is bid. For MIMICRY, targetBid is then overridden with the copied
        // action.
        ActionManager.Instance.BidAction(actions[seqeuenceIndex], false);
        if (actions[seqeuenceIndex] == "MIMICRY")
        {
            ActionManager.Instance.targetBid = MimicAction(actions);
        }
    }

    /// <summary>
    /// Returns an index into ActionManager.Instance.actions. It takes the first move in the given
    /// pattern whose attribute matches the player's last action. If none matches, it falls back to
    /// a fixed strike for that attribute, or 0 for any other attribute.
    /// </summary>
    public int MimicAction(string[] actions)
    {
        ActionManager.Action.attributeType wantedAttribute = ActionManager.Instance.actions[lastPlayerAction].attackAttribute;

        for (int i = 0; i < actions.Length; i++)
        {
            if (ActionManager.Instance.actions[ActionManager.Instance.actionDict[actions[i]]].attackAttribute == wantedAttribute)
            {
                return ActionManager.Instance.actionDict[actions[i]];
            }
        }

        switch (wantedAttribute)
        {


            case ActionManager.Action.attributeType.Air:
                return ActionManager.Instance.actionDict["SWIFT_STRIKE"];

            case ActionManager.Action.attributeType.Fire:
                return ActionManager.Instance.actionDict["POWER_STRIKE"];

            case ActionManager.Action.attributeType.Water:
                return ActionManager.Instance.actionDict["FLOWING_STRIKE"];

            case ActionManager.Action.attributeType.Earth:
                return ActionManager.Instance.actionDict["STANDARD_ATK"];

            default:
                return 0;
        }
    }

    /// <summary>
    /// The prey's base stat after status effects adjust it, with -1 for any attribute type not
    /// handled.
    /// </summary>
    public float GetAttribute(ActionManager.Action.attributeType attributeName)
    {
        switch (attributeName)
        {
            case ActionManager.Action.attributeType.Fire:
                return statusEffects.GetActualAttribute("FIRE", selfInfo.fire);

            case ActionManager.Action.attributeType.Water:
                return statusEffects.GetActualAttribute("WATER", selfInfo.water);

            case ActionManager.Action.attributeType.Air:
                return statusEffects.GetActualAttribute("AIR", selfInfo.air);

            case ActionManager.Action.attributeType.Earth:
                return statusEffects.GetActualAttribute("EARTH", selfInfo.earth);
        }
        return -1;
    }
    /// <summary>
    /// String form of the overload above; an unknown name returns 0, not -1.
    /// </summary>
    public float GetAttribute(string attr)
    {
        switch (attr)
        {
            case "FIRE":
                return GetAttribute(ActionManager.Action.attributeType.Fire);
            case "WATER":
                return GetAttribute(ActionManager.Action.attributeType.Water);
            case "AIR":
                return GetAttribute(ActionManager.Action.attributeType.Air);
            case "EARTH":
                return GetAttribute(ActionManager.Action.attributeType.Earth);
        }
        return 0;
    }

    public void DealDamage(float damage, ActionManager.Damage.damageType type, bool weakenResistances = false)
    {
        // Fire damage against an active EXPLODE resolves the explosion once and records
        // TEMP_EXPLODED before the damage itself is applied.
        if(type == ActionManager.Damage.damageType.Fire && selfInfo.HasActiveAbility("EXPLODE"))
        {
            selfInfo.DeactivateAbility("EXPLODE");
            ActionManager.Instance.Resolve("NULL", "EXPLODE");
            FXManager.Instance.StartEffect("Audio/CombatExplode");
            PlayerAttributes.Instance.SetAttribute("TEMP_EXPLODED", 1);
        }

        float preHealth = selfInfo.health;
        hp.Damage(damage, type, weakenResistances);
        // The real health lost is measured around hp.Damage, so resistances and overkill are
        // reflected in the total.
        damageTaken += preHealth - selfInfo.health;

        PlayerAttributes.Instance.SetAttribute("TEMP_ENEMY_DAMAGE_TAKEN", damageTaken);
        PlayerAttributes.Instance.SetAttribute("TEMP_ENEMY_HEALTH", selfInfo.health);

        // Death is measured against raw_earth, while STAND uses earth. For example, with a ratio
        // of 0.1 and raw_earth 50, death comes at health 5 or below.
        if (selfInfo.health <= selfInfo.endCombatHealthRatio * selfInfo.raw_earth) //DIED
        {
            isDead = true;
        }
        else if(selfInfo.health <= selfInfo.earth*0.4f && selfInfo.HasAbility("STAND") && !statusEffects.HasEffect("STAND"))
        {
            statusEffects.AddEffect("STAND", "ROUND", 10000);

            animationElement.intendedStance = "stand";
            animationElement.nextStanceTransition = CombatAnimationElement.StanceTransition.ToIdle;
        }
    }

    /// <summary>
    /// Sets ENEMY_HEALTHCHANGE while effects with that tick are applied, then clears it. It then
    /// adds one label with that tick and duration 1. Bands of earth: above 75% gives Healthy
    /// (Battered with AGONY), above 50% Battered, above 25% Injured, above 0 Crippled. For example,
    /// earth 80 and health 30 gives Injured.
    /// </summary>
    public void CheckHealth()
    {
        PlayerAttributes.Instance.SetAttribute("ENEMY_HEALTHCHANGE", 1);
        statusEffects.ApplyEffectsOnTick("ENEMY_HEALTHCHANGE");
        PlayerAttributes.Instance.SetAttribute("ENEMY_HEALTHCHANGE", 0);

        if (selfInfo.health > selfInfo.earth * .75f)
        {
            if (selfInfo.HasAbility("AGONY"))
            {
                statusEffects.AddEffect("Battered", "ENEMY_HEALTHCHANGE", 1);
            }
            else
            {
                statusEffects.AddEffect("Healthy", "ENEMY_HEALTHCHANGE", 1);
            }
        }
        else if (selfInfo.health > selfInfo.earth * .5f)
        {
            statusEffects.AddEffect("Battered", "ENEMY_HEALTHCHANGE", 1);
        }
        else if (selfInfo.health > selfInfo.earth * .25f)
        {
            statusEffects.AddEffect("Injured", "ENEMY_HEALTHCHANGE", 1);
        }
        else if (selfInfo.health > 0)
        {
            statusEffects.AddEffect("Crippled", "ENEMY_HEALTHCHANGE", 1);
        }


        // Invoke calls the method by name half a second later, so renaming MessWithUI would
        // silently stop this.
        if(HasAbility("MESS_WITH_UI"))
        {
            Invoke("MessWithUI", .5f);
        }

        selfInfo.UpdateGems();
    }

    public void MessWithUI()
    {
        if(!effectSpawned)
        {
            FXManager.Instance.StartEffect("nevereverCombatEffect", "danktooth");
            effectSpawned = true;
        }

        // Range(-1, 2) returns -1, 0 or 1, and 0 is turned into -1. So each axis is mirrored two
        // times in three.
        int vert = UnityEngine.Random.Range(-1, 2);
        if(vert == 0)
        {
            vert = -1;
        }

        int flip = UnityEngine.Random.Range(-1, 2);
        if(flip == 0)
        {
            flip = -1;
        }

        foreach (GameObject uiPart in uiToEffect)
        {
            // Absolute values are taken first, so the sign depends only on this call's roll and
            // not on earlier flips. A tilt of up to 3 degrees is added.
            uiPart.transform.localScale = new Vector3(Mathf.Abs(uiPart.transform.localScale.x)*flip, Mathf.Abs(uiPart.transform.localScale.y)*vert, uiPart.transform.localScale.z);
            uiPart.transform.localRotation = Quaternion.identity * Quaternion.Euler(new Vector3(0f, 0f,UnityEngine.Random.Range(-3f,3f)));
        }

        // Sets one flag by health band. Flags set at higher health remain until health reaches 0
        // or below, which clears all three.
        if(selfInfo.health < selfInfo.earth*.25f)
        {
            PlayerAttributes.Instance.SetAttribute("TEMP_MESS_WITH_UI_STATIC", 1);
        }
        else if (selfInfo.health < selfInfo.earth * .5f)
        {
            PlayerAttributes.Instance.SetAttribute("REMOVE_COMBAT_TEXT", 1);
        }
        else if (selfInfo.health < selfInfo.earth * .75f)
        {
            PlayerAttributes.Instance.SetAttribute("TEMP_MESS_WITH_UI_INVERT", 1);
        }

        if(selfInfo.health <= 0)
        {
            PlayerAttributes.Instance.SetAttribute("TEMP_MESS_WITH_UI_INVERT", 0);
            PlayerAttributes.Instance.SetAttribute("TEMP_MESS_WITH_UI_STATIC", 0);
            PlayerAttributes.Instance.SetAttribute("REMOVE_COMBAT_TEXT", 0);
        }
    }

    public bool IsDead()
    {
        return isDead;
    }

    public bool HasAbility(string abilityName)
    {
        return selfInfo.HasAbility(abilityName);
    }

    /// <summary>
    /// Replaces the prey with its summoned creature. ROUND effects and the turn count are cleared,
    /// and HealthManager, the status effects and the action layout are pointed at the new prey.
    /// Phase, opener state and seqeuenceIndex carry over. The old prey is kept in dismissedPrey and
    /// is not destroyed by this method.
    /// </summary>
    public void SummonCreature()
    {
        string creatureName = selfInfo.summonedCreatureName;
        disallowedActions = new List<string>();
        statusEffects.RemoveEffectsWithTick("ROUND");
        turnsTaken = 0;
        dismissedPrey = selfInfo;
        GameObject status_Enemy = (GameObject)Instantiate(Resources.Load(ResourceCalls.Prey(creatureName)), Vector3.zero, Quaternion.identity);
        selfInfo = status_Enemy.GetComponent<PreyInformation>();
        selfInfo.Load();
        
        status_Enemy.transform.parent = gameObject.transform;
        // The new prey sits slightly behind the local origin.
        status_Enemy.transform.localPosition = Vector3.zero + (Vector3.back*.2f);
        animationElement = status_Enemy.GetComponent<CombatAnimationElement>();
        animationElement.StartCombat(true);
        hp.UpdatePrey(selfInfo);
        statusEffects.UpdatePrey(selfInfo);
        ac.ForceResize();

        if (dismissedPrey.HasAbility("SUMMON_CREATOR"))
        {
            statusEffects.AddEffect("PROTEC", "ROUND", 10000);
        }

        if(dismissedPrey.HasAbility("SCATTER"))
        {
            // A creature spawned by SCATTER starts at 75% of its raw_earth.
            selfInfo.health = selfInfo.raw_earth*.75f;
        }

        if (selfInfo.HasAbility("BALL_DEFENSE"))
        {
            selfInfo.ActivateAbility("ARMOR");
        }
    }

    /// <summary>
    /// Only "bluerat" is handled. It edits the shared BLUE_RAT_CHARGE flavor texts in place,
    /// replacing each '&amp;', so a later call finds nothing left to replace.
    /// </summary>
    public void UpdateFlavorText(string casename)
    {
        switch(casename)
        {
            case "bluerat":
                ActionManager.Action rats = ActionManager.Instance.GetAction("BLUE_RAT_CHARGE");
                for (int i = 0; i < rats.enemyflavorTexts.Length; i++)
                {
                    rats.enemyflavorTexts[i] = rats.enemyflavorTexts[i].Replace("&", "<color blue><italic>Beatific Underground Redolence Now Meandering Eternally!!!</italic></color>");
                }
                break;
        }
    }
}
