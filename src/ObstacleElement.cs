/*
 * Per-obstacle state: a lane index, a hit flag and a loop stage reset on Awake.
 */
using UnityEngine;

public class ObstacleElement : MonoBehaviour {
    public int laneIndex;
    public bool hit;
    public int loopStage;

    private void Awake() {
        loopStage = 0;
    }

    void Update () {
		
	}
}
