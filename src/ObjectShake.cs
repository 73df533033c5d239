/*
 * Adds a temporary shake to the transform's local position and scale from a coroutine. Each frame
 * it adds the interpolated offsets, waits for the end of the frame, then subtracts them again, so
 * the offsets never accumulate and other changes to the transform survive. Targets come from
 * positionDeltas and scaleDeltas, either cycled in order or randomized. A single entry is always
 * randomized within plus or minus that entry, and two entries are randomized between them. Start
 * begins the shake after delay when delay is not negative; otherwise BeginShake has to be called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectShake : MonoBehaviour {

    public Vector3 positionOffset;
    public Vector3 scaleOffset;
    public Vector3[] positionDeltas;
    public Vector3[] scaleDeltas;
    public float effectTime;
    public float period;
    public float delay;
    public bool randomizePositionDelta;
    public bool randomizeScaleDelta;
    public bool removewhendone;

	// Use this for initialization
	void Start () {
        positionOffset = Vector3.zero;
        scaleOffset = Vector3.zero;

        // With period 0, one interpolation spans the whole effect, and the periodTime / period
        // division never divides by zero.
        if (period == 0) {
            period = effectTime;
        }

        if (delay >= 0) {
            BeginShake(delay);
        }
	}


    public void BeginShake(float waitTime = 0f) {
        // Cycling a single entry would leave the target constant, so one entry forces random
        // targets.
        if(positionDeltas.Length == 1 ) {
            randomizePositionDelta = true;
        }

        if(scaleDeltas.Length == 1) {
            randomizeScaleDelta = true;
        }

        StartCoroutine(Shake(waitTime));
    }


    IEnumerator Shake(float waitTime = 0f) {


        yield return new WaitForSeconds(waitTime);

        // Interpolation starts from the current offset, which Start has set to zero.
        Vector3 fromPos = positionOffset;
        Vector3 toPos = fromPos;

        Vector3 fromScale = scaleOffset;
        Vector3 toScale = fromScale;

        int posIndex = 0;
        int scaleIndex = 0;

        float periodTime = 0f;
        float elapsedTime = 0f;

        if (positionDeltas.Length > 0) {
            if (randomizePositionDelta) {
                if(positionDeltas.Length == 2) {
                    toPos = new Vector3(Random.Range(positionDeltas[0].x, positionDeltas[1].x), Random.Range(positionDeltas[0].y, positionDeltas[1].y), Random.Range(positionDeltas[0].z, positionDeltas[1].z));
                } else if (positionDeltas.Length == 1) {
                    // Each axis is drawn between +v and −v. For example, an entry of (0.1, 0, 0)
                    // gives x in [−0.1, 0.1] and zero on the other axes.
                    toPos = new Vector3(Random.Range(positionDeltas[0].x, -positionDeltas[0].x), Random.Range(positionDeltas[0].y, -positionDeltas[0].y), Random.Range(positionDeltas[0].z, -positionDeltas[0].z));
                }
            } else {
                toPos = positionDeltas[posIndex];
            }
        }

        if (scaleDeltas.Length > 0) {
            if (randomizeScaleDelta) {
                if(scaleDeltas.Length == 2) {
                    toScale = new Vector3(Random.Range(scaleDeltas[0].x, scaleDeltas[1].x), Random.Range(scaleDeltas[0].y, scaleDeltas[1].y), Random.Range(scaleDeltas[0].z, scaleDeltas[1].z));
                } else if (scaleDeltas.Length == 1) {
                    toScale = new Vector3(Random.Range(scaleDeltas[0].x, -scaleDeltas[0].x), Random.Range(scaleDeltas[0].y, -scaleDeltas[0].y), Random.Range(scaleDeltas[0].z, -scaleDeltas[0].z));
                }
            } else {
                toScale = scaleDeltas[scaleIndex];
            }
        }

        // Total length is effectTime, measured from after the initial wait.
        while (elapsedTime < effectTime) {

            // The leftover time is kept. With period 0.1, a periodTime of 0.13 becomes 0.03 in the
            // next segment, and the old target becomes the new starting point.
            if (periodTime > period) {
                periodTime -= period;
                fromScale = toScale;
                fromPos = toPos;

                if (positionDeltas.Length > 0) {
                    // The index advances and wraps even when targets are random, though only the
                    // ordered branch reads it.
                    posIndex += 1;
                    if (posIndex == positionDeltas.Length) {
                        posIndex = 0;
                    }

                    if (randomizePositionDelta) {
                        if (positionDeltas.Length == 2) {
                            toPos = new Vector3(Random.Range(positionDeltas[0].x, positionDeltas[1].x), Random.Range(positionDeltas[0].y, positionDeltas[1].y), Random.Range(positionDeltas[0].z, positionDeltas[1].z));
                        } else if (positionDeltas.Length == 1) {
                            toPos = new Vector3(Random.Range(positionDeltas[0].x, -positionDeltas[0].x), Random.Range(positionDeltas[0].y, -positionDeltas[0].y), Random.Range(positionDeltas[0].z, -positionDeltas[0].z));
                        }
                    } else {
                        toPos = positionDeltas[posIndex];
                    }
                }

                if (scaleDeltas.Length > 0) {
                    scaleIndex += 1;
                    if (scaleIndex == scaleDeltas.Length) {
                        scaleIndex = 0;
                    }

                    if (randomizeScaleDelta) {
                        if (scaleDeltas.Length == 2) {
                            toScale = new Vector3(Random.Range(scaleDeltas[0].x, scaleDeltas[1].x), Random.Range(scaleDeltas[0].y, scaleDeltas[1].y), Random.Range(scaleDeltas[0].z, scaleDeltas[1].z));
                        } else if (scaleDeltas.Length == 1) {
                            toScale = new Vector3(Random.Range(scaleDeltas[0].x, -scaleDeltas[0].x), Random.Range(scaleDeltas[0].y, -scaleDeltas[0].y), Random.Range(scaleDeltas[0].z, -scaleDeltas[0].z));
                        }
                    } else {
                        toScale = scaleDeltas[scaleIndex];
                    }
                }
            }

            // t runs from about 0 to just over 1 within each segment.
            positionOffset = Vector3.Lerp(fromPos, toPos, periodTime / period);
            scaleOffset = Vector3.Lerp(fromScale, toScale, periodTime / period);


            transform.localPosition += positionOffset;
            transform.localScale += scaleOffset;


            // The frame renders with the offsets applied, and they are removed before the next
            // frame's logic.
            yield return new WaitForEndOfFrame();

            elapsedTime += Time.deltaTime;
            periodTime += Time.deltaTime;


            // Subtracting the same values returns the transform to its unshaken state, unless
            // something else moved it during the frame.
            transform.localPosition -= positionOffset;
            transform.localScale -= scaleOffset;

        }

        if (removewhendone) {
            // Only this component is removed, not the GameObject.
            Destroy(this);
        }


    }



	// Update is called once per frame
	void Update () {
		
	}
}
