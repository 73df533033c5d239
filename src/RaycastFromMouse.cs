/*
 * On left-button release casts a 3D ray, and on right-button release a 2D ray. Both go forward
 * from the mouse's world point, and every hit object's name is logged.
 */
using UnityEngine;

public class RaycastFromMouse : MonoBehaviour {
	
	// Update is called once per frame
	void Update () 
	{
		var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// Moves the ray origin onto the camera's depth plane.
		mousePos.z = Camera.main.transform.position.z;
		if(Input.GetMouseButtonUp(0))
		{
			RaycastHit[] hits = Physics.RaycastAll(new Ray(mousePos, Vector3.forward));
			for(int i = 0; i < hits.Length; i++)
			{
				Debug.Log(hits[i].collider.gameObject.name);
			}
		}else if(Input.GetMouseButtonUp(1))
		{
			RaycastHit2D[] hits = Physics2D.RaycastAll(mousePos, Vector3.forward);
			for(int i = 0; i < hits.Length; i++)
			{
				Debug.Log(hits[i].collider.gameObject.name);
			}
		}	
	}
}
