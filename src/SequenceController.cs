/*
 * Plays the segments in order after initialDelay. Each segment turns on its UI elements and shows
 * for its duration. A segment with fadeOutPrevious first turns off the elements of the segments
 * shown since the last fade. After the last segment it sets finished, invokes onComplete and loads
 * endLocation, unless that is empty or isLoading is already set. Activate starts the run, and
 * Start calls it only when onLoad is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

[System.Serializable]
public class Segment{

    public float duration;
    public bool fadeOutPrevious;
    public UI_Element[] elements;

}

public class SequenceController : MonoBehaviour {

    public float initialDelay;
    public Segment[] segments;

    /// <summary>
    /// Segments shown since the last fadeOutPrevious, used to know which elements to turn off.
    /// </summary>
    private List<Segment> activeSegments;

    public string endLocation;
    public UnityEvent onComplete;
    private bool skip;
    public bool isLoading;
    public bool finished;
    public bool onLoad = true;

	// Use this for initialization
	void Start () {
	    if(onLoad)
        {
            Activate();
        }
	}

    public void Activate()
    {
        activeSegments = new List<Segment>();
        skip = false;
        StartCoroutine(RunSequence());
    }

	// Update is called once per frame
	void Update () {

    }

    IEnumerator RunSequence()
    {
        yield return new WaitForSeconds(initialDelay);

        for (int a = 0; a < segments.Length; a++)
        {
            RunSegment(a);
            float time_remaining = 0.0f;

            // Elapsed frame time is summed until it reaches the duration. A 2-second segment at 60
            // fps waits about 120 frames.
            while (time_remaining < segments[a].duration) {
                time_remaining += Time.deltaTime;
                yield return new WaitForEndOfFrame();

                /// a segment can only be skipped if there are further segments left
                if (skip && a < segments.Length -1)
                {
                    // Setting elapsed time to the duration ends this segment's wait on the next
                    // check.
                    time_remaining = segments[a].duration;
                    skip = false;
                }
            }
        }

        finished = true;
        onComplete.Invoke();
        
        /// if there's no location or we're in the middle of loading a location, return
        if(endLocation == string.Empty || isLoading)
        {
            yield break;
        }

        isLoading = true;
        EventChanger.Instance.LoadNewEvent(endLocation, "fade", 0, null, null, null);

    }

    public void SkipSegment(bool toEnd = false)
    {
        skip = true;

        // Zeroing every duration makes the remaining segments activate one after another without
        // waiting. The zeros persist in the segment objects for any later run.
        if (toEnd)
        {
            for(int a = 0; a < segments.Length; a++)
            {
                segments[a].duration = 0.0f;
            }
        }
    }

    void RunSegment(int segment)
    {
        if(segment > segments.Length)
        {
            return;
        }

        Segment active_segment = segments[segment];

        foreach(UI_Element element in active_segment.elements)
        {
            element.isActive = true;
        }

        if (active_segment.fadeOutPrevious)
        {
            foreach(Segment active in activeSegments)
            {
                foreach(UI_Element element in active.elements)
                {
                    element.isActive = false;
                }
            }
        }

        // The list restarts after a fade, so the current segment begins the next group to be faded
        // out.
        if (active_segment.fadeOutPrevious)
        {
            activeSegments = new List<Segment>();
        }

        activeSegments.Add(active_segment);
    }

}
