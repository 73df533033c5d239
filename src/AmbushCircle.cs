using UnityEngine;

public class AmbushCircle : MonoBehaviour 
{
	/// <summary>
	/// Sizes are multipliers of the original scale, e.g. 0.5 halves it.
	/// </summary>
	public Vector3 startSize; // percent of original size; should almost always be 1, 1, 1
	public Vector3 enteredSize; // percent of original size
	public Vector3 finalSize; //percent of original size
	public float rotationOverEntry; //degrees rotated over the entry period
	public float initialRotationPeriod; //amount of time over which the circle changes from starting to entered size/rotation
	public float rotationOverExit; //degrees rotated over the exit period
	public float rotationGranularity;
	public float intensityBase; //how bright do we want the circles to be at their base
	public float changeGranularity = 1f;
	public GameObject goalCircle;
	public float weight = 2f;
}
