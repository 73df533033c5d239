/*
 * Replays a tutorial elemental clash each time a watched player attribute reaches 1. Start
 * prepares both combatants and the prey's hunting background. WaitForTrigger then waits for the
 * attribute to reach 1, reads the player and enemy element codes and restarts Animate. It waits
 * for the attribute to return to 0 before re-arming itself. Animate spawns the gem animation, sets
 * FMOD parameters from the matchup, plays attack poses for about a second, waits out the gem clip
 * and then eases both sides into idle or death.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class TutorialCombatManager : MonoBehaviour
{
    public CombatAnimationElement pc;
    public CombatAnimationElement enemy;

    public GameObject gemAnimatior;
    /// <summary>
    /// The live instance of gemAnimatior. Animate destroys any previous instance before creating a
    /// new one, and OnDestroy removes the last one.
    /// </summary>
    GameObject animator;

    public string attackTrigger;

    Coroutine animationCoroutine;

    public string backgroundName;

    [SerializeField]
    public StudioEventEmitter emitter;

    // Start is called before the first frame update
    void Start()
    {
        pc.NonCombatInit();
        enemy.NonCombatInit();

        // Loads a prefab whose path comes from ResourceCalls.HuntingBackground and gives its
        // HuntingBackground to the enemy before resizing the enemy for combat.
        GameObject loadGO = Resources.Load(ResourceCalls.HuntingBackground(backgroundName)) as GameObject;
        enemy.GetComponent<PreyInformation>().SetHuntingBackground(loadGO.GetComponent<HuntingBackground>());
        enemy.GetComponent<PreyInformation>().CombatResize();
        StartCoroutine(WaitForTrigger());

        animationCoroutine = null;
    }

    private IEnumerator WaitForTrigger()
    {
        Debug.Log(attackTrigger);
        yield return new WaitUntil(() => PlayerAttributes.Instance.GetAttribute(attackTrigger) == 1);

        ActionManager.Action.attributeType playerAttr = AttributeTypeHelper((int)PlayerAttributes.Instance.GetAttribute("TEMP_PLAYER_TYPE"));
        ActionManager.Action.attributeType enemyAttr = AttributeTypeHelper((int)PlayerAttributes.Instance.GetAttribute("TEMP_ENEMY_TYPE"));

        // Stopping the running Animate lets a new trigger restart the sequence; Animate itself
        // destroys the old gem animator.
        if(animationCoroutine != null)
        {
            StopCoroutine(animationCoroutine);
        }

        animationCoroutine = StartCoroutine(Animate(playerAttr, enemyAttr));

        // Waiting for 0 before re-arming means each rise to 1 starts exactly one animation,
        // however long the attribute stays at 1.
        yield return new WaitUntil(() => PlayerAttributes.Instance.GetAttribute(attackTrigger) == 0);

        StartCoroutine(WaitForTrigger());

        yield break;
    }

    /// <summary>
    /// Maps element code 0 to Fire, 1 to Air and 2 to Water; every other value, negatives included,
    /// gives Earth. This method never returns None.
    /// </summary>
    public ActionManager.Action.attributeType AttributeTypeHelper(int input)
    {
        switch (input)
        {
            case 0:
                return ActionManager.Action.attributeType.Fire;
            case 1:
                return ActionManager.Action.attributeType.Air;
            case 2:
                return ActionManager.Action.attributeType.Water;
            default:
                return ActionManager.Action.attributeType.Earth;
        }
    }

    IEnumerator Animate(ActionManager.Action.attributeType playerAttribute, ActionManager.Action.attributeType enemyAttribute)
    {
        if (animator != null)
        {
            Destroy(animator);
        }

        animator = Instantiate(gemAnimatior);
        GameObject playerGem = animator.transform.Find("PlayerGem").gameObject;
        GameObject enemyGem = animator.transform.Find("EnemyGem").gameObject;

        bool playerAlive = true;
        // The enemy is shown dying when TEMP_COMBAT_TUTORIAL_ENEMY_DEAD is nonzero; the player is
        // never shown dying here.
        bool enemyAlive = (PlayerAttributes.Instance.GetAttribute("TEMP_COMBAT_TUTORIAL_ENEMY_DEAD") == 0);

        ActionManager.Action.attributeType winningAttribute = ActionManager.DetermineWinner(playerAttribute, enemyAttribute);

        //For every possible attribute type, index them for the audio parameters.
        Dictionary<ActionManager.Action.attributeType, int> AttributeIndex = new Dictionary<ActionManager.Action.attributeType, int>();
        AttributeIndex.Add(ActionManager.Action.attributeType.None, 0);
        AttributeIndex.Add(ActionManager.Action.attributeType.Air, 1);
        AttributeIndex.Add(ActionManager.Action.attributeType.Earth, 2);
        AttributeIndex.Add(ActionManager.Action.attributeType.Fire, 3);
        AttributeIndex.Add(ActionManager.Action.attributeType.Water, 4);

        emitter.Stop();
        emitter.Play();
        Debug.Log(AttributeIndex[playerAttribute]);
        // The parameters use the dictionary codes, so Fire against Water sends 3 and 4. The
        // winner's code is also sent, or 0 when the matchup yields None.
        emitter.SetParameter("COMBAT_PLAYER_ELEM", AttributeIndex[playerAttribute]);
        emitter.SetParameter("COMBAT_ENEMY_ELEM", AttributeIndex[enemyAttribute]);
        emitter.SetParameter("COMBAT_ELEM_WIN", AttributeIndex[winningAttribute]);

        if (winningAttribute != ActionManager.Action.attributeType.None)
        {
            // As in ActionManager: when the enemy wins, the animator is mirrored and the gems swapped.
            bool playerWins = winningAttribute == playerAttribute;
            if (!playerWins) animator.transform.localScale = new Vector3(-1, 1, 1);
            playerGem.GetComponent<CombatGemElement>().SetGem(playerWins ? playerAttribute : enemyAttribute);
            enemyGem.GetComponent<CombatGemElement>().SetGem(playerWins ? enemyAttribute : playerAttribute);

            // A Fire, Air or Water winner plays CombatGemVictory; any other winner, such as Earth,
            // plays CombatGemNeutral.
            switch (winningAttribute)
            {
                case ActionManager.Action.attributeType.Fire:
                    animator.GetComponent<Animator>().Play("CombatGemVictory");

                    break;
                case ActionManager.Action.attributeType.Air:
                    animator.GetComponent<Animator>().Play("CombatGemVictory");
                    break;
                case ActionManager.Action.attributeType.Water:
                    animator.GetComponent<Animator>().Play("CombatGemVictory");
                    break;
                default:
                    animator.GetComponent<Animator>().Play("CombatGemNeutral");
                    break;
            }
        }
        else
        {
            playerGem.GetComponent<CombatGemElement>().SetGem(playerAttribute);
            enemyGem.GetComponent<CombatGemElement>().SetGem(enemyAttribute);

            animator.GetComponent<Animator>().Play("CombatGemNeutral");
        }

        float elapsed = 0;
        float percent = 0;

        bool sentTrigger = false;

        // percent grows by frame time, so the attack pose takes about one second. When the enemy
        // is dead, ENEMY_DEATH is sent once, as soon as percent passes 0.9.
        while (percent <= 1)
        {
            if(!sentTrigger)
            {
                if(!enemyAlive && percent > 0.9f)
                {
                    EventChanger.Instance.ActivateOption("ENEMY_DEATH",false);
                    sentTrigger = true;
                }
            }


            pc.AnimateAttack((percent) , false);
            enemy.AnimateAttack((percent) , false);

            percent += Time.deltaTime;
            elapsed += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        pc.AnimateAttack(1, false);
        enemy.AnimateAttack(1, false);

        // elapsed already counts the attack second, so this wait covers only the rest of the gem
        // clip. A 2.5-second clip adds about 1.5 seconds more.
        float clipLength = animator.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;

        while (elapsed < clipLength)
        {
            elapsed += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        Destroy(animator);
        percent = 0;
        // A second pass of about one second eases each side into idle, or into death for the enemy
        // when it is flagged dead.
        while (percent <= 1)
        {
            if (playerAlive)
            {
                pc.AnimateIdle(percent, false);
            }
            else
            {
                pc.AnimateDead(percent);
            }

            if (enemyAlive)
            {
                enemy.AnimateIdle(percent, false);
            }
            else
            {
                enemy.AnimateDead(percent);
            }

            percent += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // These final calls at 1 fix the end pose, because the loop's last percent is at most 1
        // and usually below it.
        if (playerAlive)
        {
            pc.AnimateIdle(1, false);
        }
        else
        {
            pc.AnimateDead(1);
        }
        if (enemyAlive)
        {
            enemy.AnimateIdle(1, false);
        }
        else
        {
            enemy.AnimateDead(1);
        }
        yield break;
    }

    private void OnDestroy()
    {
        Destroy(animator);
    }
}
