/*
 * Drives a full-screen overlay material through fades, shader dissolves, radial blur and
 * crossfades between scene objects. Transition clamps the overlay into bounds, turns on the click
 * blocker and starts the coroutine for the chosen type. Most effects set shader colour, texture
 * and float parameters, then yield to one of the shared loops FadeBoth, FadeIn, FadeOut or
 * DissolveEffectFade. Those loops advance the static timer t and update currentState, which other
 * code reads through GetTransitionState. The crossfades wait until GrabNewObjectFromEventChanger
 * has stored the new objects.
 */
using System.Collections;
using UnityEngine;

public class TransitionScreen : MonoBehaviour {
	public Material transition_material;
	public AnimationCurve fade_curve;
	public AnimationCurve linear_curve;
	public AnimationCurve burst_curve;
	public AnimationCurve blur_curve;
	public AnimationCurve slow_curve;
	public AnimationCurve whiteout_curve;
	public AnimationCurve vignette_curve;
	private enum FadeDirection {
		FadeIn,
		FadeOut,
		Both
	}

	public enum TransitionType {
		FadeIn,
		FadeOut,
		Fade,
		FadeWhite,
		FadeWhiteCircle,
		RadialBlur,
		WhiteOut,
		BlackOut,
		SlowFadeWhite,
		SlowFade,
		BlurredCrossFade,
		CrossFade
	}

	public TransitionType transition_type;
	/// <summary>
	/// Set in Awake, so the last instance to wake is the one other code reaches.
	/// </summary>
	public static TransitionScreen Instance;
	public GameObject clickBlocker;

	/// <summary>
	/// Static, so every fade coroutine on any instance resets and advances this same timer;
	/// FadeBoth, FadeIn, FadeOut and DissolveEffectFade each set it before their loop.
	/// </summary>
	private static float t = 0;
	/// <summary>
	/// Multiplies t when DissolveEffectFade samples the curve for _Level; WhiteOut and BlackOut
	/// raise it to 1.075 so _Level runs about 7.5% ahead of the loop's clock, then set it back to
	/// 1.
	/// </summary>
	private float levelSpeed = 1;
	/// <summary>
	/// Private and only set by its initializer, so _Edges samples the curve at the loop's own time.
	/// </summary>
	private float edgeSpeed = 1;
	public Texture2D fadeInCircle;
	public Texture2D fadeOutCircle;
	public Texture2D vignetteTexture;
	
	public enum TransitionState {
		BeforeFullFade,
		DuringFullFade,
		AfterFullFade,
		NoTransition
	}

	/// <summary>
	/// Transition and the crossfades set BeforeFullFade, the loops move it through DuringFullFade
	/// and AfterFullFade, and the loops' endings return it to NoTransition, except a FadeOut
	/// dissolve.
	/// </summary>
	private TransitionState currentState = TransitionState.NoTransition;

	/// <summary>
	/// Limits for the overlay's x and y, applied in Transition; z is left unchanged.
	/// </summary>
	public Vector2 upperBounds;
	public Vector2 lowerBounds;
	
	void Awake() {
		Instance = this;
		// Looked up once; Start, SetClickBlocker and every transition use it without a null check,
		// and FindGameObjectWithTag only finds active objects, so the tagged blocker must be
		// active when Awake runs.
		clickBlocker = GameObject.FindGameObjectWithTag("ClickBlocker");
		// Renderer.material gives this renderer its own material instance, so colour and shader
		// changes here don't alter the shared asset.
		transition_material = GetComponent<Renderer>().material;
	}

	void Start() {
		// Starts with the overlay fully opaque and clicks blocked, keeping the current RGB.
		transition_material.color = new Color(transition_material.color.r, transition_material.color.g, transition_material.color.b, 1);
		clickBlocker.SetActive(true);
	}

	public void SetClickBlocker(bool enabled) {
		clickBlocker.SetActive(enabled);
	}

	public void Transition(TransitionType typeReceived) {
		clickBlocker.SetActive(true);
		// Clamps x and y into lowerBounds..upperBounds; e.g. x = 12 with bounds 0 to 10 becomes
		// 10.
		transform.position = new Vector3(Mathf.Clamp(transform.position.x, lowerBounds.x, upperBounds.x), Mathf.Clamp(transform.position.y, lowerBounds.y, upperBounds.y), transform.position.z);
		currentState = TransitionState.BeforeFullFade;
		transition_type = typeReceived;
		// Each case starts a coroutine and returns at once; progress is only visible through
		// GetTransitionState.
		switch (transition_type) {
			case TransitionType.Fade:
				StartCoroutine(FadeBoth());
				break;
			case TransitionType.FadeIn:
				StartCoroutine(FadeIn());
				break;
			case TransitionType.FadeOut:
				StartCoroutine(FadeOut());
				break;
			case TransitionType.FadeWhite:
				StartCoroutine(FadeWhite());
				break;
			case TransitionType.SlowFadeWhite:
				StartCoroutine(SlowFadeWhite());
				break;
			case TransitionType.SlowFade:
				StartCoroutine(SlowFade());
				break;
			case TransitionType.FadeWhiteCircle:
				StartCoroutine(FadeWhiteCircle());
				break;
			case TransitionType.RadialBlur:
				StartCoroutine(BlurTransition());
				break;
			case TransitionType.WhiteOut:
				StartCoroutine(WhiteOut());
				break;
			case TransitionType.BlackOut:
				StartCoroutine(BlackOut());
				break;
			case TransitionType.BlurredCrossFade:
				StartCoroutine(BlurredCrossfade());
				break;
			case TransitionType.CrossFade:
				StartCoroutine(Crossfade());
				break;
		}
	}

	// the fade to a different scene effect
	IEnumerator FadeBoth(AnimationCurve curve = null) {
		// Resets the shared timer so the whole curve plays, from time 0 to its last key.
		t = 0;
		if (curve == null) {
			curve = fade_curve;
		}

		currentState = TransitionState.BeforeFullFade;

		while (t < curve[curve.length - 1].time) {
			// With keys 0→0, 0.5→1, 1→0 the state reads BeforeFullFade while rising,
			// DuringFullFade at 1 or more, and AfterFullFade once it falls below 1 again, since
			// the middle branch only keeps BeforeFullFade while full strength hasn't been reached.
			if (curve.Evaluate(t) >= 1) {
				currentState = TransitionState.DuringFullFade;
			} else if (curve.Evaluate(t) < 1 && currentState == TransitionState.BeforeFullFade) {
				currentState = TransitionState.BeforeFullFade;
			}
			else {
				currentState = TransitionState.AfterFullFade;
			}
			// Only alpha follows the curve; the colour set by the calling effect is kept.
			transition_material.color = new Color(transition_material.color.r, transition_material.color.g,
				transition_material.color.b, curve.Evaluate(t));
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		clickBlocker.SetActive(false);
		currentState = TransitionState.NoTransition;
	}

	IEnumerator BlurTransition() {
		// Started without waiting, so the blur ramp runs alongside the overlay fade below.
		StartCoroutine(BlurOut());
		// Transparent white, so blur_curve drives a white flash.
		transition_material.color = new Color(1, 1, 1, 0);
		yield return StartCoroutine(FadeBoth(blur_curve));

		// Back to transparent black so later fades, which only change alpha, start from black.
		transition_material.color = new Color(0, 0, 0, 0);
		RadialBlur.instance.SetOff();
	}

	IEnumerator WhiteOut() {
		// Lets _Level run ahead of the curve during the dissolve.
		levelSpeed = 1.075f;
		transition_material.color = new Color(1, 1, 1, 1);
		transition_material.SetColor("_Albedo", new Color(1, 1, 1, 1));
		transition_material.SetTexture("_NoiseTex", vignetteTexture);
		transition_material.SetFloat("_Edges", 1);
		transition_material.SetFloat("_Level", 1);
		// With FadeOut direction the dissolve stops at the first key of whiteout_curve that
		// reaches 1 and leaves the click blocker on; the FadeIn below releases it.
		yield return StartCoroutine(DissolveEffectFade(whiteout_curve, FadeDirection.FadeOut));

		// Clears the dissolve settings so the second stage is a plain alpha fade from opaque white
		// to clear.
		levelSpeed = 1;
		transition_material.color = new Color(1, 1, 1, 1);
		transition_material.SetColor("_Albedo", new Color(1, 1, 1, 1));
		transition_material.SetTexture("_NoiseTex", null);
		transition_material.SetFloat("_Edges", 0);
		transition_material.SetFloat("_Level", 0);
		yield return StartCoroutine(FadeIn(fade_curve));

		transition_material.color = new Color(0, 0, 0, 0);
		transition_material.SetColor("_Albedo", new Color(0, 0, 0, 0));
	}

	/// <summary>
	/// Same two stages as WhiteOut with black instead of white, also using whiteout_curve for the
	/// dissolve.
	/// </summary>
	IEnumerator BlackOut() {
		levelSpeed = 1.075f;
		transition_material.color = new Color(0, 0, 0, 1);
		transition_material.SetColor("_Albedo", new Color(0, 0, 0, 1));
		transition_material.SetTexture("_NoiseTex", vignetteTexture);
		transition_material.SetFloat("_Edges", 1);
		transition_material.SetFloat("_Level", 1);
		yield return StartCoroutine(DissolveEffectFade(whiteout_curve, FadeDirection.FadeOut));

		levelSpeed = 1;
		transition_material.color = new Color(0, 0, 0, 1);
		transition_material.SetColor("_Albedo", new Color(0, 0, 0, 1));
		transition_material.SetTexture("_NoiseTex", null);
		transition_material.SetFloat("_Edges", 0);
		transition_material.SetFloat("_Level", 0);
		yield return StartCoroutine(FadeIn(fade_curve));

		transition_material.color = new Color(0, 0, 0, 0);
		transition_material.SetColor("_Albedo", new Color(0, 0, 0, 0));
	}
	
	IEnumerator BlurOut() {
		float maxBlur = 10;
		float t_local = 0;
		// The ramp lasts as long as the time TransitionManager returns for RadialBlur.
		float time = TransitionManager.Instance.FindWhenToSwitchUI(TransitionType.RadialBlur);
		while (t_local < time) {
			// Blur grows with the square of progress: at half the duration it is 10 × 0.25 = 2.5,
			// at the end close to 10.
			RadialBlur.instance.Set(maxBlur * (t_local / time) * (t_local / time), 1);
			t_local += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		// Turned off when the ramp ends, even if the overlay fade is still running.
		RadialBlur.instance.SetOff();
	}

	IEnumerator FadeWhiteCircle() {
		transition_material.color = new Color(1, 1, 1, 0);
		transition_material.SetColor("_Albedo", new Color(1, 1, 1, 0));
		transition_material.SetTexture("_NoiseTex", fadeInCircle);
		// Starting edge width; DissolveEffectFade scales it toward 0 as the curve rises.
		transition_material.SetFloat("_Edges", 1.75f);
		transition_material.SetFloat("_Level", 1);
		// Both directions: plays all of burst_curve and releases the blocker at the end.
		yield return StartCoroutine(DissolveEffectFade(burst_curve, FadeDirection.Both));
		transition_material.SetFloat("_Edges", 0);
		// Leaves zero edges and the fade-out circle texture set for the next dissolve.
		transition_material.SetTexture("_NoiseTex", fadeOutCircle);
		transition_material.SetColor("_Albedo", new Color(0, 0, 0, 0));
		transition_material.color = new Color(0, 0, 0, 0);
	}

	IEnumerator FadeWhite() {
		transition_material.color = new Color(1, 1, 1, 0);
		transition_material.SetColor("_Albedo", new Color(1, 1, 1, 0));
		// Zero edges and level so the shader shows a plain alpha fade.
		transition_material.SetFloat("_Edges", 0);
		transition_material.SetFloat("_Level", 0);
		yield return StartCoroutine(FadeBoth());
		// Back to transparent black so a later Fade or FadeIn, which keep RGB, appear black.
		transition_material.SetColor("_Albedo", new Color(0, 0, 0, 0));
		transition_material.color = new Color(0, 0, 0, 0);
	}
	
	/// <summary>
	/// Same as FadeWhite but timed by slow_curve.
	/// </summary>
	IEnumerator SlowFadeWhite() {
		transition_material.color = new Color(1, 1, 1, 0);
		transition_material.SetColor("_Albedo", new Color(1, 1, 1, 0));
		transition_material.SetFloat("_Edges", 0);
		transition_material.SetFloat("_Level", 0);
		yield return StartCoroutine(FadeBoth(slow_curve));
		transition_material.SetColor("_Albedo", new Color(0, 0, 0, 0));
		transition_material.color = new Color(0, 0, 0, 0);
	}
	
	/// <summary>
	/// Keeps the material's current RGB; only alpha follows slow_curve.
	/// </summary>
	IEnumerator SlowFade() {
		yield return StartCoroutine(FadeBoth(slow_curve));
	}

	IEnumerator DissolveEffectFade(AnimationCurve curve = null, FadeDirection f = FadeDirection.Both) {
		if (curve == null) {
			curve = linear_curve;
		}
		t = 0;
		// Defaults to the last key; the direction checks below may start later or end earlier.
		float t_end = curve[curve.length - 1].time;
		// FadeIn starts at the last of the tied highest keys because the test is >=; e.g. keys
		// 0→0, 0.4→1, 0.6→1, 1→0 start t at 0.6.
		if (f == FadeDirection.FadeIn) {
			float v = 0;
			for (int i = 0; i < curve.length; i++) {
				if (curve[i].value >= v) {
					v = curve[i].value;
					t = curve[i].time;
				}
			}
		}
		else if (f == FadeDirection.FadeOut) {
			float v = 1;
			for (int i = 0; i < curve.length; i++) {
				if (curve[i].value >= v) {
					t_end = curve[i].time;
					break;
				}
			}
		}

		// Sets _Level to 1 and alpha to opaque before the loop; from here the loop drives only
		// _Level and _Edges.
		transition_material.SetFloat("_Level", 1);
		transition_material.color = new Color(transition_material.color.r, transition_material.color.g,
			transition_material.color.b, 1);
		// Read back so the caller's chosen edge width can be scaled down each frame.
		float startingEdge = transition_material.GetFloat("_Edges");

		while (t < t_end) {
			if (curve.Evaluate(t) >= 1) {
				currentState = TransitionState.DuringFullFade;
			} else if (curve.Evaluate(t) < 1 && currentState == TransitionState.BeforeFullFade) {
				currentState = TransitionState.BeforeFullFade;
			}
			else {
				currentState = TransitionState.AfterFullFade;
			}
			// _Level is 1 minus the curve, e.g. 0.3 gives 0.7; the sample time is clamped to
			// 0..t_end, so with levelSpeed above 1 the value holds at t_end once reached.
			transition_material.SetFloat("_Level", 1 - curve.Evaluate(Mathf.Clamp(t * levelSpeed, 0, t_end)));
			// Lerp(1, 0, c) equals 1 − c, so edges shrink from startingEdge to 0 as the curve
			// reaches 1; with 1.75 and c = 0.5 that is 0.875.
			transition_material.SetFloat("_Edges", startingEdge * Mathf.Lerp(1, 0, curve.Evaluate(Mathf.Clamp(t * edgeSpeed, 0, t_end))));
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		// A FadeOut dissolve leaves the blocker on and the state unchanged for the caller's next
		// stage.
		if (f != FadeDirection.FadeOut) {
			clickBlocker.SetActive(false);
			currentState = TransitionState.NoTransition;
		}
	}

	// just fade to clear
	IEnumerator FadeIn(AnimationCurve curve = null) {
		if (curve == null) {
			curve = fade_curve;
		}
		// Starts at the first key holding the highest value (strict >), so only the falling part
		// plays; if no key is above 0, t stays 0 and the whole curve plays.
		t = 0;
		float v = 0;
		for (int i = 0; i < curve.length; i++) {
			if (curve[i].value > v) {
				v = curve[i].value;
				t = curve[i].time;
			}
		}

		// No BeforeFullFade here: at or above 1 it is DuringFullFade, otherwise AfterFullFade.
		while (t < curve[curve.length - 1].time) {
			if (curve.Evaluate(t) >= 1) {
				currentState = TransitionState.DuringFullFade;
			}
			else {
				currentState = TransitionState.AfterFullFade;
			}
			transition_material.color = new Color(transition_material.color.r, transition_material.color.g,
				transition_material.color.b, curve.Evaluate(t));
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		clickBlocker.SetActive(false);
		currentState = TransitionState.NoTransition;
	}

	// just fade to black
	IEnumerator FadeOut(AnimationCurve curve = null) {
		if (curve == null) {
			curve = fade_curve;
		}

		t = 0;

		float v = 1;
		float endTime = 0;
		// Ends at the first key reaching 1, so only the rising part plays; if no key reaches 1,
		// endTime stays 0 and the loop is skipped.
		for (int i = 0; i < curve.length; i++) {
			if (curve[i].value >= v) {
				endTime = curve[i].time;
				break;
			}
		}

		while (t < endTime) {
			if (curve.Evaluate(t) >= 1) {
				currentState = TransitionState.DuringFullFade;
			}
			else {
				currentState = TransitionState.BeforeFullFade;
			}
			transition_material.color = new Color(transition_material.color.r, transition_material.color.g,
				transition_material.color.b, curve.Evaluate(t));
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		// The loop ends before the curve reaches 1, so the covered state is held for one frame.
		currentState = TransitionState.DuringFullFade;
		yield return new WaitForEndOfFrame();
		clickBlocker.SetActive(false);
		currentState = TransitionState.NoTransition;
	}

	public TransitionState GetTransitionState() {
		return currentState;
	}

	//Fade one image to the other
	IEnumerator Crossfade() {
		currentState = TransitionState.BeforeFullFade;
		// Whatever EventChanger holds when the crossfade starts is treated as the old content to
		// fade out.
		GameObject oldObject = EventChanger.Instance.prefab_to_load;
		GameObject oldBackground = EventChanger.Instance.image_to_load;
		// With nothing to fade out it falls back to a plain Fade, which then manages state and the
		// blocker.
		if (oldObject == null && oldBackground == null) {
			StartCoroutine(FadeBoth());
			yield break;
		}
		Renderer[] oldRenderers;
		// The background's renderers are used when both exist.
		if (oldBackground == null) {
			oldRenderers = oldObject.GetComponentsInChildren<Renderer>();
		}
		else {
			oldRenderers = oldBackground.GetComponentsInChildren<Renderer>();
		}

		float t_local = 0;
		float time = burst_curve[burst_curve.length - 1].time;	//End of the animation time
		// Keys 1 and 2 are read by index, so burst_curve needs at least three keys: key 1 marks
		// when the screen counts as covered, key 2 when old content is removed.
		float fadeEndTime = burst_curve[2].time;
		bool fadeOutOld = false;
		bool fadeInNew = false;
		
		bool waitingForNewStuff = true;

		while (t_local < time) {
			if (t_local > burst_curve[1].time && waitingForNewStuff) {
				currentState = TransitionState.DuringFullFade;
			}
			// New content shows up here once GrabNewObjectFromEventChanger has filled newObject or
			// newBackground.
			if (newObject != null || newBackground != null) {
				if (waitingForNewStuff) {
					currentState = TransitionState.AfterFullFade;
					waitingForNewStuff = false;
					// Waits one frame before reading each new renderer's alpha, then stores it and
					// sets the renderer to 0 to fade back up.
					yield return new WaitForEndOfFrame();
					newEndingAlpha = new float[newRenderers.Length];
					for (int j = 0; j < newEndingAlpha.Length; j++) {
						newEndingAlpha[j] = newRenderers[j].material.color.a;	//record where it should stop
						newRenderers[j].material.color = new Color(newRenderers[j].material.color.r,
							newRenderers[j].material.color.g, newRenderers[j].material.color.b, 0);	//Set to 0 for now
					}

					fadeOutOld = true;
					fadeInNew = true;
				}
			}

			// Each frame moves alpha 5% of the remaining way: from 1 it goes 0.95, 0.9025, about
			// 0.36 after 20 frames, so the rate depends on frame count, not time.
			if (fadeOutOld && t_local < fadeEndTime) {
				foreach (Renderer t in oldRenderers) {
					t.material.color = new Color(t.material.color.r, t.material.color.g, t.material.color.b,
						Mathf.Lerp(t.material.color.a, 0, 0.05f));
				}
			}

			if (fadeInNew) {
				for (int i = 0; i < newRenderers.Length; i++) {
					Renderer r = newRenderers[i];
					r.material.color = new Color(r.material.color.r, r.material.color.g, r.material.color.b,
						Mathf.Lerp(r.material.color.a, newEndingAlpha[i], 0.05f));
				}
			}

			// From this point on, the old objects are destroyed and both fades stop. The new
			// renderers are set to their recorded alpha.
			if (t_local >= fadeEndTime) {
				DestroyImmediate(oldObject);
				DestroyImmediate(oldBackground);
				fadeOutOld = false;
				// If new content arrives after fadeEndTime it is zeroed and restored in the same
				// frame, so it appears at once.
				if (fadeInNew) {
					ShowNewAtRecordedAlpha();
				}
				fadeInNew = false;
			}

			t_local += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		// Runs even if no new content arrived; clearing newObject and newBackground makes the next
		// crossfade wait for a fresh GrabNewObjectFromEventChanger call.
		DestroyImmediate(oldObject);
		DestroyImmediate(oldBackground);
		newObject = null;
		newBackground = null;
		
		currentState = TransitionState.NoTransition;
		clickBlocker.SetActive(false);
	}

	/// <summary>
	/// Same steps as Crossfade, plus a radial blur while waiting for new content.
	/// </summary>
	IEnumerator BlurredCrossfade() {
		currentState = TransitionState.BeforeFullFade;
		GameObject oldObject = EventChanger.Instance.prefab_to_load;
		GameObject oldBackground = EventChanger.Instance.image_to_load;
		if (oldObject == null && oldBackground == null) {
			StartCoroutine(FadeBoth());
			yield break;
		}
		Renderer[] oldRenderers;
		if (oldBackground == null) {
			oldRenderers = oldObject.GetComponentsInChildren<Renderer>();
		}
		else {
			oldRenderers = oldBackground.GetComponentsInChildren<Renderer>();
		}

		float t_local = 0;
		float time = burst_curve[burst_curve.length - 1].time;	//End of the animation time
		float maxBlur = 10;
		float fadeEndTime = burst_curve[2].time;
		bool fadeOutOld = false;
		bool fadeInNew = false;
		
		bool waitingForNewStuff = true;

		while (t_local < time) {
			if (waitingForNewStuff) {
				// Blur is 10 × burst_curve(t) until new content arrives, e.g. 0.5 gives 5; after
				// that it is set to 0 every frame.
				RadialBlur.instance.Set(maxBlur * burst_curve.Evaluate(t_local), 1);
			}
			else {
				RadialBlur.instance.Set(0, 0);
			}

			if (t_local > burst_curve[1].time && waitingForNewStuff) {
				currentState = TransitionState.DuringFullFade;
			}
			
			if (newObject != null || newBackground != null) {
				if (waitingForNewStuff) {
					currentState = TransitionState.AfterFullFade;
					waitingForNewStuff = false;
					yield return new WaitForEndOfFrame();
					newEndingAlpha = new float[newRenderers.Length];
					for (int i = 0; i < newEndingAlpha.Length; i++) {
						newEndingAlpha[i] = newRenderers[i].material.color.a;	//record where it should stop
						newRenderers[i].material.color = new Color(newRenderers[i].material.color.r,
							newRenderers[i].material.color.g, newRenderers[i].material.color.b, 0);	//Set to 0 for now
					}

					fadeOutOld = true;
					fadeInNew = true;
				}
			}

			if (fadeOutOld && t_local < fadeEndTime) {
				foreach (Renderer t in oldRenderers) {
					t.material.color = new Color(t.material.color.r, t.material.color.g, t.material.color.b,
						Mathf.Lerp(t.material.color.a, 0, 0.05f));
				}
			}

			if (fadeInNew) {
				for (int i = 0; i < newRenderers.Length; i++) {
					Renderer r = newRenderers[i];
					r.material.color = new Color(r.material.color.r, r.material.color.g, r.material.color.b,
						Mathf.Lerp(r.material.color.a, newEndingAlpha[i], 0.05f));
				}
			}

			if (t_local >= fadeEndTime) {
				DestroyImmediate(oldObject);
				DestroyImmediate(oldBackground);
				fadeOutOld = false;
				if (fadeInNew) {
					ShowNewAtRecordedAlpha();
				}
				fadeInNew = false;
			}

			t_local += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		DestroyImmediate(oldObject);
		DestroyImmediate(oldBackground);
		newObject = null;
		newBackground = null;
		
		currentState = TransitionState.NoTransition;
		clickBlocker.SetActive(false);
	}

	/// <summary>
	/// Filled by GrabNewObjectFromEventChanger and used by the crossfades; newEndingAlpha is
	/// rebuilt when new content is detected and matches newRenderers index for index.
	/// </summary>
	private GameObject newObject = null;
	private GameObject newBackground = null;
	Renderer[] newRenderers;
	float[] newEndingAlpha;

	// Ends a fade-in where it should stop: each new renderer at the alpha recorded for it.
	void ShowNewAtRecordedAlpha() {
		for (int i = 0; i < newRenderers.Length; i++) {
			Renderer r = newRenderers[i];
			r.material.color = new Color(r.material.color.r, r.material.color.g, r.material.color.b, newEndingAlpha[i]);
		}
	}

	/// <summary>
	/// The object takes precedence over the background here, the reverse of the old-renderer
	/// choice; if both are null, newRenderers keeps its previous array and a running crossfade
	/// keeps waiting.
	/// </summary>
	public void GrabNewObjectFromEventChanger() {
		newObject = EventChanger.Instance.prefab_to_load;
		newBackground = EventChanger.Instance.image_to_load;
		if (newObject != null) {
			newRenderers = newObject.GetComponentsInChildren<Renderer>();
		}
		else if (newBackground != null) {
			newRenderers = newBackground.GetComponentsInChildren<Renderer>();
		}
	}
}
