using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Slides two arrows to the sides of this entry's box collider when the mouse enters it, or at
/// start if start_here is set.
/// </summary>
public class UI_Menu_Arrow : MonoBehaviour {

	public GameObject arrowLeft;
	public GameObject arrowRight;

	public float speed;
	public bool start_here;

	void Awake () {
		if (start_here) {
			StartCoroutine (ScaleArrows ());
		}
	}
	
	void OnMouseEnter () {
		// The arrows are shared by the menu's entries, so every entry moving them is stopped.
		foreach (UI_Menu_Arrow entry in FindObjectsOfType (typeof (UI_Menu_Arrow))) {
			if (entry.arrowLeft == arrowLeft)
				entry.StopAllCoroutines ();
		}
		StartCoroutine (ScaleArrows ());
	}
	IEnumerator ScaleArrows(){
		float t = 0f;
		Vector3 left = arrowLeft.transform.position;
		Vector3 right = arrowRight.transform.position;
		// The loop ends when the left arrow lands 0.3 left of the collider's minimum corner,
		// at the collider's centre height; each hover first stops every coroutine still
		// moving these arrows.
		while (arrowLeft.transform.position != new Vector3 (GetComponent<BoxCollider>().bounds.min.x - .3f, GetComponent<BoxCollider>().bounds.center.y, left.z)) {
			left.x = Mathf.Lerp (left.x, GetComponent<BoxCollider>().bounds.min.x - .3f, t);
			right.x = Mathf.Lerp (right.x, GetComponent<BoxCollider>().bounds.max.x + .3f, t);
			left.y = Mathf.Lerp (left.y, GetComponent<BoxCollider>().bounds.center.y, t);
			right.y = Mathf.Lerp (right.y, GetComponent<BoxCollider>().bounds.center.y, t);
			// t grows by speed per second, so the lerp weight reaches 1 after 1/speed seconds.
			t += Time.deltaTime * speed;
			arrowLeft.transform.position = left;
			arrowRight.transform.position = right;
			yield return new WaitForEndOfFrame ();
		}
		t = 0;
	}
}
