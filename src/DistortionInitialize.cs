/*
 * Finds a material on this object and copies the distortion, fade, tint, sample-size and
 * render-queue settings into it every frame. InitRenderers picks the material when the component
 * starts or is re-enabled, then applies the values at once through a direct Update call.
 */
using UnityEngine;

public class DistortionInitialize : MonoBehaviour {
	private Renderer ren;
	public Material mat;
	public Texture2D distortionTexture;
	public Texture2D fadeTexture;
	public bool useRendererColorInstead;
	public Color color = Color.white;
	public Vector2 distortionRate = new Vector2(0,0);
	public float magnitude;

	public Color fadeColorComponents = new Color(1,1,1,0);
	public Vector2 fadeRate = new Vector2(0,0);
	public Vector2 fadeRange = new Vector2(0,1);
	private Color defaultTint = new Color(0,0,0,0);
	public Color tint = new Color(0.5f,0.5f,0.5f,0);
	public bool addTint;
	public float sampleSize = 1;
	public float sampleSizeFade = 1;
	public bool useDifferentSampleSizes;
	public int queue = 3000;

	// Use this for initialization
	void Start () {
		InitRenderers();
	}
	void OnEnable(){
		InitRenderers();
	}
	public void InitRenderers(){
		var ame = GetComponent<Anima2D.SpriteMeshInstance>();

		// An Anima2D sprite mesh takes priority over a plain Renderer, and a ParticleSystem, when
		// present, overrides both.
		if(ame != null){
			if(ame != null){
				mat = ame.sharedMaterial;
			}
		}
		else{
			ren = GetComponent<Renderer>();
			if(ren != null){
				mat = ren.material;
			}
		}
		var parts = GetComponent<ParticleSystem>();
		if(parts != null){
			mat = parts.GetComponent<ParticleSystemRenderer>().material;
		}
		// Calling Update here applies the settings on the same frame instead of waiting for the
		// next one.
		Update ();
	}

	// Update is called once per frame
	void Update () {
		if(mat != null){
			mat.SetTexture("_DisplaceTex",distortionTexture);
			mat.SetTexture("_FadeTex",fadeTexture);
			if(useRendererColorInstead){
				color = GetComponent<SpriteRenderer>().color;
			}
			mat.SetColor("_Color",color);
			mat.SetFloat("_Magnitude",magnitude);
			mat.SetFloat("_RateX",distortionRate.x);
			mat.SetFloat("_RateY",distortionRate.y);
			mat.SetColor("_FadeColorComponents",fadeColorComponents);
			mat.SetFloat("_FadeX",fadeRate.x);
			mat.SetFloat("_FadeY",fadeRate.y);
			// The fade range is scaled by the colour's alpha, so alpha 0.5 with range (0,1) sends
			// 0 and 0.5.
			mat.SetFloat("_FadeMin",fadeRange.x*color.a);
			mat.SetFloat("_FadeMax",fadeRange.y*color.a);
			if(addTint){
				mat.SetColor("_Tint",tint);
			}
			else{
				// Without addTint, a fully transparent black tint is sent, which replaces any
				// earlier tint.
				mat.SetColor("_Tint",defaultTint);
			}
			mat.SetFloat("_SampleSize",sampleSize);
			if(useDifferentSampleSizes){
				mat.SetFloat("_SampleSizeFade",sampleSizeFade);
			}
			else{
				// The fade sample size follows sampleSize unless useDifferentSampleSizes is set.
				mat.SetFloat("_SampleSizeFade",sampleSize);
			}
			mat.renderQueue = queue;
		}
	}
}
