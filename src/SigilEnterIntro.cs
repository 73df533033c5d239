/*
 * Reveals or hides a sigil by animating the material's _Level: going from 1 toward 0 draws it in,
 * and from 0 toward 1 draws it out. Awake picks the draw-in or draw-out material from fadeOut.
 * Update holds _Level at 1 through initialDelay, then drives the level and an optional sine bob.
 * FadeOutCall, or any write to fadeOut, switches to the draw-out path.
 */
using UnityEngine;
using UnityEngine.Events;

public class SigilEnterIntro : MonoBehaviour {

	float drawAmount = 1;
	public float drawSpeed;
	float drawAmountOut;
	float t;
	float s;
	public float drawOut;
	public Material drawinMat;
	public Material drawoutMat;
	public float initialDelay;
	public float amplitude1;
	public float amplitude2;
	public float speed1;
	public float speed2;
	float randomSpeed;
	float randomAmp;
	public bool fadeOut;
	Renderer ren;
	Vector3 previousOffset;
	public UnityEvent onDrawComplete;
	bool invokedEvent;
	bool appliedFadeOut;
	public bool shouldMove;


	void Awake()
	{
		ren = GetComponent<Renderer>();
		appliedFadeOut = fadeOut;
		if (drawinMat != null && drawoutMat != null)
		{
			if (fadeOut)
			{
				ren.material = drawoutMat;
			}
			else
			{
				ren.material = drawinMat;
			}
		}
		ren.material.SetFloat("_Level", drawAmount);
	}

	// Use this for initialization
	void Start () {
		randomSpeed = Random.Range(speed1, speed2);
		randomAmp = Random.Range(amplitude1, amplitude2);
		previousOffset = Vector3.zero;
	}

	public void RestartMovement()
	{
		shouldMove = true;
		randomSpeed = Random.Range(speed1, speed2);
		randomAmp = Random.Range(amplitude1, amplitude2);
	}

	void Update()
	{
		// Setting the material when fadeOut changes makes it switch shaders right away.
		if (drawinMat != null && drawoutMat != null && fadeOut != appliedFadeOut)
		{
			appliedFadeOut = fadeOut;
			if (fadeOut)
			{
				ren.material = drawoutMat;
			}
			else
			{
				ren.material = drawinMat;
			}
		}
		if (initialDelay > 0)
		{
			ren.material.SetFloat("_Level", 1);
			initialDelay -= Time.deltaTime;
		}
		else
		{
			if (shouldMove == true)
			{
				var movementOffset = new Vector3(0, randomAmp * Mathf.Sin(randomSpeed * Time.time), 0);
				// Adding only the change since last frame lets other code move the object without
				// the bob overriding it.
				transform.localPosition += movementOffset - previousOffset;
				previousOffset = movementOffset;
			}

			if (!fadeOut)
			{
				ren.material.SetFloat("_Level", drawAmount);
				drawAmount = Mathf.Lerp(1,0, t);
				// With drawSpeed 0.5 the draw-in takes about 2 seconds; onDrawComplete fires once,
				// when t reaches 1.
				t += Time.deltaTime * drawSpeed;
				
				if (!invokedEvent && t >= 1.0f)
				{
					invokedEvent = true;
					onDrawComplete.Invoke();
				}
			}
			else
			{
				ren.material.SetFloat("_Level", drawAmountOut);
				drawAmountOut = Mathf.Lerp(0, 1, s);
				s += Time.deltaTime * drawOut;
				// The renderer is hidden once the level read back passes 0.95.
				if (ren.material.GetFloat("_Level") > 0.95f)
				{
					ren.enabled = false;
				}
			}
		}
	}

	public void FadeOutCall()
	{
		fadeOut = true;
	}

}
