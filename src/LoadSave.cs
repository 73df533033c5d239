/*
 * Loads a saved game state on start. The state name comes from a player attribute when enabled, or
 * falls back to CURRENT_STATE when empty.
 */
using UnityEngine;

public class LoadSave : MonoBehaviour
{
	private void Start()
	{
		if (usePlayerAttribute)
		{
			stateName = PlayerAttributes.Instance.GetAttributeString(playerAttributeToPullFrom);
		}

		if (stateName == string.Empty)
		{
			stateName = "CURRENT_STATE";
		}
		SaveAndLoad.LoadGameState(this.stateName);
	}

	private void Update()
	{
	}

	public string stateName;

	public string playerAttributeToPullFrom;

	public bool usePlayerAttribute;
}
