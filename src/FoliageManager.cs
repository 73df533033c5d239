/*
 * Scatters weighted-random foliage and clutter prefabs over this object's mesh collider, then
 * drops each one onto the surface with a downward raycast. Initialize stores the counts and prefab
 * tables, sets up an ObstacleManager when one is present, and starts Populate, which creates one
 * object per frame. MoveFoliage later re-places the same objects. When obstacles exist, foliage
 * goes into lanes under a LaneHolder child, while clutter still spreads over the whole area.
 * SetOnMesh reads col, so it runs only after a coroutine has found the collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FoliageManager : MonoBehaviour {
	public List<GameObject> foliage;
	public List<GameObject> clutter;
	
	public GameObject[] foliageObjects;
	public float[] foliageWeights;
	
	public GameObject[] clutterObjects;
	public float[] clutterWeights;
	
	public int population;
	public int clutterPopulation;
	public MeshCollider col;
	
	public float resetHeight;
	public Vector2 maxPos;
	public Vector2 maxNeg;

	/// <summary>
	/// Parent for lane-placed foliage. It is created and registered with SwipeMovement only when an
	/// ObstacleManager is present; otherwise it stays null.
	/// </summary>
	private GameObject laneHolder;

	public ObstacleManager obstacles;
	public float laneDisplaceSpeed;
	public float laneDisplace;
	
	/// <summary>
	/// The obstacle and lane setup runs before Populate starts, because placement branches on
	/// whether obstacles is null. Clutter tables are taken only from a non-empty clutter array;
	/// otherwise clutterObjects keeps what it already held.
	/// </summary>
	public void Initialize(int population, GameObject[] foliageObjects, float[] foliageWeights, int clutterPopulation = 0, GameObject[] clutter = null, float[] clutterWeight = null){
		this.population = population;
		this.clutterPopulation = clutterPopulation;

        obstacles = GetComponent<ObstacleManager>();
		
		if (obstacles != null){
			laneHolder = new GameObject();
			laneHolder.transform.parent = transform;
			laneHolder.transform.name = "LaneHolder";
			laneHolder.transform.localPosition = Vector3.zero;
			laneHolder.transform.localRotation = Quaternion.identity;
			laneHolder.transform.localScale = Vector3.one;

			SwipeMovement.instance.laneHolders.Add(laneHolder);

			obstacles.manager = this;
			obstacles.Initialize();
		}

		if (foliageObjects.Length > 0){
			if (clutter != null && clutter.Length > 0){
				clutterObjects = clutter;
				clutterWeights = clutterWeight;
			}

			this.foliageObjects = foliageObjects;
			this.foliageWeights = foliageWeights;
			StartCoroutine(Populate());
		}

	}
	
	public IEnumerator Populate(){
		// Polls at each end of frame until a MeshCollider exists. The do-while yields at least
		// once, even when the collider is already there.
		do {
			col = GetComponent<MeshCollider>();
			yield return new WaitForEndOfFrame();
		} while (col == null);

		for (int i = 0; i < population; i++){
			float randomValue = Random.value;
			float currentWeight = 0f;
			GameObject obj = null;
			// Picks a prefab by cumulative weight. With weights {0.5, 0.3}, a roll of 0.6 lands in
			// [0.5, 0.8) and picks index 1.
			for (int a = 0; a < foliageWeights.Length; a++){
				if (randomValue >= currentWeight && randomValue < foliageWeights[a] + currentWeight){
					obj = Instantiate(foliageObjects[a]);
					break;
				}
				currentWeight += foliageWeights[a];
			}

			// A roll past the total weight, such as 0.9 in that example, picks nothing and falls
			// back to the first prefab.
			if (obj == null){
				obj = Instantiate(foliageObjects[0]);
			}

			foliage.Add(obj);
			if (obstacles != null){
				obj.transform.parent = laneHolder.transform;
			}else{
				obj.transform.parent = transform;
			}
			SetOnMesh(obj);
			yield return new WaitForEndOfFrame();
		}

		if (clutterObjects == null){Debug.Log("No Clutter"); yield break;}

		for (int i = 0; i < clutterPopulation; i++){
			float randomValue = Random.value;
			float currentWeight = 0f;
			GameObject obj = null;
			for (int a = 0; a < clutterWeights.Length; a++){
				if (randomValue >= currentWeight && randomValue < clutterWeights[a] + currentWeight){
					obj = Instantiate(clutterObjects[a]);
					break;
				}
				currentWeight += clutterWeights[a];
			}

			if (obj == null){
				obj = Instantiate(clutterObjects[0]);
			}

			clutter.Add(obj);
			obj.transform.parent = transform;
			// Clutter is placed as if no lanes existed, across the full collider area.
			SetOnMesh(obj, false, true);
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Re-rolls the positions of existing foliage and clutter without creating objects, after
	/// repositioning obstacles. Like Populate, it waits for the collider and moves one object per
	/// frame.
	/// </summary>
	public IEnumerator MoveFoliage(){
		do {
			col = GetComponent<MeshCollider>();
			yield return new WaitForEndOfFrame();
		} while (col == null);

		if (obstacles != null){
			obstacles.PositionObstacles(-1);
		}

		foreach (GameObject obj in foliage){
			SetOnMesh(obj);
			yield return new WaitForEndOfFrame();
		}

		foreach (GameObject obj in clutter){
			SetOnMesh(obj, false, true);
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Raises obj to resetHeight above this object and drops it onto the collider. ignorePos reuses
	/// the object's current x and z as offsets from this transform instead of rolling new ones.
	/// </summary>
	public void SetOnMesh(GameObject obj, bool ignorePos = false, bool isClutter = false){
		Vector3 pos;

		if (!ignorePos){
			if (obstacles == null || isClutter){
				float x = col.bounds.extents.x;
				float z = col.bounds.extents.z;

				// Extents are half-sizes, scaled separately on each side. With extents.x 10,
				// maxNeg.x 0.5 and maxPos.x 1, x lands in [-5, 10].
				pos = transform.position + new Vector3(Random.Range(-x * maxNeg.x, x* maxPos.x), resetHeight, Random.Range(-z * maxNeg.y, z * maxPos.y));
			}else{
				float z = col.bounds.extents.z;
				int laneIndex = Random.Range(0, obstacles.laneLocation.Length);

				pos = laneHolder.transform.position + new Vector3(obstacles.laneLocation[laneIndex] + Random.Range(-laneDisplace, laneDisplace), resetHeight, Random.Range(-z * maxNeg.y, z * maxPos.y));
			}
		}else{
			pos = transform.position + new Vector3(obj.transform.position.x, resetHeight, obj.transform.position.z);
		}

		obj.transform.position = pos;

		Ray r = new Ray(pos, Vector3.down);
		RaycastHit hit;

		// The ray starts resetHeight above this object's origin and is 2 × resetHeight long, so it
		// ends resetHeight below it. A miss leaves the object raised.
		col.Raycast(r, out hit, resetHeight * 2f);
		
		if (hit.collider != null){
			// On a hit, obj needs a GroundBallFoliage component, whose offset shifts it in x and y
			// from the hit point.
			obj.transform.position = hit.point + new Vector3(obj.GetComponent<GroundBallFoliage>().offset.x, obj.GetComponent<GroundBallFoliage>().offset.y, 0f);
		}
	}

}
