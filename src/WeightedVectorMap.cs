/*
 * Eases this object's local position and scale toward weighted averages of posMap and scaleMap,
 * moving at most speed and scaleSpeed units per second.
 */
using System;
using UnityEngine;

public class WeightedVectorMap : MonoBehaviour
{
    [Serializable]
    public struct WeightedVector
	{
		public Vector3 vector;
		[Range(0,1)]
		public float weight;

		public WeightedVector (Vector3 vect, float vectWeight)
		{
			vector = vect;
			weight = vectWeight;
		}
	}

    public Vector3 currentPos;
    public Vector3 targetPos;
    public float speed;

    public Vector3 currentScale;
    public Vector3 targetScale;
    public float scaleSpeed;

    public WeightedVector[] posMap;
    public WeightedVector[] scaleMap;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        targetPos = CalculateCenter(posMap);
        currentPos = transform.localPosition;
        transform.localPosition = Vector3.MoveTowards(currentPos, targetPos, Time.deltaTime * speed);
        
        targetScale = CalculateCenter(scaleMap);
        currentScale = transform.localScale;
        transform.localScale = Vector3.MoveTowards(currentScale, targetScale, Time.deltaTime * scaleSpeed);
    }

    public Vector3 CalculateCenter(WeightedVector[] map)
	{
		Vector3 result = Vector3.zero;
		float weightTotal = 0;
		for (int i = 0; i < map.Length; i++)
		{
			result += map[i].vector * map[i].weight;
			weightTotal += map[i].weight;
		}
		// A total weight below 1 returns the raw weighted sum, which pulls toward zero: one vector
		// (4,0,0) at weight 0.5 gives (2,0,0). Larger totals are divided out.
		if (weightTotal < 1)
		{
			return result;
		}
		return result / weightTotal;
	}

    public void SetIndexWeight(int index, float weight, WeightedVector[] map)
    {
        // Array elements are changed in place, so the struct's new weight persists in the map.
        map[index].weight = weight;
    }
}
