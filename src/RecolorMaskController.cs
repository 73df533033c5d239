/*
 * Sends hue, brightness, contrast, saturation, tint, invert and a texture to this renderer's
 * material every frame, so any change to these fields shows on the next frame. The fields can be
 * changed by name through SetTo and AddTo, which accept several aliases per property. LerpTo
 * animates a field over a duration with the LerpFloat coroutine. The Lerp* and Add* helpers call
 * LerpTo with baseDuration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RecolorMaskController : MonoBehaviour {
	public Texture2D tex;
	public float hue;
	public float brightness;
	public float contrast;
	public float saturation;
	public Color tint;
	public bool invert;

	/// <summary>
	/// Renderer.material returns this renderer's own instance, so writes here leave other renderers
	/// that share the material unchanged.
	/// </summary>
	Material material;

	/// <summary>
	/// Duration used by the Lerp* and Add* helpers; 0 makes them set the value at once.
	/// </summary>
	public float baseDuration;

	static Dictionary<string, int> lerpIndex;

	static Dictionary<string, int> addIndex;

	static Dictionary<string, int> setIndex;

	private void Start () {
		Renderer rend = GetComponent<Renderer> ();
		material = rend.material;
	}

	private void Update () {
		material.SetTexture ("_MainTex", tex);
		material.SetFloat ("_Hue", hue);
		material.SetFloat ("_Brightness", brightness);
		material.SetFloat ("_Contrast", contrast);
		material.SetFloat ("_Saturation", saturation);
		material.SetColor ("_Tint", tint);

		// The shader receives invert as a float: 1 for on, 0 for off.
		if (invert) {
			material.SetFloat ("_Invert", 1);
		} else {
			material.SetFloat ("_Invert", 0);
		}
	}

	public void SetDuration (float newDuration) {
		baseDuration = newDuration;
	}

	/// <summary>
	/// Only the four numeric properties can be reached here; unknown names are ignored.
	/// </summary>
	public void AddTo (string name, float delta) {
		switch (name) {
			case "_Hue":
			case "hue":
			case "h":
				hue += delta;
				break;
			case "_Brightness":
			case "brightness":
			case "b":
				brightness += delta;
				break;
			case "_Contrast":
			case "contrast":
			case "c":
				contrast += delta;
				break;
			case "_Saturation":
			case "saturation":
			case "s":
				saturation += delta;
				break;
			default:
				break;
		}
	}

	public void SetTo (string name, float setTo) {
		switch (name) {
			case "_Hue":
			case "hue":
			case "h":
				hue = setTo;
				break;
			case "_Brightness":
			case "brightness":
			case "b":
				brightness = setTo;
				break;
			case "_Contrast":
			case "contrast":
			case "c":
				contrast = setTo;
				break;
			case "_Saturation":
			case "saturation":
			case "s":
				saturation = setTo;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Maps any accepted alias to its shader property name, and returns null for unknown names.
	/// </summary>
	public string GetName (string name) {
		switch (name) {
			case "_Hue":
			case "hue":
			case "h":
				return "_Hue";
			case "_Brightness":
			case "brightness":
			case "b":
				return "_Brightness";
			case "_Contrast":
			case "contrast":
			case "c":
				return "_Contrast";
			case "_Saturation":
			case "saturation":
			case "s":
				return "_Saturation";
			default:
				return null;
		}
	}

	/// <summary>
	/// A duration of exactly 0 sets the value directly instead of starting a coroutine.
	/// </summary>
	public void LerpTo (string name, float lerpTo, float duration) {
		if (duration == 0) {
			SetTo (name, lerpTo);
		} else {
			StartCoroutine (LerpFloat (name, lerpTo, duration));
		}
	}

	public void LerpHue (float lerpTo) {
		LerpTo ("h", lerpTo, baseDuration);
	}
	public void LerpBrightness (float lerpTo) {
		LerpTo ("b", lerpTo, baseDuration);
	}
	public void LerpContrast (float lerpTo) {
		LerpTo ("c", lerpTo, baseDuration);
	}
	public void LerpSaturation (float lerpTo) {
		LerpTo ("s", lerpTo, baseDuration);
	}

	/// <summary>
	/// The target is computed when the method is called. Example: hue 0.2 with delta 0.1 lerps to
	/// 0.3.
	/// </summary>
	public void AddHue (float delta) {
		LerpTo ("h", hue + delta, baseDuration);
	}
	public void AddBrightness (float delta) {
		LerpTo ("b", brightness + delta, baseDuration);
	}
	public void AddContrast (float delta) {
		LerpTo ("c", contrast + delta, baseDuration);
	}
	public void AddSaturation (float delta) {
		LerpTo ("s", saturation + delta, baseDuration);
	}

	/// <summary>
	/// The start value is captured once. time is progress from 0 to 1 and grows by
	/// deltaTime/duration each frame; a duration of 2 at 60 fps takes about 120 frames. For an
	/// unknown name the start is 0 and SetTo ignores every write.
	/// </summary>
	private IEnumerator LerpFloat (string name, float lerpTo, float duration) {
		float time = 0;
		float original = 0;

		switch (GetName (name)) {
			case "_Hue":
				original = hue;
				break;
			case "_Brightness":
				original = brightness;
				break;
			case "_Contrast":
				original = contrast;
				break;
			case "_Saturation":
				original = saturation;
				break;
		}

		while (time < 1) {
			SetTo (name, Mathf.Lerp (original, lerpTo, time));

			yield return new WaitForEndOfFrame ();

			time += Time.deltaTime / duration;
		}

		// Progress usually overshoots 1 on the last frame, so the exact target is written here.
		SetTo (name, lerpTo);
		yield return new WaitForEndOfFrame ();
	}
}
