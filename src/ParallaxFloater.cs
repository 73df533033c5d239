/*
 * Floats this object around the origin on two sine waves of different frequency, but only when no
 * SettingsManager exists or its parallax is exactly 1.
 */
using UnityEngine;

public class ParallaxFloater : MonoBehaviour
{
	private void Update()
	{
		if (!SettingsManager.Instance || SettingsManager.Instance.parallax == 1f)
		{
			this.t += Time.deltaTime * (this.speed / 100f) % 1000f;
			this.targetPosition = new Vector3(Mathf.Sin(this.t * Mathf.PI * 2f * 0.877f) * this.magnitude.x, Mathf.Sin(this.t * Mathf.PI * 2f * 1.41f) * this.magnitude.y, 0f);
			// Each frame closes 10% of the gap to the target: x at 0 heading to 8 becomes 0.8.
			base.transform.position = new Vector3(base.transform.position.x * 0.9f + this.targetPosition.x * 0.1f, base.transform.position.y * 0.9f + this.targetPosition.y * 0.1f, 0f);
		}
	}

	private Vector3 targetPosition;

	private float t;

	public float speed = 5f;

	public Vector2 magnitude = new Vector2(8f, 6f);
}
