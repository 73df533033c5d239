/*
 * Flickers alpha with Perlin noise sampled along rate times game time, writing it to the sprite
 * renderer's material color when isSprite is set, otherwise to the material's _TintColor.
 */
using System.Collections;
using UnityEngine;

public class LightPulse : MonoBehaviour
{
	private void Start()
	{
		this.mat = base.GetComponent<Renderer>().material;
		if (this.isSprite)
		{
			this.spriteColor = base.GetComponent<SpriteRenderer>().material.color;
		}
		base.StartCoroutine(this.ShineFade());
	}

	private IEnumerator ShineFade()
	{
		for (;;)
		{
			if (this.isSprite)
			{
				this.spriteColor = new Color(this.spriteColor.r, this.spriteColor.g, this.spriteColor.b, this.currentShine);
				GetComponent<SpriteRenderer>().material.color = this.spriteColor;
			}
			else
			{
				this.mat.SetColor("_TintColor", new Color(this.mat.GetColor("_TintColor").r, this.mat.GetColor("_TintColor").g, this.mat.GetColor("_TintColor").b, this.currentShine));
			}
			// The new noise value is written on the next pass, so the first frame shows the
			// inspector value of currentShine.
			this.currentShine = Mathf.PerlinNoise(this.rate * Time.time, this.rate * Time.time);
			yield return new WaitForEndOfFrame();
		}
	}

	public Material mat;

	public Color spriteColor;

	public float currentShine;

	public float rate;

	public bool isSprite;
}
