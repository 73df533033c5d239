/*
 * Crossfades between keyed sprite objects by animating the alpha of their SpriteRenderers.
 * allSprites is the full keyed set, and allowedSprites is the subset that FadeOut and looping act
 * on; Start seeds it with sprites already showing any alpha. FadeTo fades every visible allowed
 * sprite out and fades the chosen one in to white. FadeSprite coroutines keep each sprite's
 * visible flag and the shared fadesTakingPlace counter current. LoopActiveSprites runs
 * JukeboxSprites, which steps through allowedSprites, optionally reshuffled each pass, and waits
 * for all fades to finish before each step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpriteCrossfade : MonoBehaviour {
	[System.Serializable]
	public class KeyedSprite {
		public string key;
		public GameObject spriteObject;
		public bool visible;
	}
	public KeyedSprite[] allSprites;

	/// <summary>
	/// FadeTo by key can still fade in a sprite that is missing from this list.
	/// </summary>
	public List<KeyedSprite> allowedSprites;

	public float fadeTime;

	public bool loop;
	Coroutine loopRoutine;

	/// <summary>
	/// Rises when each FadeSprite starts and falls one frame after it ends, so zero means no fade
	/// is running.
	/// </summary>
	public int fadesTakingPlace;

	// Use this for initialization
	void Start () {
		allowedSprites = new List<KeyedSprite> ();

		for (int i = 0; i < allSprites.Length; i++) {
			if (allSprites [i].spriteObject.GetComponent<SpriteRenderer> ().color.a > 0) {
				allSprites [i].visible = true;
				AddSprite (allSprites [i].key);
			} else {
				allSprites [i].visible = false;
			}
		}

		loop = false;
		fadesTakingPlace = 0;
		loopRoutine = null;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public KeyedSprite ReturnSprite(string spriteName)
	{
		for (int i = 0; i < allSprites.Length; i++) {
			if (allSprites[i].key == spriteName) {
				return allSprites[i];
			}
		}
		// Returns null when no sprite has that key.
		return null;
    }

	public List<KeyedSprite> ReturnVisibleSprites()
	{
        List<KeyedSprite> visible = new List<KeyedSprite>();
		foreach (KeyedSprite sprite in allowedSprites)
		{
			if (sprite.visible)
			{
				visible.Add(sprite);
			}
		}
		return visible;
	}
    public List<KeyedSprite> ReturnNotVisibleSprites()
    {
        List<KeyedSprite> visible = new List<KeyedSprite>();
        foreach (KeyedSprite sprite in allowedSprites)
        {
            if (!sprite.visible)
            {
                visible.Add(sprite);
            }
        }
        return visible;
    }

    public void AddSprite(string spriteName)
	{
        KeyedSprite target = ReturnSprite(spriteName);
		// The Contains check keeps a key from being listed twice.
		if (!allowedSprites.Contains(target))
		{
            allowedSprites.Add(target);
		}
	}

    public void RemoveSprite(string spriteName)
	{
        KeyedSprite target = ReturnSprite(spriteName);
        if (allowedSprites.Contains(target))
		{
            // Removal waits in a coroutine, so a sprite that is still visible stays listed until a
            // fade-out clears its visible flag.
            StartCoroutine(RemoveSprite(target));
		}
	}

    /// <summary>
    /// Polls once per frame; if the sprite never turns invisible, this coroutine keeps running.
    /// </summary>
    public IEnumerator RemoveSprite(KeyedSprite toRemove)
	{
        while (true)
        {
            if (!toRemove.visible)
            {
				allowedSprites.Remove(toRemove);
				yield break;
            }
            else
            {
				yield return new WaitForEndOfFrame();
            }
        }
	}

    public void ChangeFadeTime(float newFadeTime)
	{
		fadeTime = newFadeTime;
	}

	public void FadeOut(KeyedSprite targetSprite, float time = 0)
	{
		if (!allowedSprites.Contains(targetSprite))
		{
			return;
		}

		if (allowedSprites.Contains(targetSprite))
		{
			StartCoroutine(FadeSprite(targetSprite, new Color(1,1,1,0), time));
		}
	}

    public void FadeOut(string targetSprite, float time)
    {
        KeyedSprite target = ReturnSprite(targetSprite);
        if (!allowedSprites.Contains(target))
        {
            return;
        }

        if (allowedSprites.Contains(target))
        {
            StartCoroutine(FadeSprite(target, new Color(1, 1, 1, 0), time));
        }
    }

    public void FadeTo(string toSprite, float time)
	{
        KeyedSprite target = ReturnSprite(toSprite);
        // An already visible target is left alone, so repeated calls do not restart its fade.
        if (!target.visible)
        {
            foreach (KeyedSprite sprite in ReturnVisibleSprites())
            {
                FadeOut(sprite, time);
            }
            StartCoroutine(FadeSprite(target, Color.white, time));
        }
    }

    public void FadeOut(string toSprite)
    {
        FadeOut(toSprite, 0);
    }

    public void FadeTo(string toSprite)
	{
        // Listing the key first lets a later FadeTo fade this sprite back out.
        AddSprite(toSprite);
        FadeTo(toSprite, 0);
    }

	public void LoopActiveSprites(bool shuffle)
	{
        // Stopping the previous routine keeps two jukebox loops from running at once.
        if (loopRoutine != null)
        {
            StopCoroutine(loopRoutine);
        }
        loop = true;
        loopRoutine = StartCoroutine(JukeboxSprites(shuffle));
	}

	public void EndLoop()
	{
		if (loopRoutine != null)
		{
			StopCoroutine(loopRoutine);
			loopRoutine = null;
		}
		loop = false;
	}

	public IEnumerator FadeSprite (KeyedSprite sprite, Color target, float time)
    {
		fadesTakingPlace++;
        // The visible flag is set at the start of a fade-in but cleared only at the end of a
        // fade-out, so a sprite that is fading out still counts as visible.
        if (target.a > 0)
        {
			sprite.visible = true;
        }
		// A time of 0 means the component-wide fadeTime is used.
		if (time == 0)
		{
			time = fadeTime;
		}
		float currentTime = 0f;
		SpriteRenderer rend = sprite.spriteObject.GetComponent<SpriteRenderer>();
        Color startColor = rend.color;
        while (currentTime < 1)
        {
            rend.color = Color.Lerp(startColor, target, currentTime);
			yield return new WaitForEndOfFrame();
			// currentTime is a 0-to-1 fraction. With time 2 at 60 fps it rises by about 0.0083 per
			// frame, so the fade takes about 120 frames.
			currentTime += Time.deltaTime / time;
        }
        // The loop exits before the fraction reaches exactly 1, so the target colour is set
        // directly here.
        rend.color = target;
        if (target.a == 0)
		{
			sprite.visible = false;
		}
		yield return new WaitForEndOfFrame();
		fadesTakingPlace--;
    }

	public IEnumerator JukeboxSprites(bool shuffle)
	{
		// With shuffle false, start stays false until the loop meets a sprite that is already
		// visible, so cycling begins with the sprites after the current one.
		bool start = shuffle;
		yield return new WaitUntil(() => fadesTakingPlace == 0);
		int index = 0;
		while (loop)
		{
            if (shuffle)
            {
                // Builds a new order by drawing entries out of allowedSprites one at a time, then
                // replaces the list with it.
                List<KeyedSprite> scrambledList = new List<KeyedSprite>();
                int length = allowedSprites.Count;
                for (int i = 0; i < length; i++)
                {
                    int pick = Random.Range(0, allowedSprites.Count - 1);
                    scrambledList.Add(allowedSprites[pick]);
                    allowedSprites.Remove(allowedSprites[pick]);
                }
                allowedSprites = scrambledList;

            }
			int maxIndex = allowedSprites.Count;
			if (index >= maxIndex)
			{
				index = 0;
			}
			if (start && !allowedSprites [index].visible)
			{
				FadeTo(allowedSprites[index].key);
			} else if (allowedSprites[index].visible && !start)
			{
				start = true;
			}
			// Waits for the fades that FadeTo started before advancing the index.
			yield return new WaitUntil (() => fadesTakingPlace == 0);
			index ++;
		}
	}
}
