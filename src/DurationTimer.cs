/*
 * Counts a duration down each frame and fires onTimeout once when it reaches zero.
 * onCountdownStart fires whenever AddTime or SetTimeMax begins a new countdown on an idle timer.
 * ResetTimer and SetTime change the remaining time without firing either event.
 */
using UnityEngine;
using UnityEngine.Events;

public class DurationTimer : MonoBehaviour
{

    [Header("Setup")]
    public bool invokeOnStart = false; // calls the on timeout or oncountdownstart when started
    float duration;

    // Start is called before the first frame update
    void Start()
    {
        if (invokeOnStart)
        {
            InvokeStartState();
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        if (duration > 0)
        {
            duration -= Time.deltaTime;

            // Fires only on the frame the value crosses from positive to zero or below; the
            // leftover non-positive value keeps Update idle afterwards.
            if (duration <= 0)
            {
                onTimeout.Invoke();
            }
        }
    }

    public void AddTime(float seconds)
    {
        if (duration <= 0)
        {
            duration = seconds;
            onCountdownStart.Invoke();
        }
        else
        {
            duration += seconds;
        }
        
    }

    public void SetTimeMax(float seconds)
    {
        if (duration <= 0)
        {
            duration = seconds;
            onCountdownStart.Invoke();
        }
        else
        {
            // Only lengthens: with 2 s left, SetTimeMax(5) gives 5 and SetTimeMax(1) keeps 2.
            duration = Mathf.Max(seconds, duration);

        }
    }


    public void ResetTimer()
    {
        duration = 0;
    }

    public void SetTime(float seconds)
    {
        duration = seconds;
    }

    public float GetDuration()
    {
        return duration;
    }

    [Header("Events")]
    public UnityEvent onTimeout;
    public UnityEvent onCountdownStart;

    public void InvokeStartState()
    {
        // Sends the event that matches the current state. At Start the duration is 0 unless
        // something set it earlier, so onTimeout fires.
        if (duration <= 0 )
        {
            onTimeout.Invoke();
        }
        else
        {
            onCountdownStart.Invoke();
        }
    }

}
