/*
 * Animates the sprite's scale in an endless cycle. For a random whole 1 to 9 seconds it shrinks
 * toward half size while white, from a start scale that wanders. Then it turns red, shrinks to
 * zero in a quarter second and starts again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestCircles : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        StartCoroutine(LerpCircles());
    }

    IEnumerator LerpCircles()
    {
        float time = 0;
        float max = Random.Range(1, 10);

        Vector3 startScale = Vector3.one * 4;
        Vector3 endScale = Vector3.one * .5f;

        Vector3 inbetween;
        Vector3 inbetween2;


        inbetween = startScale;
        inbetween2 = startScale;
        float granularity = 1f;
        float lastCheck = 0;

        GetComponent<SpriteRenderer>().color = Color.white;

        while (time < max)
        {
            transform.localScale = Vector3.Lerp(startScale, endScale, time / max);
            // The start scale drifts: every granularity seconds a new random target is drawn, and
            // the lerp glides toward it. The range grows with time and leans upward, so later
            // drift is larger.
            startScale = Vector3.Lerp(inbetween, inbetween2, (time -lastCheck)/ granularity);
            if(time > granularity + lastCheck)
            {
                lastCheck = time;
                inbetween = startScale;
                inbetween2 = startScale + Vector3.one * Random.Range(-1 * time, 2f * time);
            }

            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        GetComponent<SpriteRenderer>().color = Color.red;

        time = 0;
        max = .25f;

        startScale = transform.localScale;
        endScale = Vector3.zero;

        while (time < max)
        {
            transform.localScale = Vector3.Lerp(startScale, endScale, time / max);

            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // Each cycle starts a fresh coroutine, which draws a new duration.
        StartCoroutine(LerpCircles());
    }
}
