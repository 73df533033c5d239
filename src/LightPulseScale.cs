/*
 * Scales this object uniformly each frame by Perlin noise plus scaleOffset times the starting x
 * scale; for example noise 0.5, offset 0.5 and a starting scale of 2 give 2.
 */
using System.Collections;
using UnityEngine;

public class LightPulseScale : MonoBehaviour
{
	private void Start()
	{
		// Only x is cached, so a non-uniform starting scale becomes uniform.
		this.cachedScale = base.transform.localScale.x;
		base.StartCoroutine(this.ShineFade());
	}

	private IEnumerator ShineFade()
	{
		for (;;)
		{
			base.transform.localScale = new Vector3(this.currentShine * this.cachedScale, this.currentShine * this.cachedScale, this.currentShine * this.cachedScale);
			this.currentShine = Mathf.PerlinNoise(this.rate * Time.time, this.rate * Time.time) + this.scaleOffset;
			yield return new WaitForEndOfFrame();
		}
	}

	public float currentShine;

	public float rate;

	public float cachedScale;

	public float scaleOffset;
}
