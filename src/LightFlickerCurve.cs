/*
 * Fades this renderer's _TintColor alpha along fade_curve, starting from zero in Start and
 * following the curve until the time of its last key.
 */
using System.Collections;
using UnityEngine;

public class LightFlickerCurve : MonoBehaviour
{
	private void Start()
	{
		// Reading .material gives this renderer its own material copy, so the fade leaves other
		// objects with the same material alone.
		this.TransitionMaterial = base.GetComponent<Renderer>().material;
		this.TransitionMaterial.SetColor("_TintColor", new Color(this.TransitionMaterial.GetColor("_TintColor").r, this.TransitionMaterial.GetColor("_TintColor").g, this.TransitionMaterial.GetColor("_TintColor").b, 0f));
		base.StartCoroutine(this.FadeOut());
	}

	private IEnumerator FadeOut()
	{
		// t is local to this coroutine, so each instance keeps its own fade time.
		float t = 0f;
		// fade_curve needs at least one key; t advances by frame time while each resume waits at
		// least 0.01 s.
		while (t < this.fade_curve.keys[this.fade_curve.length - 1].time)
		{
			this.TransitionMaterial.SetColor("_TintColor", new Color(this.TransitionMaterial.GetColor("_TintColor").r, this.TransitionMaterial.GetColor("_TintColor").g, this.TransitionMaterial.GetColor("_TintColor").b, this.fade_curve.Evaluate(t)));
			t += Time.deltaTime;
			yield return new WaitForSeconds(0.01f);
		}
		yield break;
	}

	public Material TransitionMaterial;

	public AnimationCurve fade_curve;
}
