/*
 * Collects every MapCoverage under this object, in hierarchy order, into hideObjects, which
 * MapManager indexes by zone number minus one, and gives each the same revealTime array.
 */
using UnityEngine;

public class MapRevealManager : MonoBehaviour {
    public GameObject[] hideObjects;
    public MapManager manager;
    public float[] revealTime;
    public void Initialize() {

        MapCoverage[] zones = transform.GetComponentsInChildren<MapCoverage>();
        hideObjects = new GameObject[zones.Length];
        for (int i = 0; i < hideObjects.Length; ++i)
        {
            hideObjects[i] = zones[i].gameObject;
            hideObjects[i].GetComponent<MapCoverage>().revealTime = revealTime;
        }

        manager = GetComponentInParent<MapManager>();
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
