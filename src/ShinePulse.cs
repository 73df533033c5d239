/*
 * Drives a shine whose position wanders with Perlin noise. It pushes every inspector value to the
 * material each frame so edits apply live, and it runs only once a material was found.
 */
using UnityEngine;

public class ShinePulse : MonoBehaviour
{
	private Material mat;
	SpriteRenderer rend;
	public float currentShine;
	public Color tintColor = Color.clear;
	public float rate;
	public float ovalRatio = 1;
	public float widthShine;
	public float alphamax = 1;
	public float alphamin;
	public Vector3 effectorigin = new Vector3(0, 0, 0);
	[Range(0,1)]
	public float shineLocationWidth = 1;
	[Range(0, 1)]
	public float shineLocationOffset;
	bool started;


	void Awake()
	{
		rend = GetComponent<SpriteRenderer>();
		mat = GetComponent<Renderer>().material;
		OnStart();
	}

	void OnStart()
	{
		if (mat == null)
		{
			return;
		}
		started = true;
	}

	void OnEnable()
	{
		OnStart();
	}

	// Update is called once per frame
	void Update()
	{
		if (!started)
		{
			return;
		}
		mat.SetFloat("_EffectOriginX", effectorigin.x);
		mat.SetFloat("_EffectOriginY", effectorigin.y);
		mat.SetFloat("_Orientation", effectorigin.z);
		mat.SetFloat("_AlphaMin", alphamin);
		mat.SetFloat("_AlphaMax", alphamax);
		// Noise 0.6 with width 0.5 and offset 0.8 gives 1.1, which wraps to 0.1; the value used is
		// the one computed on the previous frame.
		mat.SetFloat("_ShineLocation", (currentShine * shineLocationWidth + shineLocationOffset) % 1);
		if (mat.HasProperty("_OvalRatio"))
		{
			mat.SetFloat("_OvalRatio", ovalRatio);
		}
		mat.SetFloat("_ShineWidth", widthShine);
		mat.SetColor("_Color", tintColor);


		if (rend != null)
		{
			mat.SetFloat("_Alpha", rend.color.a);
		}
		else
		{
			mat.SetFloat("_Alpha", 1);
		}

		// rate scales how fast the noise input moves, so higher rates jitter faster.
		currentShine = Mathf.PerlinNoise((rate * Time.time), (rate * Time.time));
	}
}
