using UnityEngine;

/// <summary>
/// One-shot trigger: shakes the background on creation, then removes this component while leaving
/// its GameObject in place.
/// </summary>
public class ScreenShake : MonoBehaviour
{
	// Use this for initialization
	void Awake()
	{
		BackgroundParallaxObjectList.Instance.ScreenShake();
		Destroy(this);
	}
}
