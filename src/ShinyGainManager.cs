/*
 * Plays a burst of sparkles cloned from a hidden template. Initialize picks a mode. One coroutine
 * spawns the sparkles and later closes them by clearing each UI_Element's isActive, and End
 * destroys the object. Animate interleaves spawning and closing in one frame loop, while
 * AnimateFullWait spawns them all first, starts the OpenTray effect, and then closes them.
 * FXManager.effectHolders goes up in Initialize and down in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShinyGainManager : MonoBehaviour {
	
	public List<GameObject> shins;
	public Sprite[] sprites;
	public Vector3 scale;
	public float amount;
	public float maxShins;
	public float minShinWait;
	public float shinWaitRatio;
	public float openTime;
	public float maxStagger;
	public float minStagger;
	public AnimationCurve staggerTween;
	public Vector2 squareOffset;
	public float clumpMod;
	public float spawnStagger;
	public float sparkleLifetime;
	public int groupNumber;
	public GameObject shinyPrefab;

	void Start () {
		// Clones copy the template's inactive state, so CreateShin activates each one.
		shinyPrefab.SetActive(false);
	}

	public void Initialize()
	{
		FXManager.Instance.effectHolders++;
		// Example: amount 7.8 floors to 7; with shinWaitRatio 0.5 that gives 3.5, so with
		// minShinWait 5 the spawn-all-first mode runs.
		amount = Mathf.Floor(amount);
		if (amount > maxShins)
		{
			amount = maxShins;
		}
		if (amount > 0)
		{
			if (amount * shinWaitRatio < minShinWait)
			{
				StartCoroutine(AnimateFullWait());
			}
			else
			{
				StartCoroutine(Animate());
			}
		}
		else
		{
			End();
		}
	}

	IEnumerator Animate()
	{
		shins = new List<GameObject>();
		var currentIn = 0;
		float elapsedTimeIn = 0;
		var currentOut = 0;
		float elapsedTimeOut = 0;
		var middle = maxStagger - minStagger;
		while (currentOut < amount)
		{			
			if (currentIn < amount)
			{
				float stagger = spawnStagger;
				if (elapsedTimeIn > stagger)				
				{
					if (currentIn > minShinWait)
					{
						// Past minShinWait, sparkles spawn in groups only when the remaining count
						// is a multiple of groupNumber. With amount 20, groupNumber 4 and
						// minShinWait 5, counts 6 and 7 spawn singly, then 4 at a time from 8,
						// never passing amount.
						if ((amount - currentIn) % groupNumber == 0)
						{
							for (int i = 0; i < groupNumber; i++)
							{
								shins.Add(CreateShin());
								currentIn++;
							}
						}
						else
						{
							shins.Add(CreateShin());
							currentIn++;
						}
					}
					else
					{
						shins.Add(CreateShin());
						if (currentIn == 0)
						{
							// openTime is divided once by the first sparkle's open_speed and used
							// in the final wait.
							openTime /= shins[0].GetComponent<UI_Element>().open_speed;
						}
						currentIn++;
					}
					elapsedTimeIn = 0;
				}
				else
				{
					elapsedTimeIn += Time.smoothDeltaTime;
				}
			}
			// Closing starts once the spawned count passes amount * shinWaitRatio; for example
			// with amount 20 and ratio 0.5 that is after the 10th sparkle. It waits while every
			// spawned sparkle is closed.
			if (currentIn > amount * shinWaitRatio && currentOut < currentIn)
			{
				// staggerTween, evaluated at the closed count, blends from maxStagger to
				// minStagger: max 0.2, min 0.05 and a curve value of 0.5 give 0.125 seconds.
				float stagger = maxStagger - (middle * (staggerTween.Evaluate(currentOut)));
				if (elapsedTimeOut > stagger)
				{
					if (currentOut > minShinWait)
					{
						if ((amount - currentOut) % groupNumber == 0)
						{
							for (int i = 0; i < groupNumber; i++)
							{
								shins[currentOut].GetComponent<UI_Element>().isActive = false;
								currentOut++;
							}
						}
						else
						{
							shins[currentOut].GetComponent<UI_Element>().isActive = false;
							currentOut++;
						}
					}
					else
					{
						shins[currentOut].GetComponent<UI_Element>().isActive = false;
						currentOut++;
					}
					elapsedTimeOut = 0;
				}
				else
				{
					elapsedTimeOut += Time.smoothDeltaTime;
				}
			}
			yield return new WaitForEndOfFrame();

		}
		yield return new WaitForSeconds(openTime + sparkleLifetime);
		End();
	}

	IEnumerator AnimateFullWait()
	{
		shins = new List<GameObject>();
		var groupCount = 0;
		for (int i = 0; i < amount; i++)
		{
			shins.Add(CreateShin());
			if (i == 0)
			{
				openTime /= shins[0].GetComponent<UI_Element>().open_speed;
			}
			if (i > minShinWait)
			{
				if ((amount - i) % groupNumber == 0)
				{
					// A group starts when the remaining count is a multiple of groupNumber, and no
					// wait follows until groupCount drops back to 0, so a group of 4 spawns in one
					// frame.
					groupCount = groupNumber;
				}
				if (groupCount > 0)
				{
					groupCount--;
					
				}

			}
			if(groupCount == 0)
			{
				yield return new WaitForSeconds(spawnStagger);
			}
			
		}
		yield return new WaitForSeconds(openTime - spawnStagger);
		FXManager.Instance.StartEffect("OpenTray", string.Empty, string.Empty);
		var current = 0;
		groupCount = 0;
		var middle = maxStagger - minStagger;
		foreach (GameObject g in shins)
		{
			g.GetComponent<UI_Element>().isActive = false;
			yield return new WaitForSeconds(maxStagger - (middle * (staggerTween.Evaluate(current))));
			current++;
		}
		yield return new WaitForSeconds(openTime + sparkleLifetime);
		End();
	}

	public GameObject CreateShin()
	{
		// The spread factor is count/(count+clumpMod): with clumpMod 10, the first sparkle lands
		// on the template, the 11th uses half of squareOffset and the 31st three quarters.
		Vector3 randomOffset = new Vector3(Random.Range(-squareOffset.x, squareOffset.x), Random.Range(-squareOffset.y, squareOffset.y)) * (-((1 / (((float)shins.Count / clumpMod) + 1)) - 1));
		GameObject shin = Instantiate(shinyPrefab, shinyPrefab.transform.localPosition + randomOffset, Quaternion.identity, transform);
		shin.SetActive(true);
		var uiElement = shin.GetComponent<UI_Element>();
		shin.transform.localScale = scale;
		uiElement.isActive = true;
		var r = Random.Range(0, sprites.Length);
		shin.GetComponent<SpriteRenderer>().sprite = sprites[r];

		return shin;
	}

	public void End()
	{
		Destroy(this.gameObject);
	}

	public void OnDestroy()
	{
		FXManager.Instance.effectHolders--;
		Destroy(this.gameObject);
	}
}
