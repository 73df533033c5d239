/*
 * Holds the game's version string and compares two version strings number by number, returning 1,
 * -1 or 0.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class GameVersion : MonoBehaviour
{
	public static GameVersion Instance;

	public static string VERSION = "0.3.10.190410";

	public void Awake()
	{
		Instance = this;
	}

	public int CompareVersions(string a, string b)
	{
		List<string> a_list = new List<string>();
		// Splitting on non-digit runs leaves an empty first entry when a string starts with a
		// non-digit, which the next lines drop.
		a_list.AddRange(Regex.Split(a, @"\D+"));
		List<string> b_list = new List<string>();
		b_list.AddRange(Regex.Split(b, @"\D+"));

		if (a_list.Count > 0 && a_list[0] == string.Empty)
			a_list.RemoveAt(0);

		if (b_list.Count > 0 && b_list[0] == string.Empty)
			b_list.RemoveAt(0);

		if (a_list.Count < b_list.Count)
			return -CompareVersions(b, a);

		for (int i = 0; i < a_list.Count; ++i)
		{
			// After the swap above the shorter list is b; its missing or unparsable parts count as
			// 0, so "1.2" equals "1.2.0".
			int a_value = int.TryParse(a_list[i], out a_value) ? a_value : 0;
			int b_value = (b_list.Count <= i) ? 0 : (int.TryParse(b_list[i], out b_value) ? b_value : 0);
			
			if (a_value > b_value)
				return 1;
			if (a_value < b_value)
				return -1;
		}
		return 0;
	}
}
