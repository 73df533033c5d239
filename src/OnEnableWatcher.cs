/*
 * Logs the object's name when it is enabled, disabled or clicked; a click needs a collider for
 * OnMouseDown.
 */
using UnityEngine;

public class OnEnableWatcher : MonoBehaviour {
	

	// Use this for initialization
	void Start () {
	
	}

	void OnEnable()
	{
		Debug.Log ("Enabled "+gameObject.name);
	}

	void OnDisable()
	{
		Debug.Log ("Disabled "+gameObject.name);
	}

	void OnMouseDown()
	{
		Debug.Log ("Clicked on "+gameObject.name);
	}
}
