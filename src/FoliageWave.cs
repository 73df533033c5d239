/*
 * Sways its object around its starting z angle by repeating windFlow over windFlowTime seconds,
 * with pauses between cycles.
 */
using UnityEngine;

public class FoliageWave : MonoBehaviour {
	
	[Header("Wave Settings")]
	public float windFlowTime;
	public float offset;
	public AnimationCurve windFlow;
	public float rotationDelta;
	public float time;
	public Vector2 timeBetween = Vector2.zero;
	
	private float baseAngle;
	
	private void Start(){
		baseAngle = transform.localEulerAngles.z;
	}
	
	private void Update(){
		// offset acts as a countdown, and the angle holds while it runs. Each finished cycle sets
		// a new pause from timeBetween, which is zero by default.
		if (offset > 0f){
			offset -= Time.deltaTime;
		}
		
		if (offset <= 0f){
			time += Time.deltaTime;
			if (time >= windFlowTime){
				time = time - windFlowTime;
				offset = Random.Range(timeBetween.x, timeBetween.y);
			}
			
			transform.localEulerAngles = new Vector3(0f, 0f, baseAngle + windFlow.Evaluate(time / windFlowTime) * rotationDelta);
		}
	}
}
