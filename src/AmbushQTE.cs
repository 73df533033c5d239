/*
 * Runs a timed click challenge on a prey: a spinning inner circle fades in, shrinks toward a goal
 * circle over a random delay, then opens a short strike window before collapsing. Awake spawns the
 * circle prefab under this object and Start launches the StrikeTime coroutine. Update records
 * clicks and writes a closeness intensity to PlayerAttributes each frame. Update and the coroutine
 * share the clicked, strike, afterStrike and succeeded flags: Update sets them from input, and
 * StrikeTime's loops stop once clicked is set and branch to FailVisual or SuccessVisual. Those
 * visuals end with Destroy(this), and OnDestroy turns succeeded into an AMBUSH_SUCCESS or
 * AMBUSH_FAIL option and removes the spawned circle.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine.SceneManagement;
using UnityEngine.SceneManagement;

public class AmbushQTE : MonoBehaviour
{
    private GameObject outercircle;
    private AmbushCircle innercircle;
    /// <summary>
    /// Base delay for the shrink phase; StrikeTime multiplies it by a random factor between
    /// delayTilStrike / randomDivider and delayTilStrike * randomMultiplier, then clamps the
    /// product to [minTime, maxTime].
    /// </summary>
    public float delayTilStrike = 1f;
    /// <summary>
    /// Length in seconds of the strike window, during which any click succeeds.
    /// </summary>
    public float timeToStrike = 0.5f;
    public float maxTime = 6f;
    public float minTime = 1f;
    public float randomMultiplier = 2.1f;
    public float randomDivider = 1.9f;

    /// <summary>
    /// Largest allowed difference between the inner and goal circle x scales for a click before the
    /// strike window to count as a success.
    /// </summary>
    public float threshold = 0.02f;
    private GameObject effectCam;
    private GameObject screenShake;
    /// <summary>
    /// True only during the strike window; Update treats every click in it as a success.
    /// </summary>
    public bool strike = false;
    public GameObject feedbackText;
    /// <summary>
    /// Cleared when the strike window opens and set again only after the final collapse and its one
    /// second wait.
    /// </summary>
    public bool beforeStrike = false;
    /// <summary>
    /// Set once the strike window closes; from then on the closeness test in Update can no longer
    /// succeed.
    /// </summary>
    public bool afterStrike = false;

    /// <summary>
    /// Set by either visual, or at the end of the timed-out sequence, for other code to poll.
    /// </summary>
    public bool completed = false;
    public bool succeeded = false;

    /// <summary>
    /// Latch between Update and StrikeTime: set by a click and checked by the shrink and strike
    /// loops so they can stop early.
    /// </summary>
    private bool clicked = false;


    void Awake()
    {
        completed = false;
        succeeded = false;
        PreyInformation pI = GetComponent<PreyInformation>();
        // The prefab is loaded from Resources and parented to this object, so it follows the prey
        // and is removed in OnDestroy; the inner circle stays hidden until StrikeTime shows it.
        outercircle = Instantiate(Resources.Load("Prey/AmbushCircle")) as GameObject;
        innercircle = outercircle.GetComponentInChildren<AmbushCircle>();
        innercircle.gameObject.SetActive(false);
        outercircle.transform.parent = transform;
        if (pI)
        {
            // Position is the prey's ambushOffset plus the local position of its oblivious object
            // scaled by this object's x scale; offset (1, 2), oblivious at (0.5, 0) and scale 2
            // give (2, 2, 0).
            outercircle.transform.localPosition = new Vector3(pI.ambushOffset.x, pI.ambushOffset.y) + GetComponent<PreyInformation>().oblivious.transform.localPosition * transform.localScale.x;
        }  
        else
        {
            // Without PreyInformation the circle keeps the prefab's position and the
            // AnimationQueue on the object tagged DrawerBase gets Exit(0.5f).
            GameObject.FindGameObjectWithTag("DrawerBase").GetComponent<AnimationQueue>().Exit(.5f);
        }
    }

    void Start()
    {
        StartCoroutine(StrikeTime());
    }

    void Update()
    {
        // Clicks are judged by phase: any click during the strike window succeeds, a click before
        // it succeeds only when the inner circle's x scale is within threshold of the goal
        // circle's, and all other clicks fail.
        if (Input.GetMouseButtonDown(0))
        {
            if (strike)
            {
                succeeded = true;
            }
            else if (Mathf.Abs(innercircle.transform.localScale.x - innercircle.goalCircle.transform.localScale.x) < threshold && !afterStrike)
            {
                succeeded = true;
            }
            else if (beforeStrike)
            {
                succeeded = false;
            }
            else
            {
                succeeded = false;
            }
            // Setting clicked ends the shrink or strike loop in StrikeTime on its next check;
            // during the final collapse it only changes succeeded.
            clicked = true;
        }

        float intensityBase = innercircle.intensityBase;
        // Intensity runs from intensityBase when the inner circle is at enteredSize (or farther
        // from finalSize) to 1 + intensityBase at finalSize, using x scales only; with entered 2,
        // final 1 and current 1.5 it is 1 − 0.5 / 1 + base = 0.5 + base.
        float intensity = 1 - Mathf.Clamp(Mathf.Abs(innercircle.transform.localScale.x - innercircle.finalSize.x), 0, innercircle.enteredSize.x - innercircle.finalSize.x) / (innercircle.enteredSize.x - innercircle.finalSize.x) + intensityBase;
        PlayerAttributes.Instance.SetAttribute("TEMP_AMBUSH_INTENSITY", intensity);
    }



    /// <summary>
    /// Drives the sequence in four phases: a one second fade-in, the jittering shrink over a random
    /// delay, the strike window, and a half second collapse followed by a one second wait. A click
    /// before the strike window closes hands off to FailVisual or SuccessVisual once the running
    /// loop checks it.
    /// </summary>
    private IEnumerator StrikeTime()
    {
        clicked = false;

        float time = 0.0f;
        SpriteRenderer tempSpriteRenderer = outercircle.GetComponent<SpriteRenderer>();
        SpriteRenderer goalSp = innercircle.goalCircle.GetComponent<SpriteRenderer>();


        // Starting alphas are kept so the fades scale them rather than going to full opacity.
        float goalAlpha = goalSp.material.color.a;
        float spotlightAlpha = tempSpriteRenderer.material.color.a;

        innercircle.gameObject.SetActive(true);
        GameObject goalCircle = innercircle.goalCircle;
        
        
        // Both circles are reset to zero rotation before spinning in opposite directions.
        goalCircle.transform.rotation = Quaternion.Euler(Vector3.zero);
        innercircle.transform.rotation = Quaternion.Euler(Vector3.zero);

        float rotationAmnt = innercircle.rotationOverEntry;
        float startAmt = innercircle.transform.eulerAngles.z;


        // With the defaults the random factor falls between about 0.53 and 2.1, so the clamp gives
        // a delay between 1 and 2.1 seconds.
        float delay = Mathf.Clamp(delayTilStrike * UnityEngine.Random.Range(delayTilStrike / randomDivider, delayTilStrike * randomMultiplier), minTime, maxTime);
        Debug.Log("Prey ambush delay: " + delay);

        float setPeriod = innercircle.initialRotationPeriod;
        // The spin period is lengthened so delay holds a whole number of turns: delay 1.5 and
        // period 0.4 give floor(3.75) = 3 turns of 0.5 seconds each.
        float goalPeriod = (delay) / (Mathf.Floor(delay/setPeriod));


        // When delay is shorter than one period the floor is 0 and the division gives infinity, so
        // the preset period is used instead.
        goalPeriod = goalPeriod > 0 && goalPeriod < Mathf.Infinity ? goalPeriod : setPeriod;
        float angularSpeed = 360.0f / (goalPeriod);

        // Fade-in over one second: alphas rise from zero to their starting values, the inner
        // circle grows from startSize to enteredSize and the spin ramps from 0 to full speed.
        while (time < 1.0f)
        {
            time += Time.deltaTime;
            tempSpriteRenderer.material.color = new Color(tempSpriteRenderer.material.color.r, tempSpriteRenderer.material.color.g, tempSpriteRenderer.material.color.b, spotlightAlpha * (time / 1.0f));
            goalSp.material.color = new Color(goalSp.material.color.r, goalSp.material.color.g, goalSp.material.color.b, goalAlpha * (time / 1.0f));
            innercircle.transform.localScale = Vector3.Lerp(innercircle.startSize, innercircle.enteredSize, time / 1.0f);
            angularSpeed = Mathf.Lerp(0.0f, 360.0f / (goalPeriod), time / 1.0f);
            innercircle.transform.Rotate(0.0f, 0.0f, angularSpeed * Time.deltaTime);
            goalCircle.transform.Rotate(0.0f, 0.0f, -angularSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        innercircle.transform.eulerAngles = new Vector3(0, 0, rotationAmnt);

        time = 0.0f;

        Vector3 startScale = innercircle.enteredSize;
        Vector3 endScale = innercircle.finalSize;

        // inbetween and inbetween2 are the two ends of the current jitter segment; startScale
        // moves between them each frame, so the shrink starts from a wandering scale rather than a
        // fixed enteredSize.
        Vector3 inbetween = startScale;
        Vector3 inbetween2 = startScale;
        float granularity = innercircle.changeGranularity;
        float lastCheck = 0.0f;

        // Jitter amplitude is the x distance from enteredSize to finalSize times weight; each new
        // target adds a random amount in [−offsetAmt/2, offsetAmt], weighted toward growth.
        float offsetAmt = (startScale.x - endScale.x) * innercircle.weight;

        float scale = 0.0f;

        while (time < delay && !clicked)
        {

            time += Time.deltaTime;
            // The scale follows time / delay, so it reaches finalSize when delay runs out whatever
            // the jitter.
            innercircle.transform.localScale = Vector3.Lerp(startScale, endScale, time / delay);

            startScale = Vector3.Lerp(inbetween, inbetween2, ((time - lastCheck)) / granularity);
            innercircle.transform.Rotate(0.0f, 0.0f, angularSpeed * Time.deltaTime);
            goalCircle.transform.Rotate(0.0f, 0.0f, -angularSpeed * Time.deltaTime);

            // Every granularity seconds a new jitter target is drawn, multiplied by (2 · time /
            // delay)^1.5; halfway through the delay that factor is 1, and at the end about 2.83.
            if (time > granularity + lastCheck)
            {
                scale = ((time / delay) * 2);
                lastCheck = time;
                inbetween = startScale;
                inbetween2 = innercircle.enteredSize + (Vector3.one * UnityEngine.Random.Range(-offsetAmt / 2f, offsetAmt)) * Mathf.Pow(scale, 1.5f);
            }
            yield return new WaitForEndOfFrame();
        }

        // A click during fade-in or shrink is judged now: a failed one shows FailVisual and a
        // successful one SuccessVisual, both ending the coroutine.
        if(clicked && !succeeded)
        {
            StartCoroutine(FailVisual());
            yield break;
        }
        else if(clicked)
        {
            StartCoroutine(SuccessVisual());
            yield break;
        }

        // On timeout the inner circle is aligned with the goal circle before the strike window.
        innercircle.transform.localScale = endScale;
        innercircle.transform.rotation = goalCircle.transform.rotation;


        beforeStrike = false;
        time = 0.0f;


        delay = timeToStrike;
        startScale = innercircle.finalSize;

        // The strike window colour depends on whether the player has the BREATH_OF_THE_VOID
        // ability.
        if (AbilityManager.Instance.HasAbility("BREATH_OF_THE_VOID"))
        {
            innercircle.GetComponent<SpriteRenderer>().color = Color.blue;
        }
        else
        {
            innercircle.GetComponent<SpriteRenderer>().color = Color.red;
        }

        // startScale and endScale now hold finalSize and zero for the collapse after the window.
        endScale = Vector3.zero;
        strike = true;

        rotationAmnt = innercircle.rotationOverExit;
        startAmt = innercircle.transform.eulerAngles.z;
       
        // Strike window: both circles turn together from the inner circle's current angle by
        // rotationOverExit over timeToStrike seconds.
        while (time < delay && !clicked)
        {


            innercircle.transform.eulerAngles = new Vector3(0.0f, 0.0f, startAmt + (Mathf.Lerp(0.0f, rotationAmnt, time / delay)));
            goalCircle.transform.eulerAngles = new Vector3(0.0f, 0.0f, startAmt + (Mathf.Lerp(0.0f, rotationAmnt, time / delay)));

            time += Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }

        if(clicked && succeeded)
        {
            StartCoroutine(SuccessVisual());
            yield break;
        }



        // No click came in the window: the circle turns white, strike ends and afterStrike blocks
        // further successes, while succeeded stays false.
        innercircle.GetComponent<SpriteRenderer>().color = Color.white;
        strike = false;
        afterStrike = true;
        time = 0.0f;
        delay = 0.5f;

        angularSpeed = innercircle.initialRotationPeriod * 360.0f;

        // Collapse over half a second: both circles shrink from finalSize to zero while the outer
        // circle fades out.
        while (time < delay)
        {

            time += Time.deltaTime;
            innercircle.transform.Rotate(0.0f, 0.0f, angularSpeed * Time.deltaTime);
            innercircle.goalCircle.transform.Rotate(0.0f, 0.0f, -angularSpeed * Time.deltaTime);

            innercircle.transform.localScale = Vector3.Lerp(startScale, endScale, time / delay);
            goalCircle.transform.localScale = Vector3.Lerp(startScale, endScale, time / delay);
            tempSpriteRenderer.material.color = new Color(tempSpriteRenderer.material.color.r, tempSpriteRenderer.material.color.g, tempSpriteRenderer.material.color.b, spotlightAlpha * (1 - (time / delay)));

            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(1.0f);


        // This path sets completed but does not destroy the component here.
        beforeStrike = true;
        completed = true;


    }

    /// <summary>
    /// Failure animation over 0.35 seconds: the inner circle grows back to startSize, the goal
    /// circle shrinks to zero and the outer circle fades; Destroy(this) then leads to OnDestroy,
    /// which reports AMBUSH_FAIL because succeeded is false.
    /// </summary>
    private IEnumerator FailVisual()
    {
        float time = 0.0f;

        float animTime = 0.35f;
        Vector3 startScale = innercircle.transform.localScale;
        Vector3 endScale = innercircle.startSize;
        Vector3 goalStart = innercircle.goalCircle.transform.localScale;


        SpriteRenderer tempSpriteRenderer = outercircle.GetComponent<SpriteRenderer>();
        float spotlightAlpha = tempSpriteRenderer.material.color.a;

        float angularSpeed = innercircle.initialRotationPeriod * 360.0f;


        while (time < animTime)
        {
            time += Time.deltaTime;
            innercircle.transform.Rotate(0.0f, 0.0f, angularSpeed * Time.deltaTime);
            innercircle.goalCircle.transform.Rotate(0.0f, 0.0f, -angularSpeed * Time.deltaTime);

            innercircle.transform.localScale = Vector3.Lerp(startScale, endScale, time / animTime);
            innercircle.goalCircle.transform.localScale = Vector3.Lerp(goalStart, Vector3.zero, time / animTime);
            tempSpriteRenderer.material.color = new Color(tempSpriteRenderer.material.color.r, tempSpriteRenderer.material.color.g, tempSpriteRenderer.material.color.b, spotlightAlpha * (1 - (time / animTime)));

            yield return new WaitForEndOfFrame();
        }

        completed = true;
        Destroy(this);
    }

    /// <summary>
    /// Success animation: completed is set first, a slash effect is spawned under this object, and
    /// the inner circle is snapped onto the goal circle's scale and rotation and tinted red; then
    /// both grow to startSize and spin together while the outer circle fades over 0.35 seconds.
    /// </summary>
    private IEnumerator SuccessVisual()
    {
        completed = true;

        float time = 0.0f;

        float animTime = 0.35f;

        GameObject slash = FXManager.Instance.StartEffect("slash_particle_kill", string.Empty, string.Empty);
        slash.transform.parent = transform;

        innercircle.transform.localScale = innercircle.goalCircle.transform.localScale;
        innercircle.GetComponent<SpriteRenderer>().material.color = Color.red;
        innercircle.transform.rotation = innercircle.goalCircle.transform.rotation;

        Vector3 startScale = innercircle.transform.localScale;
        Vector3 goalStart = innercircle.goalCircle.transform.localScale;

        Vector3 endScale = innercircle.startSize;


        SpriteRenderer tempSpriteRenderer = outercircle.GetComponent<SpriteRenderer>();
        float spotlightAlpha = tempSpriteRenderer.material.color.a;

        float angularSpeed = innercircle.initialRotationPeriod * 360.0f;


        while (time < animTime)
        {
            time += Time.deltaTime;
            innercircle.transform.Rotate(0.0f, 0.0f, angularSpeed * Time.deltaTime);
            innercircle.goalCircle.transform.Rotate(0.0f, 0.0f, angularSpeed * Time.deltaTime);

            innercircle.transform.localScale = Vector3.Lerp(startScale, endScale, time / animTime);
            innercircle.goalCircle.transform.localScale = Vector3.Lerp(goalStart, endScale, time / animTime);
            tempSpriteRenderer.material.color = new Color(tempSpriteRenderer.material.color.r, tempSpriteRenderer.material.color.g, tempSpriteRenderer.material.color.b, spotlightAlpha * (1 - (time / animTime)));

            yield return new WaitForEndOfFrame();
        }
        Destroy(this);
    }

    /// <summary>
    /// Reports the outcome held in succeeded when the component is destroyed, then removes the
    /// spawned circle hierarchy.
    /// </summary>
    public void OnDestroy()
    {
        if (succeeded)
        {
            EventChanger.Instance.ActivateOption("AMBUSH_SUCCESS");
        }
        else
        {
            EventChanger.Instance.ActivateOption("AMBUSH_FAIL");
        }

        Destroy(outercircle);
    }
}
