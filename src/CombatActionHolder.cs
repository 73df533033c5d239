/*
 * Parses the action list with XMLParser in Awake and publishes it through the static Instance. It
 * answers lookups by ID, or by tag, where "ANY" matches every action.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CombatActionHolder : MonoBehaviour
{
    public static CombatActionHolder Instance;

    public ActionManager.Action[] actions;

    private void Awake()
    {
        Instance = this;

        actions = XMLParser.GetActionList();
    }

    /// <summary>
    /// Linear scan returning the first action whose ID matches, or null when none does.
    /// </summary>
    public ActionManager.Action GetAction(string actionID)
    {
        foreach(ActionManager.Action act in actions)
        {
            if(act.actionID == actionID)
            {
                return act;
            }
        }
        return null;
    }

    public string[] GetAllActionsWithTag(string tag)
    {
        List<string> result = new List<string>();

        foreach(ActionManager.Action act in actions)
        {
            if(act.tags.Contains(tag) || tag == "ANY")
            {
                result.Add(act.actionID);
            }
        }

        return result.ToArray();
    }
}
