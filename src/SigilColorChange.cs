/*
 * Tints the material between two colors over Time.time, either back and forth with period 2/rate
 * or once, holding lerpedColor2 after 1/rate seconds because Lerp clamps.
 */
using UnityEngine;

public class SigilColorChange : MonoBehaviour {
	public Color lerpedColor1 = Color.red;
	public Color lerpedColor2 = Color.red;
	public float rate;
	public bool oneWay;
	// Update is called once per frame
	void Update () {
		if (!oneWay)
		{
			GetComponent<Renderer>().material.color = Color.Lerp(lerpedColor1, lerpedColor2, Mathf.PingPong(Time.time * rate, 1));
		}
		else
		{
			GetComponent<Renderer>().material.color = Color.Lerp(lerpedColor1, lerpedColor2, Time.time * rate);
		}
		
	}
}
