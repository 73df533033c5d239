/*
 * Builds path strings for prey assets, hunting backgrounds and combat buttons, and compares names
 * with the current room, passing names through Format first.
 */
using System;
using UnityEngine;

public class ResourceCalls
{
	public static string Prey(int preyID)
	{
		string preyName = StalkingPhaseEventGenerator.master_prey_list[preyID];
		return ResourceCalls.Prey(preyName);
	}

	public static string Prey(string preyName)
	{
		preyName = ResourceCalls.Format(preyName);
		return "Prey/" + preyName + "/" + preyName;
	}
	
	public static string MasteryText(string preyName)
	{
		preyName = ResourceCalls.Format(preyName);
		return "Prey/" + preyName + "/" + preyName + "_MASTERY";
	}
	
	public static string HuntingBackground(string bkgName)
	{
		return "Backgrounds/HuntingGrounds/" + bkgName;
	}

	public static string CombatUIButtons(string category)
	{
		return "UI/Combat UI/element buttons/" + category;
	}

	/// <summary>
	/// Removes every space, lowercases, then drops "(clone)" and "xml/" wherever they appear, e.g.
	/// "Grey Wolf(Clone)" becomes "greywolf".
	/// </summary>
	public static string Format(string oldString)
	{
		string text = oldString.Replace(" ", string.Empty);
		text = text.ToLower().Replace("(clone)", string.Empty);
		text = text.ToLower().Replace("xml/", string.Empty);
		return text;
	}

	/// <summary>
	/// Suffix match on formatted names, so "base" matches a current room formatted as "lair_base".
	/// </summary>
	public static bool IsCurrentRoom(string check)
	{
		string value = ResourceCalls.Format(check);
		return ResourceCalls.GetCurrentRoom().EndsWith(value);
	}

	public static string GetCurrentRoom()
	{
		return ResourceCalls.Format(EventChanger.Instance.event_prefab_name_cache);
	}
}
