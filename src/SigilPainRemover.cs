/*
 * After timeOnScreen seconds, sets fadeOut on this object's SigilEnterIntro, which then draws the
 * sigil out and hides it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SigilPainRemover : MonoBehaviour {

	public float timeOnScreen;
	// Use this for initialization
	void Start () {
		StartCoroutine(TimeAlive());
	}

	IEnumerator TimeAlive()
	{
		yield return new WaitForSeconds(timeOnScreen);
		GetComponent<SigilEnterIntro>().fadeOut = true;
	}
}
