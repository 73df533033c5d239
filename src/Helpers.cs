/*
 * Static helpers for component lookup, string formatting, statistics over float lists and cosine
 * interpolation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Helpers
{
	public static T GetComponentInParent<T>(GameObject g, bool ignoreInactive)
	{
		if (!ignoreInactive)
		{
			return g.GetComponentInParent<T>();
		}
		else
		{
			// With ignoreInactive true, inactive parents are searched too and the first component
			// found is returned, or default when none is.
			T[] x = g.GetComponentsInParent<T>(true);
			if (x.Length == 0)
			{
				return default(T);
			}
			else
			{
				return x[0];
			}
		}

	}

	public static string Capitalize(string input)
	{
		if (input.Length > 0)
		{
			char[] c = input.ToCharArray();
			c[0] = char.ToUpper(c[0]);
			return new string(c);
		}
		else
		{
			return input;
		}
	}

    public static string HashToString(Hashtable hash)
    {
        string result = "Key\t:\tValue\n";
        // Every key is cast to string, so a non-string key throws.
        foreach (string key in hash.Keys)
        {
            result += key + "\t:\t" + hash[key] + "\n";
        }
        return result;
    }

	public static float Max(List<float> list)
	{
		// An empty list returns negative infinity; Min likewise returns positive infinity.
		float max = float.NegativeInfinity;
		foreach (float i in list)
		{
			if (i > max)
				max = i;
		}
		return max;
	}

	public static float Min(List<float> list)
	{
		float min = float.PositiveInfinity;
		foreach (float i in list)
		{
			if (i < min)
				min = i;
		}
		return min;
	}

	public static float Average(List<float> list)
	{
		float sum = 0;
		foreach (float i in list)
		{
			sum += i;
		}
		// An empty list gives 0 divided by 0, which is NaN.
		return sum / list.Count;
	}

	public static float CosineLerp(float x1, float x2, float t)
	{
		// t is clamped to 0..1 and eased by a half cosine: t 0.25 gives weight about 0.146, t 0.5
		// gives 0.5.
		float t2 = (Mathf.Cos(Mathf.Clamp(t, 0f, 1f) * Mathf.PI) * -0.5f + 0.5f);
		return x1 * (1 - t2) + x2 * t2;
	}

	public static Vector3 CosineLerp(Vector3 x1, Vector3 x2, float t)
	{
		float t2 = Helpers.CosineLerp(0f, 1f, t);
		return x1 * (1 - t2) + x2 * t2;
	}
}
