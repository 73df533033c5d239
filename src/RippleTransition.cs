/*
 * Animates a RippleController by sampling curves at a progress value, percentage, each frame. In
 * loop mode progress wraps from 1 to 0 while on and stops moving while off. Otherwise it climbs to
 * 1 while on and runs back to 0 while off, so turning it off plays the change in reverse. Only the
 * groups whose animate flag is set are written to the controller. SetOn switches between these
 * states.
 */
using UnityEngine;

[RequireComponent (typeof (RippleController))]
public class RippleTransition : MonoBehaviour {

	public bool loop = true; //if the animation should loop
	public float duration = 1; // how long a full cycle takes

	public bool on; // if the ripple is happening

	private float percentage; // the percentage of the animation completion

	[Header ("Basic")]
	public AnimationCurve height = AnimationCurve.Linear(0, 0, 1, 0);
	public bool animateHeight;
	public AnimationCurve rippleDensity = AnimationCurve.Linear(0, 0, 1, 0);
	public bool animateDensity;

	[Header ("Time")]
	public AnimationCurve timeOffset = AnimationCurve.Linear(0, 0, 1, 0);
	public bool animateOffset;
	public AnimationCurve speed = AnimationCurve.Linear(0, 0, 1, 0);
	public bool animateSpeed;

	[Header ("Turbulence")]
	public AnimationCurve turbulence = AnimationCurve.Linear(0, 0, 1, 0);
	public AnimationCurve turbulenceStrength = AnimationCurve.Linear(0, 0, 1, 0);
	public bool animateTurbulence;

	[Header ("Ripple Bounds")]
	public AnimationCurve rippleInnerBounds = AnimationCurve.Linear(0, 0, 1, 0);
	public AnimationCurve rippleOuterBounds = AnimationCurve.Linear(0, 0, 1, 0);
	public AnimationCurve rippleSoftEdgeInner = AnimationCurve.Linear(0, 0, 1, 0);
	public AnimationCurve rippleSoftEdgeOuter = AnimationCurve.Linear(0, 0, 1, 0);
	public bool animateRipple;

	[Header ("Fade Bounds")]
	public AnimationCurve fadeInnerBounds = AnimationCurve.Linear(0, 0, 1, 0);
	public AnimationCurve fadeOuterBounds = AnimationCurve.Linear(0, 0, 1, 0);
	public AnimationCurve fadeSoftEdgeInner = AnimationCurve.Linear(0, 0, 1, 0);
	public AnimationCurve fadeSoftEdgeOuter = AnimationCurve.Linear(0, 0, 1, 0);
	public bool animateFade;

	private RippleController controller; // controller on script

	void Start () {
		controller = GetComponent<RippleController> ();
	}

	void Update () {
		if (on) {
			if (loop) {
				// Example: duration 2 and deltaTime 0.5 add 0.25, so 0.9 becomes 1.15 % 1 = 0.15.
				percentage = (percentage + Time.deltaTime / duration) % 1;
			} else {
				percentage = Mathf.Min (1, percentage + Time.deltaTime / duration);
			}
		} else {
			if (loop) {
				// Returning before any writes keeps both the controller's values and the position
				// in the cycle, so turning it back on resumes from there.
				return;
			} else {
				// Runs the progress back toward 0 at the same rate it rose.
				percentage = Mathf.Max (0, percentage - Time.deltaTime / duration);
			}
		}

		if (animateHeight) {
			controller.height = height.Evaluate (percentage);
		}

		if (animateDensity) {
			controller.rippleDensity = rippleDensity.Evaluate (percentage);
		}

		if (animateOffset) {
			controller.timeOffset = timeOffset.Evaluate (percentage);
		}

		if (animateSpeed) {
			// Writing speed changes how fast the controller's own time accumulates, not the time
			// itself.
			controller.speed = speed.Evaluate (percentage);
		}

		if (animateTurbulence) {
			// These values are not floored, because the controller floors turbulence only in
			// Start.
			controller.turbulence = turbulence.Evaluate (percentage);
			controller.turbulenceStrength = turbulenceStrength.Evaluate (percentage);
		}

		if (animateRipple) {
			controller.rippleInnerBounds = rippleInnerBounds.Evaluate (percentage);
			controller.rippleOuterBounds = rippleOuterBounds.Evaluate (percentage);
			controller.rippleSoftEdgeInner = rippleSoftEdgeInner.Evaluate (percentage);
			controller.rippleSoftEdgeOuter = rippleSoftEdgeOuter.Evaluate (percentage);
		}

		if (animateFade) {
			controller.fadeInnerBounds = fadeInnerBounds.Evaluate (percentage);
			controller.fadeOuterBounds = fadeOuterBounds.Evaluate (percentage);
			controller.fadeSoftEdgeInner = fadeSoftEdgeInner.Evaluate (percentage);
			controller.fadeSoftEdgeOuter = fadeSoftEdgeOuter.Evaluate (percentage);
		}
	}

	/// <summary>
	/// Public so that event callbacks can switch the transition on or off.
	/// </summary>
	public void SetOn (bool on) {
		this.on = on;
	}
}
