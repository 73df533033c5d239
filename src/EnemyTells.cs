/*
 * Holds the descriptive tell text for an enemy, keyed by comma-separated state names that
 * EnemyStateInitializer can rename. The two-argument lookup tries the element name before the
 * action name.
 */
using System;
using UnityEngine;

public class EnemyTells : MonoBehaviour
{
    [Serializable]
    public struct TellState
    {
        public TellState(string state = "", string description = "")
        {
            this.state = state;
            this.description = description;
        }

        public string state;

        [TextArea]
        public string description;
    }

    public TellState[] actionTell;

    public string GetTell(string action, string element)
    {
        string output = string.Empty;
        output = GetTell(element, false);
        if(output != string.Empty)
        {
            return output;
        }
        output = GetTell(action, false);
        return output; //Note: GetTell always returns string.Empty (a.k.a. "") if no tell is found.
    }
    /// <summary>
    /// The first entry with a matching alias wins, and the comparison ignores case but not spaces.
    /// With remove, that entry is dropped by copying the later entries down one place: of A, B, C
    /// with B matched, the array becomes A, C.
    /// </summary>
    public string GetTell(string name, bool remove = false)
    {
        for(int i = 0; i < actionTell.Length; i++)
        {
            string[] tScript = actionTell[i].state.Split(new char[]{','});
            for(int s = 0; s < tScript.Length; s++)
            {
                if(name.ToLower() == tScript[s].ToLower())
                {
                    string output = actionTell[i].description;
                    if(remove)
                    {
                        TellState[] newTells = new TellState[actionTell.Length - 1];
                        int plusOne = 0;
                        for(int t = 0; t < newTells.Length; t++)
                        {
                            if(t == i)
                            {
                                plusOne++;
                            }
                            newTells[t] = this.actionTell[t + plusOne];
                        }
                        actionTell = newTells;
                    }
                    return output;
                }
            }
        }
        return string.Empty;
    }
}
