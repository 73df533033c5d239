/*
 * In Start, moves this object under the GameObject found by gameObjectPathName, optionally placing
 * it at localLocation.
 */
using UnityEngine;

public class ParentToObject : MonoBehaviour
{
	private void Start()
	{
		GameObject newParent = GameObject.Find(this.gameObjectPathName);
		base.transform.parent = newParent.transform;
		if (this.setLocation)
		{
			base.transform.localPosition = this.localLocation;
		}
	}

	private void Update()
	{
	}

	public string gameObjectPathName;

	public bool setLocation;

	public Vector3 localLocation;
}
