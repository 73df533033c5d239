/*
 * Drives a dissolve material on this object's renderer. Awake takes the material and sets its
 * colour, and Start fixes the first dissolve value from the curve after adding any random start
 * delay. Update then pushes colour, tint and dissolve settings each frame. When animated, Update
 * also plays valueCurve over duration after a delay, then re-rolls the delay and repeats.
 * Otherwise the value comes from SetValue, which another component can call each frame.
 */
using UnityEngine;

public class DissolveFadeController : MonoBehaviour {
	private Material mat;
	private float value;
	[Header("Initialize values")]
	public bool useRendererColorInstead;
	public float minAlpha;
	public bool loopFade;
	public Texture2D dissolveTexture;
	public bool useSpriteAsDissolveTexture;
	public float delay;
	public float randomDelayMin;
	public float randomDelayMax;
	public bool addRandomDelayOnStart;
	[Header("Noise dissolve stuff")]
	public Texture2D noiseTexture;
	public float noiseStrength;
	public Color color = Color.white;
	public Color tint = Color.clear;
	public bool sendTint = true;
	private float timer;
	public float width = 1;
	public float bloom = 1;

	[Header("Animation setup")]
	public bool setEveryFrame = true;
	public bool animated = true;
	public AnimationCurve valueCurve = AnimationCurve.Linear(0, -1, 1, 2);
	public float duration = 1;

	private SpriteRenderer sr;
	private Vector2 noiseOffset = new Vector2(0, 0);
	public Vector2 noiseOffsetSpeed = new Vector2(0, 0);
	public float noiseSize = 1;
	bool init;

	void Awake(){
		// Renderer.material gives this renderer its own copy, so settings here do not change other
		// objects that share the asset.
		mat = GetComponent<Renderer>().material;
		sr = GetComponent<SpriteRenderer>();

		if(mat == null){
			return;
		}
		if(sr == null){
			return;
		}
		if(useRendererColorInstead){
			mat.SetColor("_Color", sr.color);
		}
		else{
			mat.SetColor("_Color", color);
		}
	}

	void Start(){
		if(addRandomDelayOnStart){
			delay += Random.Range(randomDelayMin, randomDelayMax);
		}

		if(mat == null){
			return;
		}

		value = valueCurve.Evaluate(0);
	}


	void Update(){
		if(mat == null){
			return;
		}

		if(useRendererColorInstead){
			mat.SetColor("_Color", sr.color);
		}
		else{
			mat.SetColor("_Color", color);
		}
		if(sendTint){
			mat.SetColor("_Tint", tint);
		}

		// With setEveryFrame off, this block runs only on the first frame, so later SetValue,
		// width or texture changes do not reach the material.
		if(!init || setEveryFrame){
			if(useSpriteAsDissolveTexture){
				dissolveTexture = sr.sprite.texture;
			}

			mat.SetFloat("_Value",value);
			mat.SetFloat("_Width", width);
			mat.SetFloat("_Bloom", bloom);
			mat.SetFloat("_MinAlpha", minAlpha);
			mat.SetTexture("_DissolveTex", dissolveTexture);
			mat.SetFloat("_LoopFade", loopFade?1:0);

			mat.SetFloat("_Tex2Strength",noiseStrength);
			if(noiseStrength != 0){
				mat.SetTexture("_DissolveTex2", noiseTexture);

				// The offset builds up per second and is sent divided by 100, so a speed of (10,0)
				// moves the X offset by 0.1 each second. The scale is the reciprocal of noiseSize,
				// so noiseSize 2 sends 0.5.
				noiseOffset += noiseOffsetSpeed*Time.deltaTime;
				
				mat.SetFloat("_Tex2OffsetX", noiseOffset.x/100);
				mat.SetFloat("_Tex2OffsetY", noiseOffset.y/100);
				mat.SetFloat("_Tex2Scale", 1f/noiseSize);
			}
			init = true;
		}
		if(animated){
			if(delay > 0){
				delay -= Time.deltaTime;
			}
			else{
				delay = 0;
				if(timer < duration){
					// This overwrites the _Value set above. With the default curve (-1 at 0, 2 at
					// 1), timer 0.5 with duration 1 gives 0.5.
					mat.SetFloat("_Value", valueCurve.Evaluate(timer/duration));
				}
				else{
					mat.SetFloat("_Value",valueCurve.Evaluate(1));
					timer = 0;
					delay = Random.Range(randomDelayMin, randomDelayMax);
				}
				timer += Time.deltaTime;
			}
		}
		
	}

	//sets the value using animationCurve
	public void SetValue(float percentage){
		value = valueCurve.Evaluate(percentage);
	}
}
