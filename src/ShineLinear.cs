/*
 * Sweeps a shine band across the material along sweepCurve, optionally widening it first and
 * narrowing it afterwards. OnStart runs from both Awake and OnEnable; it refetches the material,
 * resets progress and pushes the inspector values, and it arms the loop only when onStart is set.
 * Update then waits out timeDelay. After that, at each random interval it restarts ShineFade once
 * the previous sweep has finished, or at once if ignoreFullFade is set. Update and the coroutine
 * share currentShine as sweep progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShineLinear : MonoBehaviour
{
	public Material mat;
	SpriteRenderer rend;
	public float currentShine;
	public Color tintColor = Color.clear;
	public float rate;	
	public float time_between;
	public float random_start;
	float random_offset;
	public float time;
	public float timeDelay;
	public float ovalRatio = 1;
	public float widthShine;
	public float alphamax = 1;
	public float alphamin;
	public AnimationCurve sweepCurve = AnimationCurve.Linear(0,0,1,1);
	public Vector3 effectorigin = new Vector3(0, 0, 0);
	public bool onStart = true;
	public bool ignoreFullFade;
	bool started;
	public bool widthGrow;
	Coroutine FadeRoutine;


	void Awake()
	{
		started = false;
		random_offset = random_start;
		OnStart();
	}

	void OnStart()
	{
		mat = GetComponent<Renderer>().material;
		rend = GetComponent<SpriteRenderer>();
		currentShine = 0;
		if(mat == null)
		{
			return;
		}

		mat.SetFloat("_AlphaMin", alphamin);
		mat.SetFloat("_AlphaMax", alphamax);
		mat.SetFloat("_ShineWidth", 0);
		mat.SetColor("_Color", tintColor);


		if (mat.HasProperty("_OvalRatio"))
		{
			mat.SetFloat("_OvalRatio", ovalRatio);
		}
		if (!widthGrow)
		{
			mat.SetFloat("_ShineWidth", widthShine);
		}
		mat.SetFloat("_ShineLocation", sweepCurve.Evaluate(currentShine));
		if (effectorigin != new Vector3(0, 0, 0))
		{
			mat.SetFloat("_EffectOriginX", effectorigin.x);
			mat.SetFloat("_EffectOriginY", effectorigin.y);
			mat.SetFloat("_Orientation", effectorigin.z);
		}
		// random_offset was captured once in Awake, so calling OnStart again on re-enable reuses
		// the original spread rather than the last rolled wait.
		random_start = Random.Range(time_between, time_between + random_offset);
		if (onStart)
		{
			started = true;
		}
		else
		{
			if (widthGrow == false)
			{
				mat.SetFloat("_ShineWidth", widthShine);
			}
			mat.SetFloat("_ShineLocation", sweepCurve.Evaluate(0));
		}
	}

	// Update is called once per frame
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

		if (started == true)
		{
			if (timeDelay <= 0)
			{
				time += Time.deltaTime;
				if (time >= random_start)
				{
					// ShineFade sets currentShine back to 0 when done, so without ignoreFullFade a
					// due sweep keeps waiting, retried every frame, until the running one ends.
					if(currentShine <= 0 || ignoreFullFade == true)
					{
						if (FadeRoutine != null)
						{
							
							currentShine = 0;
							StopCoroutine(FadeRoutine);

						}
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
	}

	void OnEnable()
	{
		OnStart();
	}

	void OnDisable()
	{
		// Clears the band so the material shows no shine while disabled.
		mat.SetFloat("_ShineWidth", 0);
	}
	IEnumerator ShineFade()
	{
		var shineWidth = 0.0f;
		var widthTarget = 0.0f;
		mat.SetFloat("_ShineLocation", sweepCurve.Evaluate(0));
		if(widthGrow)
		{
			if(widthShine > 0)
			{
				widthTarget = widthShine;
			}
			else
			{
				// Without a widthShine value, the width already on the material becomes the grow
				// target.
				widthTarget = mat.GetFloat("_ShineWidth");
			}
			mat.SetFloat("_ShineWidth", 0);
		}
		else if(widthShine > 0)
		{			
			mat.SetFloat("_ShineWidth", widthShine);
		}

		if (effectorigin != new Vector3(0, 0, 0))
		{
			mat.SetFloat("_EffectOriginX", effectorigin.x);
			mat.SetFloat("_EffectOriginY", effectorigin.y);
			mat.SetFloat("_Orientation", effectorigin.z);
		}
		if(widthGrow)
		{
			while (shineWidth < widthTarget)
			{
				mat.SetFloat("_ShineWidth", shineWidth);
				shineWidth += Time.deltaTime * rate;

				yield return new WaitForEndOfFrame();
			}
		}
		
		while(Mathf.Abs(currentShine) < 1)
		{
			mat.SetFloat("_ShineLocation", sweepCurve.Evaluate(currentShine));
			// With rate 0.5 the sweep takes about 2 seconds; the curve maps linear progress to
			// band position.
			currentShine += Time.deltaTime * rate;

			yield return new WaitForEndOfFrame();
		}
		
		// shineWidth is above 0 only when widthGrow grew it, so this shrink runs only in that
		// mode.
		while(shineWidth > 0)
		{
			shineWidth -= Time.deltaTime * rate;
			mat.SetFloat("_ShineWidth", shineWidth);

			yield return new WaitForEndOfFrame();
		}
		currentShine = 0;
	}
}
