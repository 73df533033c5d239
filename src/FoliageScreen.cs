/*
 * Builds one layer of screen foliage sprites, fades it in or out, and drives its wind motion.
 * Populate picks sprites by weight and colors, scales and sorts them by the layer's depth. It
 * wraps each sprite in a holder carrying a FoliageWave for steady sway, and gives flexible sprites
 * a distortion material plus a FoliageScreenElement for gusts. RotateFoliage then triggers those
 * gusts at random. RemoveScreen fades the layer out and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FoliageScreen : MonoBehaviour {
	[System.Serializable]
	public struct FoliageSprite{
		public Sprite[] sprites;
		public float scaleMod;
		public bool isFlexible;
		public float weight;
	}

	[System.Serializable]
	public struct DistortionParams{
		public Texture2D distortionTexture;
		public Texture2D fadeTexture;
		public Color color;
		public float magnitude;
		public Vector2 distortionRate;
		public Vector2 fadeRate;
		public Vector2 fadeRange;
		public bool addTint;
		public Color tint;
		public float sampleSize;
		public int queue;
	}

	[System.Serializable]
	public struct FoliageWaveConstruct{
		public float windFlowTime;
		public float offset;
		public AnimationCurve windFlow;
		public float rotationDelta;
		public Vector2 timeBetween;
	}

	public FoliageSprite[] foliageSprites;
	public List<GameObject> foliage;
	public int density;
	public int densityOffset;
	public Vector3 scaleBase;
	public Vector3 scaleOffset;
	public Vector3 positionMin;
	public Vector3 positionMax;
	public AnimationCurve positionWeightCurve;
	public float changeTime;
	public int baseSortOrder;

	public Material distortionMat;
	public DistortionParams distEffect;

	public FoliageWaveConstruct waveEffect;

	public Gradient colorShift;
	public AnimationCurve scaleMultiplier;
	public AnimationCurve densityCurve;
	public int foliageLevels;

	public float windFlowTime;
	public float offset;
	public AnimationCurve windFlow;
	public float rotationDelta;
	public float distortRateDelta;

	public float windFlowChance;
	public float speedDelta;

	public void Populate(int level = 0){
		foliage = new List<GameObject>();
		int foliageCount;
		// Maps level to a depth fraction from 1 at level 0 down to 0 at the last level. With
		// foliageLevels 3, levels 0, 1 and 2 give 1, 0.5 and 0. This percent drives density, color
		// and scale below.
		float percent = 1f - (1f / (foliageLevels - 1)) * level;

		// Integer Random.Range excludes its upper bound. With density 10 and densityOffset 2, the
		// base count is 8 to 11 before the curve scales it.
		foliageCount = Mathf.RoundToInt(Random.Range(density - densityOffset, density + densityOffset) *  densityCurve.Evaluate(percent));

		for (int i = 0; i < foliageCount; i++){
			GameObject obj = new GameObject("foliage");
			obj.transform.parent = transform;

			obj.transform.localPosition = Vector3.zero;
			
			int index = Random.Range(0,foliageSprites.Length);
			float newRand = 0f;

			// Rejection sampling keeps a random index with probability equal to its weight, so at
			// least one entry needs a positive weight for the loop to end.
			while (newRand == 0){
				newRand = Random.value;
				if (newRand > foliageSprites[index].weight){
					index = Random.Range(0,foliageSprites.Length);
					newRand = 0f;
				}
			}

			SpriteRenderer sprRen = obj.AddComponent<SpriteRenderer>();
			// Clamping overwrites level itself, so the clamped value carries into later iterations
			// and into sortingOrder.
			if (level >= foliageSprites[index].sprites.Length){
				level = foliageSprites[index].sprites.Length - 1;
			}
			if (level < 0){
				level = 0;
			}
			sprRen.sprite = foliageSprites[index].sprites[level];

			if (foliageSprites[index].isFlexible){
				DistortionInitialize dist = obj.AddComponent<DistortionInitialize>();

				sprRen.material = distortionMat;
				dist.distortionTexture = distEffect.distortionTexture;
				dist.fadeTexture = distEffect.fadeTexture;
				dist.color = distEffect.color;
				// The colorShift value replaces the color copied from distEffect just above.
				dist.color = colorShift.Evaluate(percent);
				dist.magnitude = distEffect.magnitude;
				dist.distortionRate = distEffect.distortionRate;
				dist.useRendererColorInstead = true;
				dist.fadeRate = distEffect.fadeRate;
				dist.fadeRange = distEffect.fadeRange;
				dist.addTint = distEffect.addTint;
				dist.tint = distEffect.tint;
				dist.sampleSize = distEffect.sampleSize;
				dist.queue = distEffect.queue;

				FoliageScreenElement waver = obj.AddComponent<FoliageScreenElement>();
				waver.windFlowTime = windFlowTime;
				waver.offset = offset;
				waver.windFlow = windFlow;
				waver.rotationDelta = rotationDelta;
				waver.dist = dist;
			}else{
				sprRen.color = colorShift.Evaluate(percent);
			}
			

			float randomVal = Random.value;
			bool run = true;
			
			// Rejection sampling keeps randomVal with probability positionWeightCurve(randomVal),
			// so horizontal placement follows the curve's shape; the curve must be positive
			// somewhere.
			while (run){
				randomVal = Random.value;
				if (Random.value < positionWeightCurve.Evaluate(randomVal)){
					run = false;
				}
			}
			
			// Jitter applies only to x and y, and scaleMod is added to 1, so a scaleMod of 0.2
			// makes the sprite 20% larger.
			obj.transform.localScale = (scaleBase + new Vector3(Random.Range(-scaleOffset.x, scaleOffset.x), Random.Range(-scaleOffset.y, scaleOffset.y))) * (1 + foliageSprites[index].scaleMod);
			obj.transform.localPosition = new Vector3((positionMax.x - positionMin.x) * randomVal + positionMin.x, Random.Range(positionMin.y, positionMax.y), 0f);
			foliage.Add(obj);

			GameObject holder = new GameObject("holder");
			holder.transform.parent = transform;
			holder.transform.localPosition = obj.transform.localPosition;
			// Reparenting keeps the world position, so the sprite sits at the holder's origin.
			// FoliageWave sways the holder and FoliageScreenElement rotates the sprite, so the two
			// rotations combine.
			obj.transform.parent = holder.transform;
			
			FoliageWave cWave = holder.AddComponent<FoliageWave>();
			cWave.windFlowTime = waveEffect.windFlowTime;
			// A random start delay keeps the holders from swaying in step.
			cWave.offset = waveEffect.offset * Random.value;
			cWave.windFlow = waveEffect.windFlow;
			cWave.rotationDelta = waveEffect.rotationDelta;
			cWave.timeBetween = waveEffect.timeBetween;
			// Deeper levels get lower sorting orders and draw behind shallower ones.
			sprRen.sortingOrder = baseSortOrder - level;
		}
		
		transform.localScale = Vector3.one * scaleMultiplier.Evaluate(percent);
		StartCoroutine(FadeScreen(true));
		StartCoroutine(RotateFoliage());
	}

	public void RemoveScreen(){
		StartCoroutine(FadeScreen());
	}

	private IEnumerator RotateFoliage(){
		float speedMod = 1f;
		// One cycle lasts windFlowTime plus offset per foliage object, so 2, 0.1 and 10 objects
		// give 3 seconds. The first wait is a random part of one cycle.
		yield return new WaitForSeconds((windFlowTime + offset * foliage.Count) * speedMod * Random.value);
		// A gust happens with probability 1 - windFlowChance per cycle.
		bool effect = Random.value > windFlowChance;
		while (true){
			while (!effect){
				yield return new WaitForSeconds((windFlowTime + offset * foliage.Count) * speedMod);
				effect = Random.value > windFlowChance;
			}

			speedMod = 1f + Random.Range(-speedDelta, speedDelta);
			
			// Only flexible sprites carry DistortionInitialize and FoliageScreenElement. Their
			// running index staggers the gust across the layer.
			int offsetIndex = 0;
			foreach (GameObject obj in foliage){
				DistortionInitialize distInit = obj.GetComponent<DistortionInitialize>();
				if (distInit != null){
					DistortionInitialize dist = distInit.GetComponent<DistortionInitialize>();
					FoliageScreenElement effectEl = dist.GetComponent<FoliageScreenElement>();
					
					effectEl.Rotate(offsetIndex, speedMod, true);
					offsetIndex++;
				}
			}

			// Resetting effect forces a full cycle's wait before the next gust roll.
			effect = false;
		}
	}

	private IEnumerator FadeScreen(bool create = false){
		// percent counts down from 1 over changeTime seconds. A fade-in applies 1 - percent and a
		// fade-out applies percent: to fadeRange.y on flexible sprites, to alpha on the rest. The
		// last value applied comes while percent is still above 0.
		float percent = 1f;

		while (percent > 0f){
			foreach (GameObject obj in foliage){
				SpriteRenderer sprRen = obj.GetComponent<SpriteRenderer>();
				DistortionInitialize dist = obj.GetComponent<DistortionInitialize>();
				
				if (dist != null){
					if (create){
						dist.fadeRange.y = 1f-percent;
					}else{
						dist.fadeRange.y = percent;
					}
				}else{
					Color c = sprRen.color;
					if (create){
						sprRen.color = new Color(c.r, c.g, c.b, 1f-percent);
					}else{
						sprRen.color = new Color(c.r, c.g, c.b, percent);
					}
				}
			}

			yield return new WaitForEndOfFrame();
			percent -= Time.deltaTime/changeTime;
		}

		// Only a fade-out destroys the layer, which is how RemoveScreen ends it.
		if (!create){
			Destroy(gameObject);
		}
	}

	public void SetTintColor(Color tint){
		foreach (GameObject obj in foliage){
			SpriteRenderer sprRen = obj.GetComponent<SpriteRenderer>();
			sprRen.color = tint;
		}
	}
}
