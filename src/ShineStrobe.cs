/*
 * Fires bursts of jittery shine on this material: each burst drives _ShineLocation from Perlin
 * noise for a random time, then slides it down to 0. One burst starts in Start and another at each
 * random interval from Update. Update neither waits for nor stops a running burst, so bursts can
 * run together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShineStrobe : MonoBehaviour
{
	private Material mat;
	SpriteRenderer rend;
	public float currentShine;
	public Color tintColor = Color.clear;
	public float rate;
	public float ovalRatio = 1;
	public float widthShine;
	public float alphamax = 1;
	public float alphamin;
	float time;
	float random_offset;
	public float time_between;
	public float random_start;
	public float time_burst;
	public float random_burst;
	public Vector3 effectorigin = new Vector3(0, 0, 0);

	void Start()
	{
		mat = GetComponent<Renderer>().material;
		rend = GetComponent<SpriteRenderer>();
		mat.SetFloat("_AlphaMin", alphamin);
		mat.SetFloat("_AlphaMax", alphamax);
		if (mat.HasProperty("_OvalRatio"))
		{
			mat.SetFloat("_OvalRatio", ovalRatio);
		}
		random_offset = random_start;
		// The inspector value of random_start becomes the spread above time_between for each
		// interval.
		random_start = Random.Range(time_between, time_between + random_offset);
		StartCoroutine(ShineFade());
	}

	void Update()
	{
		if (rend != null)
		{
			mat.SetFloat("_Alpha", rend.color.a);
		}
		else
		{
			mat.SetFloat("_Alpha", 1);
		}
		time += Time.deltaTime;
		if (time >= random_start)
		{
			StartCoroutine(ShineFade());
			random_start = Random.Range(time_between, time_between + random_offset);
			time = 0;
		}
	}

	IEnumerator ShineFade()
	{

		var currentTime = 0f;
		// Burst length is drawn from time_burst up to time_burst plus random_burst seconds.
		var burstTime = Random.Range(time_burst, time_burst + random_burst);
		while (currentTime < burstTime)
		{
			currentTime += Time.deltaTime;
			if (effectorigin != new Vector3(0, 0, 0))
			{
				mat.SetFloat("_EffectOriginX", effectorigin.x);
				mat.SetFloat("_EffectOriginY", effectorigin.y);
				mat.SetFloat("_Orientation", effectorigin.z);
			}
			mat.SetFloat("_ShineLocation", currentShine);
			if (widthShine > 0)
			{
				mat.SetFloat("_ShineWidth", widthShine);
			}

			currentShine = Mathf.PerlinNoise((rate * Time.time), (rate * Time.time));


			yield return new WaitForEndOfFrame();
		}
		while (currentShine > 0)
		{
			// From 0.6 at rate 2 this takes about 0.3 seconds; the last value written can be
			// slightly below 0.
			currentShine -= Time.deltaTime * rate;
			mat.SetFloat("_ShineLocation", currentShine);

			yield return new WaitForEndOfFrame();
		}
	}
}
