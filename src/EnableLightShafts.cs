/*
 * Finds the camera tagged MainCamera on Awake, turns on its SunShafts image effect, and lets other
 * code switch that effect on or off.
 */
using UnityEngine;

public class EnableLightShafts : MonoBehaviour {
	private GameObject myCam;
	
	void Awake () {
		myCam = GameObject.FindGameObjectWithTag("MainCamera");

		myCam.GetComponent<UnityStandardAssets.ImageEffects.SunShafts>().enabled = true;
	}

	public void EnableShafts(){
		myCam.GetComponent<UnityStandardAssets.ImageEffects.SunShafts>().enabled = true;
	}

	public void DisableShafts(){
		myCam.GetComponent<UnityStandardAssets.ImageEffects.SunShafts>().enabled = false;
	}
}
