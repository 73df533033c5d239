/*
 * Runs a repeating shine on this renderer's material: a band widens at rate per second, then
 * _AlphaMax fades at fadeoutRate down to alphamin and everything resets. Update waits out
 * timeDelay, then at each random interval starts ShineFade if idle or FadeOut if a shine is
 * running. FadeRoutine is shared state: non-null means a shine is in progress, and FadeOut clears
 * it when done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShineGrow : MonoBehaviour
{
    public Material mat;
	SpriteRenderer rend;
	public float currentShine;
	public Color tintColor = Color.clear;
	public float rate;
	public float fadeoutRate;
	public float time_between;
	public float random_start;
	float random_offset;
	public float time;
	public float timeDelay;
	public float ovalRatio = 1;
	public float widthShine;
	public float alphamax = 1;
	public float alphamin;
	public Vector3 effectorigin = new Vector3(0,0,0);
	public bool onStart = true;
	Coroutine FadeRoutine;
	public bool limited= true;


	private void Start()
	{
		rend = GetComponent<SpriteRenderer>();
		mat = GetComponent<Renderer>().material;
		mat.SetFloat("_AlphaMin", alphamin);
		mat.SetFloat("_AlphaMax", alphamax);
		mat.SetFloat("_ShineLocation", 0);
		mat.SetFloat("_ShineWidth", 0);
		mat.SetColor("_Color", tintColor);
		if (mat.HasProperty("_OvalRatio"))
		{
			mat.SetFloat("_OvalRatio", ovalRatio);
		}
		if (effectorigin != new Vector3(0, 0, 0))
		{
			mat.SetFloat("_EffectOriginX", effectorigin.x);
			mat.SetFloat("_EffectOriginY", effectorigin.y);
			mat.SetFloat("_Orientation", effectorigin.z);
		}
		random_offset = random_start;
		// The inspector value of random_start becomes the spread: with time_between 2 and
		// random_start 1, each wait is between 2 and 3 seconds.
		random_start = Random.Range(time_between, time_between + random_offset);
		if (onStart && timeDelay == 0)
		{
			FadeRoutine = StartCoroutine(ShineFade());
		}
	}

	void Update()
	{
		if (rend != null)
		{
			// Mirrors the sprite's alpha so the shine fades along with the sprite.
			mat.SetFloat("_Alpha", rend.color.a);
		}
		else
		{
			mat.SetFloat("_Alpha", 1);
		}

		if(timeDelay <= 0)
		{
			time += Time.deltaTime;
			if (time >= random_start)
			{
				
				if(FadeRoutine != null)
				{
					StartCoroutine(FadeOut());
					random_start = Random.Range(time_between, time_between + random_offset);
					time = 0;
				}
				else
				{
					FadeRoutine = StartCoroutine(ShineFade());
					random_start = Random.Range(time_between, time_between + random_offset);
					time = 0;
				}
			}
		}
		else
		{
			timeDelay -= Time.deltaTime;
			if (onStart && timeDelay <= 0)
			{
				FadeRoutine = StartCoroutine(ShineFade());
			}
		}
		
	}

	IEnumerator ShineFade()
	{
		mat.SetFloat("_EffectOriginX", effectorigin.x);
		mat.SetFloat("_EffectOriginY", effectorigin.y);
		mat.SetFloat("_Orientation", effectorigin.z);
		// widthShine doubles as progress; with rate 2 it reaches 1 in about half a second, and
		// with limited off it keeps widening until FadeOut stops this routine.
		while (widthShine < 1 || !limited)
		{					
			mat.SetFloat("_ShineWidth", widthShine);			
			widthShine += Time.deltaTime * rate;

			yield return new WaitForEndOfFrame();
		}	
		StartCoroutine(FadeOut());
	}

	IEnumerator FadeOut()
	{
		StopCoroutine(FadeRoutine);
		var currentAlpha = mat.GetFloat("_AlphaMax");
		while (currentAlpha > alphamin)
		{			
			currentAlpha -= Time.deltaTime * fadeoutRate;
			mat.SetFloat("_AlphaMax", currentAlpha);

			yield return new WaitForEndOfFrame();
		}		
		mat.SetFloat("_ShineWidth", 0);			
		mat.SetFloat("_AlphaMax", alphamax);
		FadeRoutine = null;
		widthShine = 0;
		StopCoroutine(FadeOut());		
	}
}
