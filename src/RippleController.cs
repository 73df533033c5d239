/*
 * Sends ripple settings to a material every frame: height, density, animated time, turbulence,
 * ripple and fade bounds, offsets and colour. The material is either assigned from outside or
 * taken from this object's renderer. Time is accumulated here and passed through _TimeOffset,
 * while Start sets _Speed to 0.
 */
using UnityEngine;

public class RippleController : MonoBehaviour {
	[Header ("Basic")]
	public float height;

	[Header ("Time")]
	public float timeOffset;
	public float speed;
	/// <summary>
	/// Grows by deltaTime × speed, so a change of speed alters the rate from the current phase on.
	/// Example: speed 2 for 1 s and then 1 for 1 s gives 3.
	/// </summary>
	private float time;
	public bool animateTime = true;

	[Header ("Turbulence")]
	public float turbulence;
	public float turbulenceStrength;

	[Header ("Ripple Bounds")]
	public float rippleInnerBounds;
	public float rippleOuterBounds = 1f;
	public float rippleSoftEdgeInner;
	public float rippleSoftEdgeOuter;

	[Header ("Fade Bounds")]
	public float fadeInnerBounds;
	public float fadeOuterBounds = 1f;
	public float fadeSoftEdgeInner;
	public float fadeSoftEdgeOuter;

	[Header ("Offsets")]
	public float offsetX;
	public float offsetY;

	[Header("Material")]
	public Material mat;

	public float rippleDensity = 10f;

	[Header("Color")]
	public Color color = Color.white;
	public bool useRendererColor = true;

	private void Start () {
		Renderer rend = GetComponent<Renderer> ();
		// A material that is already assigned takes priority over the renderer's own.
		if (rend != null && mat == null) {
			mat = rend.material;
		}
		if (rend == null) {
			useRendererColor = false;
		}
		if (mat != null) {
			mat.SetFloat ("_Speed", 0);
		}

		// Turbulence is floored only here, so values written later, such as those from
		// RippleTransition, reach the shader unrounded.
		turbulence = Mathf.Floor (turbulence);
		time = 0f;
	}

	private void Update () {
		if (animateTime) {
			// Time advances even while no material is set.
			time += Time.deltaTime * speed;
		}

		if (mat == null) return;

		if (useRendererColor) {
			// The colour is read from a SpriteRenderer; without one (a mesh renderer, say) the
			// color field is used. Start clears useRendererColor only when there is no Renderer at all.
			SpriteRenderer spriteRend = GetComponent<SpriteRenderer>();
			mat.SetColor("_Color", spriteRend != null ? spriteRend.color : color);
		} else {
			mat.SetColor("_Color", color);
		}

		mat.SetFloat ("_Height", height);
		mat.SetFloat ("_RippleDensity", rippleDensity);

		mat.SetFloat ("_TimeOffset", timeOffset + time);
		mat.SetFloat ("_Turbulence", turbulence);
		mat.SetFloat ("_TurbulenceStrength", turbulenceStrength);

		mat.SetFloat ("_RippleInnerBounds", rippleInnerBounds);
		mat.SetFloat ("_RippleOuterBounds", rippleOuterBounds);
		mat.SetFloat ("_RippleSoftEdgeInner", rippleSoftEdgeInner);
		mat.SetFloat ("_RippleSoftEdgeOuter", rippleSoftEdgeOuter);

		mat.SetFloat ("_FadeInnerBounds", fadeInnerBounds);
		mat.SetFloat ("_FadeOuterBounds", fadeOuterBounds);
		mat.SetFloat ("_FadeSoftEdgeInner", fadeSoftEdgeInner);
		mat.SetFloat ("_FadeSoftEdgeOuter", fadeSoftEdgeOuter);


		mat.SetFloat ("_OffsetX", offsetX);
		mat.SetFloat ("_OffsetY", offsetY);
	}
}
