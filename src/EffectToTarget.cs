/*
 * Flies this sprite from its start point toward a target over animationTime seconds. Separate
 * curves drive X progress, Y progress, scale and colour. Attached particle objects switch on
 * partway through, and the object is destroyed after it arrives. Nothing moves until beginAnim is
 * set, and RandomizeCurves can vary the path and duration before that.
 */
using UnityEngine;

public class EffectToTarget : MonoBehaviour {
	public GameObject target;

	public Vector3 startingLocation;
	public Vector3 targetPosition;

	public Vector3 minScale;
	public Vector3 maxScale;

	public AnimationCurve scale;
	public AnimationCurve movementX;
	public AnimationCurve movementY;
	public Gradient color;
	private float percent;

	public SpriteRenderer sprite;
	public float animationTime = 1;
	public float animationTimeThreshold;
	public float destroyTime;
	public GameObject[] particles;
	public float particleStartThreshold;
	public bool beginAnim;
	private bool particlesActive;

	public int pointsOfRandomization;
	[Range(0, 0.5f)]
	public float randomizationThreshold;

	// Use this for initialization
	void Start () {
		percent = 0;
		if(particles.Length > 0){
			for(int i = 0; i < particles.Length; i++){
				particles[i].SetActive(false);
			}
			particlesActive = false;
		}
		// The path is measured from where the object sits when Start runs.
		startingLocation = transform.position;
		sprite = GetComponent<SpriteRenderer>();

	}

	public void RandomizeCurves(){
		// Random.Range with integers leaves out the upper bound, so at most pointsOfRandomization
		// - 1 extra keys are added.
		movementX = RandomizeAnimationCurve(movementX, Random.Range(1,pointsOfRandomization), Random.value*randomizationThreshold);
		movementY = RandomizeAnimationCurve(movementY, Random.Range(1,pointsOfRandomization), Random.value*randomizationThreshold);
		animationTime += Random.Range(-animationTimeThreshold,animationTimeThreshold);
	}

	public AnimationCurve RandomizeAnimationCurve(AnimationCurve initialCurve, int pointsOfRandomization = 1, float threshold = 0.1f){
		AnimationCurve newCurve = new AnimationCurve();
		foreach(Keyframe frame in initialCurve.keys){
			newCurve.AddKey(frame);
		}

		// Extra keys are spaced evenly between 0 and 1. With 3 points the partition is 0.25,
		// giving keys near 0.25, 0.5 and 0.75. Each is shifted in time by up to
		// partition*threshold and gets a value within threshold of its time, which keeps the path
		// near a straight line.
		float partition = 1f/(pointsOfRandomization+1);
		for(int i = 0; i < pointsOfRandomization; i++){
			float time = partition + partition*i + Random.Range(-partition*threshold, partition*threshold);
			newCurve.AddKey(time,Random.Range(time-threshold,time+threshold));
		}
		return newCurve;
	}
	
	// Update is called once per frame
	void Update () {
		if(beginAnim){
			if(percent < 1){
				if(percent > particleStartThreshold && !particlesActive && particles.Length > 0){
					for(int i = 0; i < particles.Length; i++){
						particles[i].SetActive(true);
					}
					particlesActive = true;
				}
				if(target != null){
					// A live target is followed every frame; without one, the stored
					// targetPosition is used.
					targetPosition = target.transform.position;
				}
				// Z is always set to 0, whatever the start and target depths are.
				transform.position = new Vector3(Mathf.Lerp(startingLocation.x,targetPosition.x,movementX.Evaluate(percent)),
					Mathf.Lerp(startingLocation.y,targetPosition.y,movementY.Evaluate(percent)),
					0);
				transform.localScale = Vector3.Lerp(minScale,maxScale,scale.Evaluate(percent));
				sprite.color = color.Evaluate(percent);
				percent += Time.deltaTime/animationTime;
			}
			else if(percent > 1 && percent < 2){
				// Setting percent to 2 means this branch runs only once, so Destroy is scheduled a
				// single time.
				Destroy(gameObject,destroyTime);
				percent = 2;
			}
		}
	}
	void OnDestroy(){
	}
}
