/*
 * Bobs an object around its starting local position and spins it. Speeds, amplitudes, phase and
 * spin rates are drawn at random between pairs of inspector limits. FloatInitialize rolls these
 * values, and Update applies them each frame while shouldMove is set.
 */
using UnityEngine;

public class FloatMovement : MonoBehaviour {
	private Vector3 basePosition;
	private Vector2 randomSpeed;
	private Vector2 randomAmplitude;
	
	public Vector2 amplitude1 = new Vector2(0,0);
	public Vector2 amplitude2 = new Vector2(0,0);
	public Vector2 speed1 = new Vector2(0,0);
	public Vector2 speed2 = new Vector2(0,0);
	public Vector2 randomOffset = new Vector2(0,0);
	private Vector3 tempPos;
	private Vector2 offset;

	public Vector3 rotationSpeed1 = new Vector3(0,0,0);
	public Vector3 rotationSpeed2 = new Vector3(0,0,0);
	private Vector3 randomRotation;
	public float positionPower = 1;

	private float elapsedTime;

	public bool shouldMove = true;
	public void Start () {
		offset = Vector2.zero;
		FloatInitialize();
	}

	public void SetMove(bool set = true){
		shouldMove = set;
	}

	[ContextMenu("ReInizitalize")]
	void ReInitialize(){
		FloatInitialize(false);
	}

	public void FloatInitialize(bool reset = true){
		if(reset){
			basePosition = transform.localPosition;
			// The phase offset is drawn between randomOffset and 0.
			offset = new Vector2(Random.Range(randomOffset.x,0),Random.Range(randomOffset.y,0));
			elapsedTime = 0;
		}
		
		randomSpeed = new Vector2(Random.Range(speed1.x,speed2.x), Random.Range(speed1.y,speed2.y));
		randomAmplitude = new Vector2(Random.Range(amplitude1.x,amplitude2.x), Random.Range(amplitude1.y,amplitude2.y));
		tempPos = basePosition;

		randomRotation = new Vector3(Random.Range(rotationSpeed1.x, rotationSpeed2.x), 
									Random.Range(rotationSpeed1.y, rotationSpeed2.y),
									Random.Range(rotationSpeed1.z, rotationSpeed2.z));
	}
	public void Update(){
		if(shouldMove){
			tempPos = basePosition;

			float sinX = Mathf.Cos(randomSpeed.x*(elapsedTime+offset.x));
			float sinY = Mathf.Sin(randomSpeed.y*(elapsedTime+offset.y));
			// Sign times |s| raised to positionPower keeps the direction but reshapes the wave.
			// With power 2, s = 0.5 becomes 0.25, so the object spends more time near the centre.
			// X uses cosine and Y uses sine, so equal speeds trace an ellipse.
			tempPos.x +=  randomAmplitude.x*Mathf.Sign(sinX)*Mathf.Pow(Mathf.Abs(sinX),positionPower);
			tempPos.y +=  randomAmplitude.y*Mathf.Sign(sinY)*Mathf.Pow(Mathf.Abs(sinY),positionPower);
			elapsedTime += Time.deltaTime;
		}
		
		// This is written even when movement is stopped, so the object stays pinned at the last
		// computed position.
		transform.localPosition = tempPos;

		if(shouldMove){
			transform.Rotate(randomRotation*Time.deltaTime);

		}
	}
}
