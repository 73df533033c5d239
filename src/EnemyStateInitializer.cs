/*
 * Applies a named starting configuration to an enemy. Awake reads the state name from the
 * TEMP_ENEMYSTATE player attribute, and SetState copies the matching entry onto PreyInformation:
 * element values, abilities, attack pattern and opener. It also renames stance names on the
 * object's CombatAnimationElement and tell names on its EnemyTells. The attribute is cleared only
 * when a state matched; an unmatched name leaves it set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyStateInitializer : MonoBehaviour
{
    [System.Serializable]
    public class EnemyStartingState
    {
        [System.Serializable]
        public struct TellNameSwap
        {
            public TellNameSwap(string oldStanceName, string newStanceName, bool isAdd = false)
            {
                stanceName = oldStanceName;
                newName = newStanceName;
                add = isAdd;
            }

            public string stanceName;
            public string newName;
            public bool add;
        }

        public string name;

        /// <summary>
        /// These values are written straight onto PreyInformation, and earth is also copied to
        /// raw_earth.
        /// </summary>
        public int air;
        public int fire;
        public int water;
        public int earth;

        /// <summary>
        /// Empty arrays in a state leave the existing values on PreyInformation as they are.
        /// </summary>
        public string[] addAbilities;
        public string[] removeAbilities;

        public string[] attackPattern;
        public string[] openingAttacks;

        public TellNameSwap[] renameTell;
    }

    public EnemyStartingState[] states;

    private PreyInformation preyInfo;

    public void Awake()
    {
        preyInfo = transform.GetComponent<PreyInformation>();

        if (preyInfo == null)
        {
            // This script attached to a non-prey object
            Destroy(this);
            return;
        }

        // This runs in Awake, so the attribute has to be set before this enemy is created.
        string state = PlayerAttributes.Instance.GetAttributeString("TEMP_ENEMYSTATE");
        SetState(state);
    }

    public void SetState(string stateName)
    {
        var found = false;

        if (states.Length > 0)
        {
            for (int i = 0; i < states.Length; ++i)
            {
                var state = states[i];
                // No break follows a match, so if several entries share a name, each is applied in
                // order and later ones overwrite earlier ones.
                if (state.name.ToLower() == stateName.ToLower())
                {
                    found = true;
                    preyInfo.air = state.air;
                    preyInfo.fire = state.fire;
                    preyInfo.water = state.water;
                    preyInfo.earth = state.earth;
                    preyInfo.raw_earth = preyInfo.earth;

                    if (state.addAbilities.Length > 0)
                    {
                        // AddRange keeps duplicates, so an ability already present ends up listed
                        // twice.
                        preyInfo.Abilities.AddRange(state.addAbilities);
                    }
                    if (state.removeAbilities.Length > 0)
                    {
                        for (int r = 0; r < state.removeAbilities.Length; r++)
                        {
                            string ability = state.removeAbilities[r];

                            // Each pass removes one copy, and the loop repeats while HasAbility
                            // still reports the ability.
                            while (preyInfo.HasAbility(ability))
                            {
                                // Remove the ability itself, or else its PASSIVE_ variant
                                if (preyInfo.Abilities.Contains(ability))
                                {
                                    preyInfo.Abilities.Remove(ability);
                                }
                                else if (preyInfo.Abilities.Contains("PASSIVE_" + ability))
                                {
                                    preyInfo.Abilities.Remove("PASSIVE_" + ability);
                                }
                            }
                        }
                    }
                    if (state.attackPattern.Length > 0)
                    {
                        preyInfo.actions = state.attackPattern;
                    }
                    if (state.openingAttacks.Length > 0)
                    {
                        // A non-empty opener list also turns usesOpener on.
                        preyInfo.usesOpener = true;
                        preyInfo.opener = state.openingAttacks;
                    }
                    if (state.renameTell.Length > 0)
                    {
                        CombatAnimationElement anim = preyInfo.GetComponent<CombatAnimationElement>();
                        EnemyTells tells = preyInfo.GetComponent<EnemyTells>();
                        
                        if (anim != null)
                        {
                            // Each stance takes at most the first matching rename. The match is on
                            // the whole name, so a stance that already holds aliases matches only
                            // its full string.
                            for (int j = 0; j < anim.stances.Length; j++)
                            {
                                for (int k = 0; k < state.renameTell.Length; k++)
                                {
                                    var rename = state.renameTell[k];
                                    
                                    if (anim.stances[j].name.ToLower() == rename.stanceName.ToLower())
                                    {
                                        if (rename.add)
                                        {
                                            // Appended with no space after the comma, since
                                            // SetStance/TellStance do not trim aliases.
                                            anim.stances[j].name += "," + rename.newName;
                                        }
                                        else
                                        {
                                            anim.stances[j].name = rename.newName;
                                        }
                                        break;
                                    }
                                }
                            }
                        }

                        if (tells != null && tells.actionTell != null)
                        {
                            // This is effectively the same as above, but with the
                            // other dependant scripted associated as enemy tells
                            // differentiates from combat stances
                            for (int j = 0; j < tells.actionTell.Length; j++)
                            {
                                for (int k = 0; k < state.renameTell.Length; k++)
                                {
                                    var rename = state.renameTell[k];

                                    if (tells.actionTell[j].state.ToLower() == rename.stanceName.ToLower())
                                    {
                                        if (rename.add)
                                        {
                                            tells.actionTell[j].state += "," + rename.newName;
                                        }
                                        else
                                        {
                                            tells.actionTell[j].state = rename.newName;
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Reset attribute as we're finished with it
        if (found)
        {
            PlayerAttributes.Instance.SetAttribute("TEMP_ENEMYSTATE", string.Empty);
        }
    }
}
