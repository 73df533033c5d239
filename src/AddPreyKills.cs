/*
 * On start, reports kills to the prey environment manager, counting zero as one and sending null
 * names as empty.
 */
using UnityEngine;

public class AddPreyKills : MonoBehaviour
{
	public string preyName;
	public int kills;

	void Start ()
	{
		if (kills == 0)
		{
			kills = 1;
		}
		if (preyName == string.Empty || preyName == null)
		{
			PreyEnvironmentManager.Instance.AddPreyKills(kills, string.Empty);
		}
		else
		{
			PreyEnvironmentManager.Instance.AddPreyKills(kills, preyName);
		}
	}
}
