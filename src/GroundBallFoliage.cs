/*
 * Grows and fades a ground sprite in as its z moves from farRange toward closeRange, and hides it
 * outside that band. Each entry into the band rolls a new size and color, and the sorting order
 * rises as the sprite nears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GroundBallFoliage : MonoBehaviour {
	public float farRange;
	public float closeRange;
	public float lifetime;
	private float rangeDist;

	private float sizeMod;
	public float sizeBase;
	public float randSize;

	public SpriteRenderer sprRen;
	public AnimationCurve alphaCurve;
	public AnimationCurve scaleCurve;
	public Gradient colorOverTime;
	public Gradient colorGradient;
	public Color currentColor;

	private bool resize;

	public Vector2 offset;

	public bool isObstacle;

	private void Start(){
		rangeDist = farRange - closeRange;
		sprRen = GetComponent<SpriteRenderer>();
		currentColor = colorGradient.Evaluate(Random.value);

		// Starts fully transparent until Update finds it inside the band.
		sprRen.material.color = currentColor * new Color(1f,1f,1f,0f);

		resize = true;

		if (GetComponent<ObstacleElement>() != null){
			isObstacle = true;
		}else{
			isObstacle = false;
		}
	}

	// Update is called once per frame
	public void Update () {
		if (transform.position.z <= farRange){
			if (transform.position.z >= closeRange){
				if (resize){
					// resize allows one size and color roll per entry into the band; leaving the
					// band re-arms it.
					sizeMod = sizeBase + Random.Range(-randSize, randSize);
					currentColor = colorGradient.Evaluate(Random.value);
					resize = false;
				}
				// percent is 0 at farRange and 1 at closeRange. With far 50, close 10 and z 30, it
				// is 0.5.
				float percent = 1 - ((transform.position.z - closeRange) / rangeDist);
				transform.localScale = scaleCurve.Evaluate(percent) * Vector3.one * sizeMod;
				sprRen.material.color = currentColor * new Color(1f, 1f, 1f, alphaCurve.Evaluate(percent)) * colorOverTime.Evaluate(percent);

				// Smaller z gives a higher sorting order, so nearer sprites draw on top.
				sprRen.sortingOrder = Mathf.FloorToInt((ChaseManager.instance.distanceMax - transform.position.z) * ChaseManager.CHASE_GRAINULARITY);
			}else{
				if (!resize){
					resize = true;
				}
				transform.localScale = Vector3.zero;
				sprRen.material.color = new Color(1f, 1f, 1f, 0f);
			}
		}else{
			if (!resize){
				resize = true;
			}
			transform.localScale = Vector3.zero;
			sprRen.material.color = new Color(1f, 1f, 1f, 0f);
		}
	}

	/// <summary>
	/// Once started, waits lifetime seconds and then destroys this object.
	/// </summary>
	IEnumerator Kill(){
		yield return new WaitForSeconds(lifetime);
		Destroy(gameObject);
		yield return null;
	}
}
