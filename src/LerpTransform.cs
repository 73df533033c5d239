/*
 * Each frame steps local position, scale and Euler angles toward their targets at a per-second
 * rate, slowing down near each target.
 */
using UnityEngine;

public class LerpTransform : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		base.transform.localPosition = this.CushionedMoveTowards(base.transform.localPosition, this.localPosition, this.deltaPosition);
		base.transform.localScale = this.CushionedMoveTowards(base.transform.localScale, this.localScale, this.deltaScale);
		// Euler angles are moved as plain vectors, so a target across the 0/360 wrap is reached
		// the long way round.
		base.transform.localEulerAngles = this.CushionedMoveTowards(base.transform.localEulerAngles, this.localRotation, this.deltaRotation);
	}

	public Vector3 CushionedMoveTowards(Vector3 a, Vector3 b, float speed)
	{
		// Beyond speed units away the step is speed per second; closer in, it averages speed and
		// the remaining distance, so speed 2 at distance 1 moves 1.5 per second, falling toward
		// half speed.
		float distance = Vector3.Distance(a, b);
		if (distance > speed)
		{
			return Vector3.MoveTowards(a, b, speed * Time.deltaTime);
		}
		return Vector3.MoveTowards(a, b, (speed + distance) / 2f * Time.deltaTime);
	}

	public Vector3 localPosition;

	[Tooltip("Change in Local Position over One Second")]
	public float deltaPosition;

	public Vector3 localScale;

	[Tooltip("Change in Local Scale over One Second")]
	public float deltaScale;

	public Vector3 localRotation;

	[Tooltip("Change in Local Euler Angles over One Second")]
	public float deltaRotation;
}
