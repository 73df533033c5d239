/*
 * Cycles the _Hue float of one camera effect material on the object named AboveScrollCamera,
 * chosen in Start by matching the material name to matName; if none matches, nothing runs. The
 * value climbs by rate per second, wraps within 0 to 1, and is reset to 0 when this component is
 * destroyed.
 */
using System.Collections;
using UnityEngine;

public class HueShiftController : MonoBehaviour
{
	private void Start()
	{
		GameObject aboveScrollCamera = GameObject.Find("AboveScrollCamera");
		this.effect = null;
		CameraEffect[] cameraEffects = aboveScrollCamera.GetComponents<CameraEffect>();
		for (int i = 0; i < cameraEffects.Length; i++)
		{
			// When several materials match, the last one wins.
			if (cameraEffects[i].EffectMaterial.name == this.matName)
			{
				this.effect = cameraEffects[i];
			}
		}
		if (this.effect != null)
		{
			base.StartCoroutine(this.HueShift());
		}
	}

	private IEnumerator HueShift()
	{
		float elapsedTime = 0f;
		for (;;)
		{
			this.effect.EffectMaterial.SetFloat("_Hue", elapsedTime);
			yield return new WaitForEndOfFrame();
			elapsedTime += this.rate * Time.deltaTime;
			elapsedTime = Mathf.Repeat(elapsedTime, 1f);
		}
	}

	private void OnDestroy()
	{
		if (this.effect != null)
		{
			this.effect.EffectMaterial.SetFloat("_Hue", 0f);
		}
	}

	public float rate;

	private CameraEffect effect;

	public string matName = "HSBMaterial";
}
