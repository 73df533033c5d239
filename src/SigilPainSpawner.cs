/*
 * When started, instantiates one prefab chosen at random from painToSpawn at the world origin,
 * then waits a random time between frequencyMin and frequencyMax.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SigilPainSpawner : MonoBehaviour {
	public GameObject[] painToSpawn;
	public float frequencyMax;
	public float frequencyMin;

	// Use this for initialization
	void Start () {
		StartCoroutine(Spawn());
	}

	IEnumerator Spawn()
	{
		Instantiate(painToSpawn[Random.Range(0, painToSpawn.Length)], Vector3.zero, Quaternion.identity);

		yield return new WaitForSeconds(Random.Range(frequencyMin, frequencyMax));
	}
}
