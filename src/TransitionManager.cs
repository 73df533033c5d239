/*
 * Coordinates switching between screens. Transition requests are serialized through the
 * transitioning flag: a coroutine waits for pending FX and for TransitionScreen to reach its
 * full-fade state, then InstantiateEvent swaps the UI and asks EventChanger for the new event, and
 * the flag clears once the screen reports no transition. The camera's orthographic size and
 * position are cached in Awake and restored on every swap. Other scripts reach it through the
 * static Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransitionManager : MonoBehaviour {

    public GameObject event_ui;
    
    public bool wasPreviouslyIFEvent;

    //singleton for the Transition Manager
    public static TransitionManager Instance;

    public Camera main_cam;

    public float cached_zoom;
    public Vector3 cached_center;

    public void Awake() {

        // Each Awake overwrites the static reference, so the last instance awakened wins.
        Instance = this;

        transitioning = false;

        event_ui = GameObject.FindGameObjectWithTag("EventUI");

        main_cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        // These values are the baseline InstantiateEvent restores, so any zoom or pan applied
        // during an event is undone on the next swap.
        cached_zoom = main_cam.orthographicSize;
        cached_center = main_cam.transform.position;
    }

    // Start is called before the first frame update
    void Start() {
        
    }

    public bool transitioning;

    public void Transition(string transition_to, bool hasTransitionEffect, TransitionScreen.TransitionType transition_type) {

        // A request arriving mid-transition is handled by phase: before the full fade it is
        // dropped, during the full fade the content is swapped at once, and otherwise it is queued
        // behind the current one.
        if(transitioning) {

            //check the current state
            TransitionScreen.TransitionState state = TransitionScreen.Instance.GetTransitionState();

            if(state == TransitionScreen.TransitionState.BeforeFullFade) {
                return;
            } else if(state == TransitionScreen.TransitionState.DuringFullFade) {
                InstantiateEvent(transition_to, transition_type);
            } else {
                //This clause is just in case we don't want to use the fade/full_fade/etc delay
                StartCoroutine(TransitionDelay(transition_to, hasTransitionEffect, transition_type));
            }
        }else {
            // Stops every coroutine on this component, including any request still waiting in
            // TransitionDelay, so only this one proceeds.
            StopAllCoroutines();
            StartCoroutine(TransitionDelay(transition_to, hasTransitionEffect, transition_type));
        }
    }

    /// <summary>
    /// Returns the curve time at which the UI should switch for a transition type, usually half the
    /// last key's time of that type's curve; a fade_curve ending at 1.0 gives 0.5. FadeIn returns
    /// 0, FadeOut the full length, the two cross-fade types the second burst_curve key, and any
    /// other type 0.
    /// </summary>
    public float FindWhenToSwitchUI(TransitionScreen.TransitionType transition_type) {

        if(transition_type == TransitionScreen.TransitionType.Fade) {
            return TransitionScreen.Instance.fade_curve[TransitionScreen.Instance.fade_curve.length-1].time/2f;
        } else if(transition_type == TransitionScreen.TransitionType.FadeIn) {
            return 0f;
        } else if(transition_type == TransitionScreen.TransitionType.FadeOut) {
            return TransitionScreen.Instance.fade_curve[TransitionScreen.Instance.fade_curve.length - 1].time;
        } else if(transition_type == TransitionScreen.TransitionType.FadeWhite) {
            return TransitionScreen.Instance.fade_curve[TransitionScreen.Instance.fade_curve.length - 1].time / 2f;
        } else if(transition_type == TransitionScreen.TransitionType.FadeWhiteCircle) {
            return TransitionScreen.Instance.burst_curve[TransitionScreen.Instance.burst_curve.length - 1].time / 2f;
        } else if(transition_type == TransitionScreen.TransitionType.RadialBlur) {
            return TransitionScreen.Instance.blur_curve[TransitionScreen.Instance.blur_curve.length - 1].time / 2f;
        } else if(transition_type == TransitionScreen.TransitionType.WhiteOut) {
            return TransitionScreen.Instance.whiteout_curve[TransitionScreen.Instance.whiteout_curve.length - 1].time / 2f;
        } else if(transition_type == TransitionScreen.TransitionType.BlackOut) {
            return TransitionScreen.Instance.whiteout_curve[TransitionScreen.Instance.whiteout_curve.length - 1].time / 2f;
        } else if(transition_type == TransitionScreen.TransitionType.SlowFadeWhite) {
            return TransitionScreen.Instance.slow_curve[TransitionScreen.Instance.slow_curve.length - 1].time / 2f;
        } else if(transition_type == TransitionScreen.TransitionType.SlowFade) {
            return TransitionScreen.Instance.slow_curve[TransitionScreen.Instance.slow_curve.length - 1].time / 2f;
        } else if(transition_type == TransitionScreen.TransitionType.BlurredCrossFade) {
            return TransitionScreen.Instance.burst_curve[1].time;
        }
        else if(transition_type == TransitionScreen.TransitionType.CrossFade) {
            return TransitionScreen.Instance.burst_curve[1].time;
        }

        return 0f;
    } 

    IEnumerator TransitionDelay(string transition_to, bool hasTransitionEffect, TransitionScreen.TransitionType transition_type, float extra_transition=0f) {
        //wait for FX to finish
        yield return new WaitForEndOfFrame();

        // Queued requests block here until the running transition clears the flag, then claim it.
        yield return new WaitUntil(() => !transitioning);

        transitioning = true;


        if(FXManager.Instance != null)
        while(!FXManager.Instance.effects_completed) {
            TransitionScreen.Instance.clickBlocker.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        if(hasTransitionEffect) {
            TransitionScreen.Instance.Transition(transition_type);

            // The content swap waits until the screen is fully covered; without an effect it
            // happens immediately.
            yield return new WaitUntil(() => CheckIfFullFade());
        }
        //do the transitioin, and also call the method to set the new UI

        InstantiateEvent(transition_to, transition_type);

        // The flag stays set until the screen reports NoTransition, and clearing it releases
        // queued requests.
        yield return new WaitUntil(() => CheckIfTransitionComplete());
        transitioning = false;
    }

    public void InstantiateEvent(string transition_to, TransitionScreen.TransitionType transition_type) {
        //revert to old cam settings
        main_cam.orthographicSize = cached_zoom;
        main_cam.transform.position = cached_center;


        // Only the exact string "event" shows the event UI; any other value, including null, hides
        // it.
        if(transition_to == "event") {
            event_ui.SetActive(true);
            wasPreviouslyIFEvent = true;
        } else {
            event_ui.SetActive(false);
            wasPreviouslyIFEvent = false;
        }


        bool disable_crossfade = false;

        // For BlurredCrossFade and CrossFade, EventChanger is passed false and TransitionScreen
        // then takes the new object from EventChanger.
        if(transition_type == TransitionScreen.TransitionType.BlurredCrossFade) {
            disable_crossfade = true;
        }

        if(transition_type == TransitionScreen.TransitionType.CrossFade) {
            disable_crossfade = true;
        }

        EventChanger.Instance.InstantiateEvent(!disable_crossfade);

        if(disable_crossfade) {
            TransitionScreen.Instance.GrabNewObjectFromEventChanger();
        }


    }
    

    public bool CheckIfFullFade() {
        return TransitionScreen.Instance.GetTransitionState() == TransitionScreen.TransitionState.DuringFullFade;
        
    }
    
    public bool CheckIfTransitionComplete() {
        return TransitionScreen.Instance.GetTransitionState() == TransitionScreen.TransitionState.NoTransition;
    }
}
