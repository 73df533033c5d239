/*
 * Moves this object to the world point under the mouse, distanceFromCamera units in front of the
 * main camera, either exactly or with smoothing.
 */
using UnityEngine;

[System.Serializable]
public class FollowMouse : MonoBehaviour {
	public bool followPerfectly;
	public float speed = 8;
	public float distanceFromCamera = 5;
	public bool isCursor;

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
			Vector3 mouseScreenPosition = Input.mousePosition;
			mouseScreenPosition.z = distanceFromCamera;
			Vector3 currentPosition = Camera.main.ScreenToWorldPoint( mouseScreenPosition );
			Vector3 pos;
			if(followPerfectly){
				pos = currentPosition;
			}
			else{
				// The factor 1 - exp(-speed*dt) makes the smoothing independent of frame rate. At
				// speed 8 and 60 fps it closes about 12.5% of the gap each frame.
				pos = Vector3.Lerp(transform.position, currentPosition, 1f - Mathf.Exp(-speed * Time.deltaTime));
			}
			transform.position = pos;
		
	}
	void OnEnable(){

	}
	void OnDisable(){

	}
}
