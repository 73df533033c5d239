/*
 * Spawns prefab after a delay, either directly or through FXManager, which loads a same-named
 * prefab from Resources under Effects and tracks it under a new id.
 */
using System;
using System.Collections;
using UnityEngine;

public class InstantiatePrefab : MonoBehaviour
{
	public void AfterSeconds(float seconds)
	{
		this.BeginInstantiate(seconds);
	}

	public void AfterSeconds(string seconds)
	{
		float delay;
		// Text that does not parse as a float spawns with no delay.
		if (float.TryParse(seconds, out delay))
		{
			this.BeginInstantiate(delay);
			return;
		}
		this.BeginInstantiate(0f);
	}

	public void BeginInstantiate(float seconds)
	{
		base.StartCoroutine(this.Instantiate(seconds));
	}

	private IEnumerator Instantiate(float time = 0f)
	{
		yield return new WaitForSeconds(time);
		if (this.useFXManager)
		{
			FXManager.Instance.StartEffect(this.prefab.name, string.Empty, string.Empty);
		}
		else
		{
			// UnityEngine.Object is named explicitly because this class's own Instantiate
			// coroutine shares the name.
			UnityEngine.Object.Instantiate<GameObject>(this.prefab);
		}
		yield break;
	}

	public GameObject prefab;

	public bool useFXManager;
}
