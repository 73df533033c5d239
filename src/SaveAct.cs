/*
 * On start, sets ACT_<actNumber>_COMPLETE to 1 globally, records collected treasures, then
 * destroys its GameObject.
 */
using System;
using UnityEngine;

public class SaveAct : MonoBehaviour
{
	public int actNumber = 1;

	private void Start()
	{
		GlobalAttributes.Instance.SetAttribute("ACT_" + this.actNumber + "_COMPLETE", 1f);
		TreasureManager.Instance.SaveAllPlayerTreasures();
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
