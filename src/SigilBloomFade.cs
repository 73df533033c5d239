/*
 * Lowers the material's _Bloom from its starting value at fadeSpeed per second until it reaches
 * fadeMin; going from 2 to 0.5 at speed 1 takes about 1.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SigilBloomFade : MonoBehaviour
{

	public float fadeSpeed;
	public float fadeMin;
	float fadeAmount;

	void Start()
	{
		fadeAmount = GetComponent<Renderer>().material.GetFloat("_Bloom");
		StartCoroutine(FadeOutBloom());
	}

	IEnumerator FadeOutBloom()
	{
		while (fadeAmount > fadeMin)
		{
			GetComponent<Renderer>().material.SetFloat("_Bloom", fadeAmount);
			fadeAmount -= Time.deltaTime * fadeSpeed;

			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();
	}
}
