/*
 * Moves one chase participant along the chase depth axis (local z) and places its actor each
 * frame, combining a velocity curve, lane changes and curve-driven bobbing; a container with no
 * ChaseActor child acts as the camera. Initialize must run first, since it fills the sprite and
 * particle arrays and the curves that Update uses. Update runs OpenState, then either the time,
 * movement and lane steps or, once BeginEndSequence has been called, EndSegment. Shared state
 * lives in ChaseManager.instance: the actor's container writes the opening flag there and reads
 * lanes, distances and curves, and EndSegment reports the pursuit result before destroying this
 * component.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChaseActorContainer : MonoBehaviour
{
    public AnimationCurve movementX;
    public AnimationCurve movementY;
    public AnimationCurve laneMovement;
    public AnimationCurve velocityCurve;

    public AnimationCurve scaleCurveX;
    public AnimationCurve scaleCurveY;

    public float animationTime;
    public Vector2 scale;
    public float containerSpeed;
    public GameObject chaseActor;
    public GameObject strikeObj;

    public float elapsedTimeAnim;
    public Vector3 toPos;
    public Vector3 containerDestination;

    private ChaseActor actScript;

    public float maxPulseRate;
    public float minPulseRate;
    public float deltaPulseRate;

    /// <summary>
    /// Pending misclicks; ElapseTime turns them into a jump of misClick × misClickDelta seconds
    /// along the velocity curve and then clears them.
    /// </summary>
    public float misClick;
    public float misClickDelta;

    public float currentMoveAway;
    public float elapsedTimeRaw;

    public float transitionTime;

    public float slashTime;

    public float toSlashDelta;

    private bool sequenceEnd;

    private SwipeCheck swipe;
    private StrikeArrow s;

    public int currentLane;



    /// <summary>
    /// While overrideTime counts down above zero, LaneMovement uses overrideLane instead of the
    /// lane curve.
    /// </summary>
    public int overrideLane;
    public float overrideTime;


    /// <summary>
    /// True when no ChaseActor sits under this container; such a container skips lane changes,
    /// velocity and the tutorial setup.
    /// </summary>
    private bool isCamera;

    private float y_offset;

    public float offsetPerLane;
    /// <summary>
    /// Lane offset already applied to containerDestination, so ApplyMovement adds only its change.
    /// </summary>
    private float previousOffset;

    private bool timeStopped;
    private bool tutorial;

    private float maxDist;
    private float minDist;

    public int clicks;
    public int clicksToContinue;

    private Vector3 startingLocation;

    private ParticleSystem[] systems;
    private const int UI_LAYER = 5;



    public void Initialize(Vector2 scale, Vector3 startLocation, float containerSpeed = 0, float moveAway = 0, float slashTime = 0)
    {

        startingLocation = startLocation;
        sequenceEnd = false;
        timeStopped = false;
        isCamera = GetComponentInChildren<ChaseActor>() == null;
        transform.localPosition = startLocation;
        containerDestination = startLocation;
        this.scale = scale;

        systems = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < systems.Length; i++)
        {
            // Particles get the sorting order Update gives a sprite whose actor is at z = 0.
            systems[i].GetComponent<ParticleSystemRenderer>().sortingOrder = Mathf.FloorToInt(ChaseManager.instance.distanceMax * ChaseManager.CHASE_GRAINULARITY);
        }

        sprites = GetComponentsInChildren<SpriteRenderer>();

        opening = ChaseManager.instance.opening;

        // The actor is moved up to the container's parent so ApplyMovement can place it in the
        // same space as the container instead of it following the container.
        chaseActor.transform.parent = transform.parent;
        actScript = chaseActor.GetComponent<ChaseActor>();
        this.containerSpeed = containerSpeed;
        this.slashTime = slashTime;

        currentMoveAway = 0;

        // Outside the tutorial the opening lasts until elapsedTimeRaw reaches the point where the
        // radial blur transition switches UI.
        transitionTime = TransitionManager.Instance.FindWhenToSwitchUI(TransitionScreen.TransitionType.RadialBlur);

        if (actScript != null)
        {
            movementX = actScript.movementX;
            movementY = actScript.movementY;
            laneMovement = actScript.laneMovement;
            actScript.Initialize();
        }
        elapsedTimeAnim = 0;
        elapsedTimeRaw = 0f;

        misClick = 0;
        misClickDelta = ChaseManager.instance.clkFailDelta;


       

        currentLane = ChaseManager.instance.centerLane;

        overrideTime = 0;

        if (!isCamera)
        {
            tutorial = ChaseManager.instance.tutorial;

            // y_offset is half the collider height minus its y offset, divided by spriteScale;
            // height 2, offset 0.2 and scale 0.5 give (1 − 0.2) / 0.5 = 1.6, added above the
            // container in ApplyMovement.
            y_offset = chaseActor.GetComponentInChildren<CircleCollider2D>().bounds.size.y / 2;
            y_offset -= chaseActor.GetComponentInChildren<CircleCollider2D>().offset.y;
            y_offset = y_offset / actScript.spriteScale;

            swipe = GetComponent<SwipeCheck>();
            if (swipe != null)
            {
                swipe.enabled = false;
            }

            maxDist = ChaseManager.instance.distanceMax;
            minDist = ChaseManager.instance.distanceMin;

            if (tutorial)
            {
                velocityCurve = ChaseManager.instance.tutorialVelocityCurve;
                clicks = 0;
                // In the tutorial the opening ends by clicks instead, and transitionTime starts at
                // zero and grows with time during the opening.
                transitionTime = 0;
                clicksToContinue = ChaseManager.instance.tutorialClicksToStart;
            }
            else
            {
                velocityCurve = ChaseManager.instance.velocityCurve;
            }
        }
        previousOffset = 0;
    }

    public void StopMovement()
    {
        timeStopped = true;
    }

    public void StartMovement()
    {
        timeStopped = false;
    }

    void Update()
    {
        OpenState();
        if (!sequenceEnd)
        {
            ElapseTime();
            ApplyMovement();

            // Lane changes are skipped for the camera and during the opening.
            if (!isCamera && !opening && !opening)
            {
                LaneMovement();
            }
        }
        else
        {
            EndSegment();
        }

        for (int i = 0; i < sprites.Length; i++)
        {
            // Sorting order is the floor of (maxDist − z) × CHASE_GRAINULARITY, so actors with
            // smaller z draw on top.
            sprites[i].sortingOrder = Mathf.FloorToInt((maxDist - chaseActor.transform.localPosition.z) * ChaseManager.CHASE_GRAINULARITY);
        }
    }

    private SpriteRenderer[] sprites;
    public bool opening;

    public void OpenState()
    {
        // opening is true while tutorial clicks are below clicksToContinue, or otherwise while
        // elapsedTimeRaw is under transitionTime; only a change is pushed to ChaseManager, and
        // only by the actor's container.
        bool state = opening;

        if (tutorial)
        {
            state = clicks < clicksToContinue;
        }
        else
        {
            state = elapsedTimeRaw < transitionTime;
        }

        if (state != opening)
        {
            opening = state;
            if (!isCamera)
            {
                ChaseManager.instance.opening = state;
            }

        }
    }

    public void ElapseTime()
    {

        if (opening)
        {
            elapsedTimeRaw += Time.deltaTime;

            if (tutorial)
            {
                // Growing transitionTime at the same rate keeps elapsedTimeRaw − transitionTime at
                // zero, so the velocity curve is read from time 0 once the opening ends; meanwhile
                // the actor is held at its start and animates at a fifth of normal speed.
                transitionTime += Time.deltaTime;
                containerDestination = startingLocation;
                elapsedTimeAnim += Time.deltaTime / animationTime / 5;
            }
            else
            {
                // Animation speed ramps from 0 to normal across the opening: halfway through
                // transitionTime it advances at half rate.
                elapsedTimeAnim += ((Time.deltaTime / animationTime)) * (elapsedTimeRaw / transitionTime);

            }

        }
        else
        {
            if (!isCamera)
            {
                // Distance gained this frame is the velocity curve at the time since the opening
                // ended, times the frame time.
                currentMoveAway = velocityCurve.Evaluate(elapsedTimeRaw - transitionTime) * Time.deltaTime;
                if (misClick > 0)
                {
                    // Each pending misclick skips misClickDelta seconds ahead on the velocity
                    // curve and the move is recomputed there; 2 misclicks with a delta of 0.5 read
                    // the curve 1 second later.
                    elapsedTimeRaw += misClick * misClickDelta;
                    currentMoveAway = velocityCurve.Evaluate(elapsedTimeRaw - transitionTime) * Time.deltaTime;
                    misClick = 0;
                }
            }
            elapsedTimeRaw += Time.deltaTime;
            elapsedTimeAnim += (Time.deltaTime / animationTime);

            if (!isCamera)
            {
                if (ChaseManager.instance.debug)
                {
                    currentMoveAway = 0;
                }
                // Only the depth of the destination changes here; sideways moves come from lanes
                // and bobbing.
                containerDestination += new Vector3(0f, 0f, currentMoveAway);
            }
        }
    }

    public void ApplyMovement()
    {
        Vector3 originOffset = Vector3.zero;
        if (!ChaseManager.instance.sequenceEnd)
        {
            float percentDist = ChaseManager.instance.PercentDistance();
           
            // Bobbing offset: the X and Y curves at the animation time, scaled by scale and by
            // scaleCurveX or scaleCurveY at the manager's percent distance.
            originOffset = new Vector3(movementX.Evaluate(elapsedTimeAnim) * scale.x * scaleCurveX.Evaluate(percentDist), movementY.Evaluate(elapsedTimeAnim) * scale.y * scaleCurveY.Evaluate(percentDist), 0);
        }
        else
        {
            // After the manager ends the sequence only the camera keeps an offset, a fixed scale.y
            // lift.
            if (isCamera) { originOffset = new Vector3(0, scale.y, 0); }
        }

        if (!isCamera)
        {
            // The actor's bobbing shrinks as finalPositionPercent grows and is gone at 1.
            originOffset *= (1 - ChaseManager.instance.finalPositionPercent);

            // The actor is shifted sideways by offsetPerLane for each lane between it and the
            // camera; only the change since last frame reaches the destination, so going from 0 to
            // −2 moves it by −2 × left, 2 units right.
            float offset = offsetPerLane * (ChaseManager.instance.GetCameraLane() - currentLane);

          

            containerDestination = containerDestination + ((offset - previousOffset) * Vector3.left);
            previousOffset = offset;
        }

        // containerSpeed is the largest step per frame toward the destination plus sideways
        // bobbing; vertical bobbing and y_offset go only to the actor.
        transform.localPosition = (Vector3.MoveTowards(transform.localPosition, containerDestination + (originOffset.x * Vector3.right), containerSpeed));

        // In the tutorial the depth is capped at maxDist.
        if (tutorial && transform.localPosition.z > maxDist)
        {
            containerDestination = new Vector3(containerDestination.x, containerDestination.y, maxDist);
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, maxDist);
        }


        toPos = transform.localPosition + (originOffset.y + y_offset) * Vector3.up;

        chaseActor.transform.localPosition = toPos;
    }

    public void LaneMovement()
    {
        // Target lane is the floored lane curve at raw time plus centerLane, replaced by
        // overrideLane while an override runs, then clamped to the lanePos indices.
        int toLane = Mathf.FloorToInt(laneMovement.Evaluate(elapsedTimeRaw)) + (ChaseManager.instance.centerLane);


        if (overrideTime > 0)
        {
            overrideTime -= Time.deltaTime;

            if (overrideTime < 0)
            {
                overrideTime = 0;
            }
            toLane = overrideLane;
        }

        toLane = Mathf.Clamp(toLane, 0, ChaseManager.instance.lanePos.Length - 1);

        if (toLane != currentLane)
        {
            // The destination moves by the gap between the two lane positions, so lane changes add
            // onto velocity and bobbing instead of resetting them.
            containerDestination += (ChaseManager.instance.lanePos[toLane] - ChaseManager.instance.lanePos[currentLane]);
            currentLane = toLane;
        }


    }

    public void EndSegment()
    {

        // The actor is pulled back onto the container by at most toSlashDelta per frame.
        chaseActor.transform.localPosition = Vector3.MoveTowards(chaseActor.transform.localPosition, transform.localPosition, toSlashDelta);


        elapsedTimeRaw += Time.deltaTime;

        // elapsedTimeRaw was reset by BeginEndSequence, so this passes the fraction of slashTime
        // used.
        ChaseManager.instance.UpdateQTE(elapsedTimeRaw / slashTime);

        // Arrow pulse rises from minPulseRate to maxPulseRate over five slashTimes; with slashTime
        // 2 and 5 seconds elapsed it is minPulseRate + 0.5 × deltaPulseRate.
        s.pulse_speed = deltaPulseRate * Mathf.Clamp(elapsedTimeRaw / (slashTime * 5), 0, 1) + minPulseRate;


        // A completed swipe wins; without one, a non-tutorial run fails once slashTime passes,
        // while the tutorial has no time limit. Either result destroys the component, which stops
        // Update.
        if (swipe != null && swipe.success)
        {
            ChaseManager.instance.PursuitSuccess(true);
            s.on = false;
            Destroy(this);
        }
        else if (!tutorial && elapsedTimeRaw > slashTime)
        {
            ChaseManager.instance.PursuitSuccess(false);
            strikeObj.SetActive(false);
            Destroy(this);
        }


    }

    public void BeginEndSequence()
    {
        // Runs once, since later calls are ignored after sequenceEnd is set; it needs Initialize
        // first for the particle array.
        if (!sequenceEnd)
        {
            maxPulseRate = ChaseManager.instance.maxPulseRate;
            minPulseRate = ChaseManager.instance.minPulseRate;
            deltaPulseRate = maxPulseRate - minPulseRate;
            for (int i = 0; i < systems.Length; i++)
            {
                systems[i].Stop();
            }
            // The container jumps to the final position offset by its current lane, and EndSegment
            // pulls the actor to it.
            Vector3 ePos = ChaseManager.instance.finalPosition + ChaseManager.instance.lanePos[currentLane];
            transform.localPosition = ePos;
            elapsedTimeRaw = 0;

            if (swipe != null)
            {
                swipe.enabled = true;
            }



            strikeObj.SetActive(true);
            s = (StrikeArrow)strikeObj.GetComponentInChildren(typeof(StrikeArrow));

            s.on = true;
            // The arrow is sorted two above the particles' order so it draws in front of them.
            strikeObj.GetComponent<SpriteRenderer>().sortingOrder = Mathf.FloorToInt(ChaseManager.instance.distanceMax * ChaseManager.CHASE_GRAINULARITY) + 2;

            if (tutorial)
            {
                ChaseManager.instance.tutorialHolder.GetComponent<TutorialChaseText>().SetPhase(2);
            }
            sequenceEnd = true;
        }
    }
}
