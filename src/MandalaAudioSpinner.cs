/*
 * Each frame sets an FMOD event parameter to a random value, switching between two ranges every
 * timeInterval seconds.
 */
using UnityEngine;

public class MandalaAudioSpinner : MonoBehaviour
{

	[Tooltip("Name of the audio Parameter that will be referenced in the FMOD event")]
	public string paramName;
	float curTime = 0f;
	[Tooltip("FMOD Event emitter that this script will be effecting")]
	public FMODUnity.StudioEventEmitter em;
	public bool forward = true;
	public float timeInterval = 5f;
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		curTime += Time.deltaTime;
		if (curTime > timeInterval)
		{
			curTime = 0f;
			forward = !forward;
		}

		if (forward)
		{
			// Random.value is in 0..1, so forward values fall between 240 and 360 and the others
			// between 0 and 120.
			em.EventInstance.setParameterValue(paramName, 360 - Random.value * 120f);
		}
		if (!forward)
		{
			em.EventInstance.setParameterValue(paramName, Random.value * 120f);
		}
	}
}
