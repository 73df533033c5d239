/*
 * Plays one gust rotation on a flexible foliage sprite when FoliageScreen calls Rotate, after a
 * delay that staggers sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FoliageScreenElement : MonoBehaviour {
	public float windFlowTime;
	public float offset;
	public AnimationCurve windFlow;
	public float rotationDelta;
	
	public DistortionInitialize dist;

	private bool running;

	public void Rotate(float offsetLevel, float speedMod = 1f, bool random = false){
		if (random){
			// The random delay is offsetLevel times a value in [0, 2 × offset], so it averages the
			// fixed delay offsetLevel × offset.
			StartCoroutine(DoRotate(offsetLevel * Random.Range(0f, 2f * offset), speedMod));
		}else{
			StartCoroutine(DoRotate(offsetLevel * offset, speedMod));
		}
	}
	
	private IEnumerator DoRotate(float offsetLevel, float speedMod = 1f){
		// A gust that arrives while one is playing is dropped, not queued.
		if (running){
			yield break;
		}
		running = true;
		
		yield return new WaitForSeconds(offsetLevel);
		float baseRotation = dist.transform.localRotation.z;
		float timer = 0f;
		while (timer < 1f){
			transform.localEulerAngles = new Vector3(0f, 0f, baseRotation + windFlow.Evaluate(timer) * rotationDelta);
			yield return new WaitForEndOfFrame();
			// The curve plays over windFlowTime × speedMod seconds, so 2 and 1.5 give 3 seconds.
			timer += Time.deltaTime / (windFlowTime * speedMod);
		}

		transform.localEulerAngles = new Vector3(0f, 0f, baseRotation);
		running = false;
	}
}
