/*
 * Moves a 0–1 progress toward 1 while on is set and toward 0 otherwise, over transitionDuration
 * seconds. Each frame it feeds that progress through its curves into the sibling
 * DissolveFadeController.
 */
using UnityEngine;

[RequireComponent(typeof(DissolveFadeController))]
public class DissolveFadeTransition : MonoBehaviour {
	public bool on;
	public float transitionDuration = 1;
	private float percentage;

	public AnimationCurve valueCurve = AnimationCurve.Linear(0, 0, 1, 1);
	public AnimationCurve minAlphaCurve = AnimationCurve.Linear(0, 0, 1, 1);
	public AnimationCurve widthCurve = AnimationCurve.Linear(0, 0, 1, 1);
	public bool animateMinAlpha;
	public bool animateWidth;

	private DissolveFadeController controller;
	void Start () {
		controller = GetComponent<DissolveFadeController>();
		// Turns off the controller's own looping animation so it cannot overwrite the value set
		// here.
		controller.animated = false;
	}

	void Update () {
		if(on){
			if(percentage < 1){
				percentage += Time.deltaTime/transitionDuration;
			}
		}
		else{
			if(percentage > 0){
				percentage -= Time.deltaTime/transitionDuration;
			}
		}
		// The result passes through the controller's curve a second time. With the defaults,
		// progress 0.5 gives 0.5 here and then 0.5 on the controller's -1 to 2 line.
		controller.SetValue(Mathf.Max(0,valueCurve.Evaluate(percentage)));
		if(animateMinAlpha){
			controller.minAlpha = Mathf.Max(0, minAlphaCurve.Evaluate(percentage));
		}
		if(animateWidth){
			controller.width = Mathf.Max(0, widthCurve.Evaluate(percentage));
		}
	}

	public void SetOn(bool on){
		this.on = on;
	}
}
