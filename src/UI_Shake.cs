/*
 * Randomly jiggles the object's local position, world rotation and local scale around their values
 * at Start. DoWait waits a random delay. DoShake then moves through random targets at a random
 * tick rate for a random duration, lerping each frame from the previous target to the next, and
 * hands back to DoWait when done. With shakeContinuously set, the shake never ends. Both
 * coroutines pause while the parent UI_Element is inactive, and each segment's end becomes the
 * next segment's start through the previous and next fields.
 */
using UnityEngine;
using System.Collections;

public class UI_Shake : MonoBehaviour {

    private UI_Element element;

    [Header("Shake Paramenters")]
    public Vector2 xPositionRange;
    public Vector2 yPositionRange;
    public Vector2 xScaleRange = Vector2.one;
    public Vector2 yScaleRange = Vector2.one;
    public Vector2 angleRotationRange;

    [Header("Timing Parameters")]
    public Vector2 shakeduration;
    public Vector2 shakedelay;
    public Vector2 shakerate;

    /// <summary>
    /// When set, DoShake loops forever and DoWait skips the delay.
    /// </summary>
    public bool shakeContinuously = false;

    private Vector3 startingPosition;
    private Quaternion startingRotation;
    private Vector3 startingScale;

    private Vector3 nextPosition;
    private Quaternion nextRotation;
    private Vector3 nextScale;

    private Vector3 previousPosition;
    private Quaternion previousRotation;
    private Vector3 previousScale;

    void Start()
    {
        startingPosition = transform.localPosition;
        previousPosition = transform.localPosition;
        nextPosition = transform.localPosition;

        startingRotation = transform.rotation;
        previousRotation = transform.rotation;
        nextRotation = transform.rotation;

        startingScale = transform.localScale;
        previousScale = transform.localScale;
        nextScale = transform.localScale;

        element = GetComponentInParent<UI_Element>();

        StartCoroutine(DoWait());
    }

    IEnumerator DoShake()
    {
        float t = 0;

        float duration = Random.Range(shakeduration.x, shakeduration.y);
        float rate = Random.Range(shakerate.x, shakerate.y);

        float previousTick = 0;
        // Tick times count from the start of the shake; for example, a rate of 4 gives ticks at
        // 0.25, 0.5 and 0.75 s.
        float nextTick = 1 / rate;

        float percent = 0;

        RandomizeAll();

        while (t < duration || shakeContinuously)
        {
            while (!element.isActive)
            {
                yield return new WaitForEndOfFrame();
            }

            t += Time.deltaTime;

            
            // Above a rate of 20, a new target is taken every frame.
            if(t >= nextTick || rate > 20)
            {
                previousTick = nextTick;
                nextTick += 1 / rate;

                // The segment that would run past the duration heads back to the starting values
                // instead of a new random target.
                if(nextTick <= duration || shakeContinuously)
                {
                    RandomizeAll();
                }
                else
                {
                    previousPosition = nextPosition;
                    nextPosition = startingPosition;

                    previousRotation = nextRotation;
                    nextRotation = startingRotation;

                    previousScale = nextScale;
                    nextScale = startingScale;
                }
            }
            

            // Multiplying by rate divides by the tick length, so with a rate of 4 a tick of
            // 0.25 s reaches a percent of 1.
            percent = (t - previousTick) * rate;
            LerpAll(percent);

            yield return new WaitForEndOfFrame();
        }

        // Snaps back to the starting values once the shake ends.
        previousPosition = nextPosition;
        nextPosition = startingPosition;

        previousRotation = nextRotation;
        nextRotation = startingRotation;

        previousScale = nextScale;
        nextScale = startingScale;

        LerpAll(1);

        // Restarts the wait so that shakes keep repeating.
        StartCoroutine(DoWait());
    }

    IEnumerator DoWait()
    {
        if(shakeContinuously == true)
        {
            StartCoroutine(DoShake());
            yield break;
        }

        float randomWaitTime = Random.Range(shakedelay.x, shakedelay.y);
        yield return new WaitForSeconds(randomWaitTime);

        while (!element.isActive)
        {
            yield return new WaitForEndOfFrame();
        }

        StartCoroutine(DoShake());
    }

    void RandomizeAll()
    {
        RandomizeNextPosition();
        RandomizeNextRotation();
        RandomizeNextScale();
    }

    void RandomizeNextPosition()
    {
        previousPosition = nextPosition;

        // The offsets are in parent space, and Z stays at its starting value.
        nextPosition = startingPosition + new Vector3(Random.Range(xPositionRange.x, xPositionRange.y), Random.Range(yPositionRange.x, yPositionRange.y));
    }

    void RandomizeNextRotation()
    {
        previousRotation = nextRotation;
        float Angle = Random.Range(angleRotationRange.x, angleRotationRange.y);
        // The random angle is added to the starting Z rotation; X and Y stay as they were at
        // Start.
        Angle += startingRotation.eulerAngles.z;    
        nextRotation = Quaternion.Euler(startingRotation.eulerAngles.x, startingRotation.eulerAngles.y, Angle);
    }

    void RandomizeNextScale()
    {
        previousScale = nextScale;

        Vector3 ranndomScale = new Vector3(Random.Range(xScaleRange.x, xScaleRange.y), Random.Range(yScaleRange.x, yScaleRange.y));

        nextScale = Vector3.Scale(ranndomScale, startingScale);
    }

    void LerpAll(float percent)
    {
        LerpPosition(percent);
        LerpRotation(percent);
        LerpScale(percent);
    }

    void LerpPosition(float percent)
    {
        transform.localPosition = Vector3.Lerp(previousPosition, nextPosition, percent);
    }

    void LerpRotation(float percent)
    {
        transform.rotation = Quaternion.Lerp(previousRotation, nextRotation, percent);
    }

    void LerpScale(float percent)
    {
        transform.localScale = Vector3.Lerp(previousScale, nextScale, percent);
    }
}
