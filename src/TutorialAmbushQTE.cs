/*
 * Runs a click-timing minigame. An inner circle spins in and shrinks toward a goal circle, and the
 * player must click when their scales match or during the short red window that follows. Update
 * turns each click into the succeeded and clicked flags, publishes a tension value to
 * TEMP_AMBUSH_INTENSITY, and starts StrikeTime once watchAttribute equals watchValue. StrikeTime
 * reads those flags between its animation phases and hands off to SuccessVisual or FailVisual. A
 * failed click and a timeout both restart StrikeTime after a pause, while success reports
 * TUTORIAL_AMBUSH_SUCCESS.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using FMODUnity;

public class TutorialAmbushQTE : MonoBehaviour
{
    public GameObject infoTextObject;
    private TextMeshPro infoText;

    public string watchAttribute;
    public float watchValue;

    private GameObject outercircle;
    private AmbushCircle innercircle;


    private GameObject effectCam;
    private GameObject screenShake;
    /// <summary>
    /// True only while the red "Now!" window is open; any click during it counts as a success.
    /// </summary>
    public bool strike;
    public GameObject feedbackText;

    public float delayTilStrike = 2;
    public float timeToStrike = 0.5f;
    /// <summary>
    /// The largest difference in x scale between the inner and goal circles that still counts as
    /// aligned.
    /// </summary>
    public float threshold = 0.02f;

    public bool beforeStrike;
    public bool completed;
    public bool succeeded;
    /// <summary>
    /// Set by every click in Update. StrikeTime reads it to end a phase early and clears it at the
    /// start of each round, so clicks made between rounds are discarded.
    /// </summary>
    private bool clicked;

    /// <summary>
    /// Once this is true, Update stops checking watchAttribute. It is set only after a DrawerBase
    /// carrying an AnimationQueue has been found.
    /// </summary>
    private bool ambushStarted;
    private float spotlightAlpha;

    public UnityEvent onActivate;

    [Header("FMOD Audio Integration")]
    [Tooltip("FMOD emitter for QTE slash")]
    public StudioEventEmitter slasher;
    [Tooltip("FMOD emitter for QTE heartbeat")]
    public StudioEventEmitter heartbeat;

    void Awake()
    {
        
        completed = false;
        succeeded = false;

        // The circle prefab is loaded and parented under this object, and OnDestroy destroys it
        // together with this component.
        outercircle = Instantiate(Resources.Load("Prey/AmbushCircle")) as GameObject;
        innercircle = outercircle.GetComponentInChildren<AmbushCircle>();
        innercircle.gameObject.SetActive(false);
        innercircle.goalCircle.gameObject.SetActive(false);

        // The spotlight's alpha as built: each round fades in to it, after a failed round faded it out.
        spotlightAlpha = outercircle.GetComponent<SpriteRenderer>().material.color.a;

        outercircle.transform.parent = transform;
        outercircle.transform.localPosition = Vector3.zero;

        infoText = infoTextObject.GetComponent<TextMeshPro>();
        infoTextObject.SetActive(false);
        
            
    }

    void Start()
    {
        ambushStarted = false;
       
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // The checks run in order: a click during the red window wins, then a click with the
            // scales within threshold wins, and every other click fails. For example, an inner x
            // of 1.01 against a goal x of 1.0 differs by 0.01, which is under 0.02, so the click
            // succeeds.
            if (strike)
            {
                succeeded = true;
            }
            else if (Mathf.Abs(innercircle.transform.localScale.x - innercircle.goalCircle.transform.localScale.x) < threshold)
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
            clicked = true;
        }

        float min = innercircle.intensityBase;
        //tension lower bound plus (1 - how much the enemy is overlapping the circle, clamped from closest point of normal state to farthest point of alert state) remapped to the difference between the tension range
        float intensity = 1 - Mathf.Clamp(Mathf.Abs(innercircle.transform.localScale.x - innercircle.finalSize.x), 0, innercircle.enteredSize.x - innercircle.finalSize.x) / (innercircle.enteredSize.x - innercircle.finalSize.x) + min;

        PlayerAttributes.Instance.SetAttribute("TEMP_AMBUSH_INTENSITY", intensity);

        if (!ambushStarted)
        {
            if (PlayerAttributes.Instance.GetAttribute(watchAttribute) == watchValue)
            {
                // Clearing the attribute keeps this branch from starting a second StrikeTime on
                // the next frame, even when no drawer is found and ambushStarted stays false.
                PlayerAttributes.Instance.SetAttribute(watchAttribute, 0);
                StartCoroutine(StrikeTime());

                GameObject drawer = GameObject.FindGameObjectWithTag("DrawerBase");
                if (drawer == null) { return; }

                AnimationQueue aq = drawer.GetComponent<AnimationQueue>();
                if (aq == null) { return; }

                aq.ForceExit(0.5f);
                ambushStarted = true;
            }
        }

        
    }

    IEnumerator StrikeTime()
    {
        onActivate.Invoke();
        infoTextObject.SetActive(true);
        infoText.text = "Click when the circles align.";
        clicked = false;

        heartbeat.Play();

        float time = 0;

        SpriteRenderer tempSpriteRenderer = outercircle.GetComponent<SpriteRenderer>();
        SpriteRenderer goalSp = innercircle.goalCircle.GetComponent<SpriteRenderer>();

        float goalAlpha = goalSp.material.color.a;
        innercircle.gameObject.SetActive(true);
        GameObject goalCircle = innercircle.goalCircle;
        goalCircle.transform.localScale = innercircle.finalSize;
        goalCircle.SetActive(true);
        goalCircle.transform.rotation = Quaternion.Euler(Vector3.zero);
        
        innercircle.transform.rotation = Quaternion.Euler(Vector3.zero);
        float rotationAmnt = innercircle.rotationOverEntry;
        float startAmt = innercircle.transform.eulerAngles.z;

        float delay = delayTilStrike * Random.Range(delayTilStrike / 2,delayTilStrike * 2);
        delay = 1.9f;

        float setPeriod = innercircle.initialRotationPeriod;
        // Divides the shrink delay into a whole number of turns, floor(delay / setPeriod), so the
        // circles finish exact rotations during it. Example: a delay of 1.9 and a setPeriod of 0.5
        // give floor(3.8) = 3 turns, a goalPeriod of 0.633 and about 568 degrees per second.
        float goalPeriod = delay / Mathf.Floor(delay / setPeriod);
        // When setPeriod exceeds delay, the floor is 0 and the division gives infinity, so the
        // configured period is used instead. A NaN result also falls back here.
        goalPeriod = goalPeriod > 0 && goalPeriod < Mathf.Infinity ? goalPeriod : setPeriod;
        float angularSpeed = 360 / goalPeriod;
        
        //scaling intro, start of game
        while (time < 1)
        {
            time += Time.deltaTime;
            tempSpriteRenderer.material.color = new Color(tempSpriteRenderer.material.color.r, tempSpriteRenderer.material.color.g, tempSpriteRenderer.material.color.b, spotlightAlpha * (time / 1));
            goalSp.material.color = new Color(goalSp.material.color.r, goalSp.material.color.g, goalSp.material.color.b, goalAlpha * (time / 1));

            // Over one second the spotlight and the goal circle fade in, the inner circle grows
            // from startSize to enteredSize, and the spin speeds up from 0 to its full angular
            // speed.
            innercircle.transform.localScale = Vector3.Lerp(innercircle.startSize, innercircle.enteredSize, time / 1);
            angularSpeed = Mathf.Lerp(0, 360 / goalPeriod, time / 1);

            innercircle.transform.Rotate(0, 0, angularSpeed * Time.deltaTime);
            goalCircle.transform.Rotate(0, 0, -angularSpeed * Time.deltaTime);

            yield return new WaitForEndOfFrame();
        }

        innercircle.transform.eulerAngles = new Vector3(0, 0, rotationAmnt);

        time = 0;

        Vector3 startScale = innercircle.enteredSize;
        Vector3 endScale = innercircle.finalSize;
        Vector3 inbetween = startScale;
        Vector3 inbetween2 = startScale;

        float granularity = innercircle.changeGranularity;
        float lastCheck = 0;

        // Each jitter target adds a random amount between -offsetAmt/2 and offsetAmt to every axis
        // of enteredSize. That amount is scaled by (2t/delay)^1.5, so the shaking grows as the
        // phase goes on.
        float offsetAmt = (startScale.x - endScale.x) * innercircle.weight;
        float scale = 0;
        //shaking phase
        while (time < delay && !clicked)
        {
            time += Time.deltaTime;
            // startScale is rewritten every frame to a point drifting between jitter targets, so
            // the scale lerps from a shaking start toward endScale. The lerp weight reaches 1 at
            // time = delay, so the circle still lands exactly on finalSize.
            innercircle.transform.localScale = Vector3.Lerp(startScale, endScale, time / delay);
            startScale = Vector3.Lerp(inbetween, inbetween2, (time - lastCheck) / granularity);

            innercircle.transform.Rotate(0, 0, angularSpeed * Time.deltaTime);
            goalCircle.transform.Rotate(0, 0, -angularSpeed * Time.deltaTime);

            // A new jitter target is drawn every granularity seconds. The current jittered start
            // becomes the origin of the next segment, so the motion stays continuous.
            if (time > granularity + lastCheck)
            {
                scale = (time / delay) * 2;
                lastCheck = time;
                inbetween = startScale;
                inbetween2 = innercircle.enteredSize + Vector3.one * Random.Range(-offsetAmt / 2, offsetAmt) * Mathf.Pow(scale, 1.5F);
            }
            yield return new WaitForEndOfFrame();
        }
        // A click during the shrink ends the phase early. If the scales were outside threshold, it
        // fails as too soon; otherwise it succeeds.
        if (clicked && !succeeded)
        {
            
            infoText.text = "Too soon...";
            StartCoroutine(FailVisual());
            heartbeat.Stop();
            yield break;
        }
        else if (clicked)
        {
            StartCoroutine(SuccessVisual());
            heartbeat.Stop();
            yield break;
        }

        // No click came in time, so the circles are aligned exactly and the red window opens.
        innercircle.transform.localScale = endScale;
        innercircle.transform.rotation = goalCircle.transform.rotation;
        beforeStrike = false;

        time = 0;
        delay = 1;

        startScale = innercircle.finalSize;
        innercircle.GetComponent<SpriteRenderer>().color = Color.red;
        endScale = Vector3.zero;

        strike = true;
        rotationAmnt = innercircle.rotationOverExit;
        startAmt = innercircle.transform.eulerAngles.z;

        infoText.text = "Now!";

        // For one second both circles turn together by rotationOverExit degrees, and a click
        // during this window always succeeds through strike.
        while (time < delay && !clicked)
        {
            innercircle.transform.eulerAngles = new Vector3(0, 0, startAmt + Mathf.Lerp(0, rotationAmnt, time / delay));
            goalCircle.transform.eulerAngles = new Vector3(0, 0, startAmt + Mathf.Lerp(0, rotationAmnt, time / delay));
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        if (clicked && succeeded)
        {
            StartCoroutine(SuccessVisual());
            heartbeat.Stop();
            yield break;
        }
        infoText.text = "Too late...";
        innercircle.GetComponent<SpriteRenderer>().color = Color.white;
        strike = false;

        time = 0;
        delay = 0.5f;

        angularSpeed = innercircle.initialRotationPeriod * 360;
        //bleeding phase
        while (time < delay)
        {
            time += Time.deltaTime;

            innercircle.transform.Rotate(0, 0, angularSpeed * Time.deltaTime);
            innercircle.goalCircle.transform.Rotate(0, 0, -angularSpeed * Time.deltaTime);

            // Both circles shrink from finalSize to zero over half a second while the spotlight
            // fades to transparent.
            innercircle.transform.localScale = Vector3.Lerp(startScale, endScale, time / delay);
            goalCircle.transform.localScale = Vector3.Lerp(startScale, endScale, time / delay);
            tempSpriteRenderer.material.color = new Color(tempSpriteRenderer.material.color.r, tempSpriteRenderer.material.color.g, tempSpriteRenderer.material.color.b, spotlightAlpha * (1 - time / delay));
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(1f);

        infoText.text = "Click when the circles align.";

        // A timeout starts a fresh round after a one-second pause, so rounds repeat until a click
        // succeeds.
        StartCoroutine(StrikeTime());
    }

    IEnumerator FailVisual()
    {
        float time = 0;
        float animTime = 0.35f;

        Vector3 startScale = innercircle.transform.localScale;
        Vector3 endScale = innercircle.startSize;

        Vector3 goalStart = innercircle.goalCircle.transform.localScale;

        SpriteRenderer tempSpriteRenderer = outercircle.GetComponent<SpriteRenderer>();
        // This local, unlike the field, reads the spotlight's current alpha, so the fade starts
        // from wherever the shrink left it.
        float spotlightAlpha = tempSpriteRenderer.material.color.a;

        float angularSpeed = innercircle.initialRotationPeriod * 360;

        while (time < animTime)
        {
            time += Time.deltaTime;

            innercircle.transform.Rotate(0, 0, angularSpeed * Time.deltaTime);
            innercircle.goalCircle.transform.Rotate(0, 0, -angularSpeed * Time.deltaTime);

            innercircle.transform.localScale = Vector3.Lerp(startScale, endScale, time / (animTime));

            innercircle.goalCircle.transform.localScale = Vector3.Lerp(goalStart, Vector3.zero, time / (animTime));

            tempSpriteRenderer.material.color = new Color(tempSpriteRenderer.material.color.r, tempSpriteRenderer.material.color.g, tempSpriteRenderer.material.color.b, spotlightAlpha * (1 - time / (animTime)));
            yield return new WaitForEndOfFrame();
        }

        // completed also becomes true on a failed attempt, before the retry begins.
        completed = true;


        yield return new WaitForSeconds(1f);

        infoText.text = "Click when the circles align.";

        StartCoroutine(StrikeTime());
    }

    IEnumerator SuccessVisual()
    {
        // The prompt is removed for good here, since success starts no further round.
        Destroy(infoTextObject);
        completed = true;
        slasher.Play();
        float time = 0;
        float animTime = .35f;
        
        // The slash effect is parented to this object, so it is destroyed along with it.
        GameObject slash = FXManager.Instance.StartEffect("slash_particle_kill", string.Empty, string.Empty);
        slash.transform.parent = transform;

        // The inner circle snaps onto the goal circle's scale and rotation so that both shrink
        // back to startSize together.
        innercircle.transform.localScale = innercircle.goalCircle.transform.localScale;
        innercircle.GetComponent<SpriteRenderer>().material.color = Color.red;
        innercircle.transform.rotation = innercircle.goalCircle.transform.rotation;
        Vector3 startScale = innercircle.transform.localScale;
        Vector3 goalStart = innercircle.goalCircle.transform.localScale;
        Vector3 endScale = innercircle.startSize;

        SpriteRenderer tempSpriteRenderer = outercircle.GetComponent<SpriteRenderer>();
        float spotlightAlpha = tempSpriteRenderer.material.color.a;
        float angularSpeed = innercircle.initialRotationPeriod * 360;


        while (time < animTime)
        {
            time += Time.deltaTime;
            innercircle.transform.Rotate(0, 0, angularSpeed * Time.deltaTime);
            // Unlike the other phases, both circles spin the same way here, which keeps them
            // aligned while they shrink.
            innercircle.goalCircle.transform.Rotate(0, 0, angularSpeed * Time.deltaTime);

            innercircle.transform.localScale = Vector3.Lerp(startScale, endScale, time / (animTime));

            innercircle.goalCircle.transform.localScale = Vector3.Lerp(goalStart, endScale, time / (animTime));

            tempSpriteRenderer.material.color = new Color(tempSpriteRenderer.material.color.r, tempSpriteRenderer.material.color.g, tempSpriteRenderer.material.color.b, spotlightAlpha * (1 - time / (animTime)));
            yield return new WaitForEndOfFrame();
        }

        EventChanger.Instance.ActivateOption("TUTORIAL_AMBUSH_SUCCESS", true);

        yield break;
    }

    public void OnDestroy()
    {
        Destroy(effectCam);
        Destroy(outercircle);
    }
}
