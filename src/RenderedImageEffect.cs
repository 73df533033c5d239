/*
 * Adds a CameraEffect to the object found with tag camName and gives it a copy of EffectMaterial
 * filled from the textures, floats and vectors arrays. That material is also handed to a
 * DistortionInitialize or RippleController on this object when either is present. Unless initOnly
 * is set, Update writes the arrays to the camera's material every frame. UpdateFloat(name) plays a
 * named floatChanges preset, which animates an entry of floats; Update then carries that entry to
 * the material. OnDestroy removes the added CameraEffect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RenderedImageEffect : MonoBehaviour {
	[System.Serializable]
	public struct MaterialTexture {
		public string name;
		public Texture2D texture;
	}

	[System.Serializable]
	public struct MaterialFloat {
		public string name;
		public float value;
	}

	[System.Serializable]
	public struct MaterialVector2 {
		public string name;
		public Vector2 vector;

		/// <summary>
		/// Splits the vector into two floats named name + "X" and name + "Y". Example: "_Rate" with
		/// (1, 2) gives "_RateX" = 1 and "_RateY" = 2. Any other character returns a default struct
		/// with a null name.
		/// </summary>
		public MaterialFloat Get (char value) {
			MaterialFloat material = new MaterialFloat ();
			value = char.ToLower (value);

			switch (value) {
				case 'x':
					material.name = name + "X";
					material.value = vector.x;
					break;
				case 'y':
					material.name = name + "Y";
					material.value = vector.y;
					break;
			}

			return material;
		}
	}

	[System.Serializable]
	public struct FloatChange {
		public string name;
		public int floatIndex;
		public float toValue;
		public bool asDelta;
		public float changeTime;
		public AnimationCurve changeCurve;
	}

	public Material EffectMaterial;

	public CameraEffect effect;
	public bool initOnly;
	public MaterialTexture[] textures;
	public MaterialFloat[] floats;
	public MaterialVector2[] vectors;
	public FloatChange[] floatChanges;

	private Renderer ren;
	private GameObject camObject;

	/// <summary>
	/// Matched as a tag, not as an object name; the result is cached by GetCamera.
	/// </summary>
	public string camName = "MainCamera";

	void Start () {
		GameObject cam = GetCamera ();
        // Any CameraEffect assigned in the Inspector is replaced by the newly added one.
        effect = cam.AddComponent<CameraEffect> ();

		if (EffectMaterial != null) {
			// Working on a copy leaves the EffectMaterial asset itself unchanged.
			Material mat = new Material (EffectMaterial);

			foreach (MaterialTexture texture in textures) {
				mat.SetTexture (texture.name, texture.texture);
			}

			foreach (MaterialFloat fl in floats) {
				mat.SetFloat (fl.name, fl.value);
			}

			foreach (MaterialVector2 vec in vectors) {
				MaterialFloat x = vec.Get ('x');
				mat.SetFloat (x.name, x.value);
				MaterialFloat y = vec.Get ('y');
				mat.SetFloat (y.name, y.value);
			}

			effect.EffectMaterial = mat;
		}

		effect.enabled = true;

		// DistortionInitialize is set up by reading the shader properties back from the camera
		// material.
		DistortionInitialize district = GetComponent<DistortionInitialize> ();
		if (district != null) {
			Material mat = effect.EffectMaterial;
			district.distortionTexture = (Texture2D) mat.GetTexture ("_DisplaceTex");
			district.fadeTexture = (Texture2D) mat.GetTexture ("_FadeTex");
			district.color = mat.GetColor ("_Color");
			district.tint = mat.GetColor ("_Tint");
			district.addTint = true;
			district.magnitude = mat.GetFloat ("_Magnitude");
			district.sampleSize = mat.GetFloat ("_SampleSize");
			district.queue = mat.renderQueue;
			district.distortionRate = new Vector2 (mat.GetFloat ("_RateX"), mat.GetFloat ("_RateY"));
			district.fadeRate = new Vector2 (mat.GetFloat ("_FadeX"), mat.GetFloat ("_FadeY"));
			district.fadeRange = new Vector2 (mat.GetFloat ("_FadeMin"), mat.GetFloat ("_FadeMax"));
			district.mat = mat;
		}

		RippleController ripple = GetComponent<RippleController> ();
		if (ripple != null) {
			ripple.mat = effect.EffectMaterial;
		}
	}

	void Update () {
		if (EffectMaterial != null && !initOnly) {
			// Unless initOnly, the copy made in Start is updated every frame so edits to floats, including
			// LerpFloat writes, reach the camera. A value set directly through UpdateFloat(name,
			// value) is replaced on the next frame when the name is listed in floats.
			Material mat = effect.EffectMaterial != null ? effect.EffectMaterial : new Material (EffectMaterial);

			foreach (MaterialTexture texture in textures) {
				mat.SetTexture (texture.name, texture.texture);
			}

			foreach (MaterialFloat fl in floats) {
				mat.SetFloat (fl.name, fl.value);
			}

			foreach (MaterialVector2 vec in vectors) {
				MaterialFloat x = vec.Get ('x');
				mat.SetFloat (x.name, x.value);
				MaterialFloat y = vec.Get ('y');
				mat.SetFloat (y.name, y.value);
			}

			effect.EffectMaterial = mat;
		}
	}

	/// <summary>
	/// A call with only a name binds to the one-parameter overload below, because C# prefers the
	/// candidate that needs no default argument. An empty name is ignored.
	/// </summary>
	public void UpdateFloat (string name, float value = 0) {
		if (name != string.Empty) {
			effect.EffectMaterial.SetFloat (name, value);
		}
	}

	/// <summary>
	/// Runs the first preset whose name matches; if none matches, nothing happens.
	/// </summary>
	public void UpdateFloat (string name) {
		for (int i = 0; i < floatChanges.Length; i++) {
			if (floatChanges[i].name == name) {
				StartCoroutine (LerpFloat (floatChanges[i].floatIndex, floatChanges[i].changeTime, floatChanges[i].changeCurve, floatChanges[i].toValue, floatChanges[i].asDelta));
				break;
			}
		}
	}

	/// <summary>
	/// elapsedTime is progress from 0 to 1 and time is in seconds. With time 0.5, each frame adds 2
	/// × deltaTime. Example with asDelta: a start of 1 and a toValue of 0.5 give a target of 1.5.
	/// </summary>
	private IEnumerator LerpFloat (int floatIndex, float time, AnimationCurve lerpCurve, float toValue, bool asDelta = false) {
        float elapsedTime = 0;
		float startValue = floats[floatIndex].value;

		if (asDelta) {
			toValue = startValue + toValue;
		}

        while (elapsedTime < 1) {
            floats[floatIndex].value = Mathf.Lerp (startValue, toValue, lerpCurve.Evaluate (elapsedTime));

            yield return new WaitForEndOfFrame ();

            elapsedTime += Time.deltaTime / time;
        }

		// The final value is the curve's output at 1, so it equals toValue only if the curve ends
		// at 1.
		floats[floatIndex].value = Mathf.Lerp (startValue, toValue, lerpCurve.Evaluate (1));
    }

	void OnDestroy () {
		// Removes the component this script added to the camera object.
		DestroyImmediate (effect);
	}

	private GameObject GetCamera () {
		if (camObject == null) {
			camObject = GameObject.FindWithTag (camName);
		}
		return camObject;
	}
}
