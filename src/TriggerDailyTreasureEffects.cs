/*
 * On start, runs each held treasure's Daily costs once, then destroys its GameObject.
 */
using System;
using UnityEngine;

public class TriggerDailyTreasureEffects : MonoBehaviour
{
	private void Start()
	{
		TreasureManager.Instance.ApplyEffectsOnDayTransition();
		global::UnityEngine.Object.Destroy(base.gameObject);
	}
}
