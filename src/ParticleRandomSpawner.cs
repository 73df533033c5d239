/*
 * Spawns copies of a prefab one at a time under this transform, each at a random point in a
 * weighted choice of areas, optionally facing a random point near center. RandomizeSpawning scales
 * the area weights so they sum to 1, then starts a coroutine. The coroutine spawns one object,
 * waits staggerOffset seconds and repeats.
 */
using System;
using System.Collections;
using UnityEngine;

public class ParticleRandomSpawner : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void RandomizeSpawning(ParticleRandomSpawner.AreaDefinition[] areas, GameObject objectToSpawn, float amountToSpawn = 1f, float staggerOffset = 0f, bool rotateTowardsCenter = true, float groupingFactor = 0f)
	{
		float totalWeight = 0f;
		foreach (ParticleRandomSpawner.AreaDefinition areaDefinition in areas)
		{
			totalWeight += areaDefinition.weight;
		}
		// Weights are divided in place on the caller's array, so 2 and 3 become 0.4 and 0.6.
		if (totalWeight != 1f)
		{
			for (int i = 0; i < areas.Length; i++)
			{
				areas[i].weight /= totalWeight;
			}
		}
		base.StartCoroutine(this.RandomizedSpawningHelper(areas, objectToSpawn, amountToSpawn, staggerOffset, rotateTowardsCenter, groupingFactor));
	}

	private IEnumerator RandomizedSpawningHelper(ParticleRandomSpawner.AreaDefinition[] areas, GameObject objectToSpawn, float amountToSpawn, float staggerOffset, bool rotateTowardsCenter, float groupingFactor)
	{
		int i = 0;
		// A fractional amount rounds up: 2.5 spawns three objects.
		while (i < amountToSpawn)
		{
			float random = UnityEngine.Random.Range(0f, 1f);
			int areaIndex = -1;
			// Walks the cumulative weights: with 0.4 and 0.6, a roll of 0.7 passes the first area,
			// leaves 0.3, and picks the second.
			for (int j = 0; j < areas.Length; j++)
			{
				if (areas[j].weight >= random)
				{
					areaIndex = j;
					break;
				}
				random -= areas[j].weight;
			}
			ParticleRandomSpawner.AreaDefinition area = areas[areaIndex];
			Vector3 pos = area.FindRandomLocation();
			Vector3 target = this.center;
			// Vector3.left means larger x_range values shift the target toward negative x.
			target += Vector3.left * UnityEngine.Random.Range(this.x_range.x, this.x_range.y);
			target += Vector3.up * UnityEngine.Random.Range(this.y_range.x, this.y_range.y);
			Quaternion rot;
			if (rotateTowardsCenter)
			{
				Vector3 forward = target - pos;
				rot = Quaternion.LookRotation(forward, Vector3.up);
			}
			else
			{
				rot = Quaternion.identity;
			}
			// pos is used as a world position, and the copy is parented to this transform.
			UnityEngine.Object.Instantiate<GameObject>(objectToSpawn, pos, rot, base.transform);
			yield return new WaitForSeconds(staggerOffset);
			i++;
		}
		yield break;
	}

	public Vector3 center;

	public Vector2 y_range;

	public Vector2 x_range;

	[Serializable]
	public class AreaDefinition
	{
		public AreaDefinition(Vector3 start, Vector3 end, bool useSlerp = true, float weight = 1f, float distance_min = 1f, float distance_max = 1f)
		{
			this.startPoint = start;
			this.endPoint = end;
			this.useSlerp = useSlerp;
			this.weight = weight;
			this.distance_max = distance_max;
			this.distance_min = distance_min;
		}

		/// <summary>
		/// Picks a point between startPoint and endPoint, along an arc when useSlerp is set, then
		/// scales it by a random factor between distance_min and distance_max; with both at 1 the
		/// point stays on that path.
		/// </summary>
		public Vector3 FindRandomLocation()
		{
			Vector3 result;
			if (this.useSlerp)
			{
				result = Vector3.Slerp(this.startPoint, this.endPoint, UnityEngine.Random.Range(0f, 1f));
			}
			else
			{
				result = Vector3.Lerp(this.startPoint, this.endPoint, UnityEngine.Random.Range(0f, 1f));
			}
			float d = Mathf.Lerp(this.distance_min, this.distance_max, UnityEngine.Random.Range(0f, 1f));
			// Scaling is about world zero, so the factor moves the point along its line from the
			// origin.
			result *= d;
			return result;
		}

		public Vector3 startPoint;

		public Vector3 endPoint;

		public bool useSlerp;

		public float weight;

		public float distance_min;

		public float distance_max;
	}
}
