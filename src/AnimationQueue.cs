/*
 * Runs a queue of Enter, Exit, Delay and Destroy actions one after another in a coroutine. Eased
 * progress from 0 to 1 is reported through on_update, and on_enter, on_exit or on_destroy fires
 * when each action finishes. Enter, Exit, Delay and the like only append to the queue and return
 * this, so calls chain as in Enter().Delay(1).Exit(). The head of the list is the action now
 * running and is removed only after it completes; AnimationQueueAdd relies on this to tell whether
 * a coroutine is already going. isEntered tracks where the queue will end up, while
 * isEnteredVisually is updated by the coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/*
 * 
 * Asynchronous animation handler
 * 
 */

[System.Serializable]
public class AnimationFunctionUpdateEvent : UnityEvent<float> { }

[System.Serializable]
public class AnimationFunctionArrivalEvent : UnityEvent { }

public class AnimationQueue : MonoBehaviour
{
    public enum AnimationType
    {
        Delay,
        Enter,
        Exit,
        Destroy
    }

    private struct AnimationAction
    {
        public AnimationType action;
        public float time;

        public AnimationAction(AnimationType action, float time)
        {
            this.action = action;
            this.time = time;
        }
    }

    /// <summary>
    /// True only while an Enter or Exit plays. Enter, Exit and Toggle do nothing while it is set;
    /// the Force variants ignore it.
    /// </summary>
    public bool isMoving;
    public bool isEntered;
    public bool isEnteredVisually;
    public bool hasQueue = false;
    /// <summary>
    /// Adds beyond this many pending actions are dropped without notice.
    /// </summary>
    public int queue_limit = 10;

    private List<AnimationAction> animation_queue = new List<AnimationAction>();

    public AnimationFunctionUpdateEvent on_update;
    public AnimationFunctionArrivalEvent on_enter, on_exit, on_destroy;

    AnimationType currentAnimation;
    float currentAnimationTime;

    public AnimationType AnimationState()
    {
        return currentAnimation;
    }

    /// <summary>
    /// The queue is kept. OnEnable restarts from its head, so an Enter cut off by disabling replays
    /// from 0.
    /// </summary>
    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private void OnEnable()
    {
        if (animation_queue.Count > 0)
        {
            StartCoroutine(AnimationCoroutine());
        }
    }


    

    private void AnimationQueueAdd(AnimationType type, float time = 0.5f)
    {
        if (animation_queue.Count < queue_limit)
        {
            

            hasQueue = true;
            animation_queue.Add(new AnimationAction(type, time));
            


            // A count of one means the list was empty, so no coroutine is running and one must be
            // started. With more entries, the running coroutine will reach the new action itself.
            if (animation_queue.Count == 1)
            {
                if (gameObject.activeInHierarchy)
                {

                    StartCoroutine(AnimationCoroutine());
                }
                else
                {
                    // Coroutines cannot start on an inactive object, so the action's end state is
                    // applied at once and the action is dequeued without waiting.
                    currentAnimation = animation_queue[0].action;

                    switch (animation_queue[0].action)
                    {
                        case AnimationType.Enter:
                            on_update.Invoke(1);
                            if (on_enter != null)
                            {
                                on_enter.Invoke();
                            }
                            break;
                        case AnimationType.Exit:
                            isEnteredVisually = false;
                            on_update.Invoke(0);
                            if (on_exit != null)
                            {
                                on_exit.Invoke();
                            }
                            break;
                        case AnimationType.Delay: // something is wrong is you get here
                            isMoving = false;
                            break;
                        case AnimationType.Destroy:
                            on_destroy.Invoke();

                            if (gameObject)
                            {
                                Destroy(gameObject);
                            }

                            break;
                    }

                    animation_queue.RemoveAt(0);
                }

            }
        }



    }

    public AnimationQueue ClearQueue() // can be used to cancel the ending, so you can return to a normal state
    {
        // Starts from the shown state. A running Enter or Exit then decides the final state, since
        // it still plays to its end.
        isEntered = isEnteredVisually;

        if (animation_queue.Count == 0)
        {
            return this;
        }

        if (currentAnimation == AnimationType.Delay)
        {
            // Zeroing the cached duration makes a running Delay's wait loop end on its next check.
            currentAnimationTime = 0;
        }

        if (currentAnimation == AnimationType.Enter)
        {
            isEntered = true;
        }

        if (currentAnimation == AnimationType.Exit)
        {
            isEntered = false;
        }

        // The head is kept rather than emptied for two reasons. The running coroutine's
        // RemoveAt(0) then removes this entry, and a later add sees a count above one instead of
        // starting a second coroutine.
        animation_queue = new List<AnimationAction>() {animation_queue[0]}; // remove all but the current
        // The running action keeps its cached type and time. The zero Delay only matters if the
        // coroutine restarts from the head after re-enabling, where it ends at once.
        animation_queue[0] = new AnimationAction(AnimationType.Delay, 0);

        hasQueue = false;

        return this;
    }


    public AnimationQueue ClearMiddleOfQueue()
    {
        if (animation_queue.Count > 2)
        {
            // e.g. a head Enter followed by Delay, Exit, Enter becomes the head Enter and the
            // final Enter; the running head is kept as in ClearQueue.
            animation_queue = new List<AnimationAction>() { animation_queue[0], animation_queue[animation_queue.Count-1]}; // keep only the first and the last
        }

        return this;
    }

    public AnimationQueue Toggle(float time = 0.5f)
    {
        if (isMoving)
        {
            return this;
        }

        // Direction comes from isEntered, the queued target, not from what is currently shown.
        if (isEntered)
        {
            Exit(time);
        }
        else
        {
            Enter(time);
        }

        return this;
    }

    public AnimationQueue Enter(float time = 0.5f)
    {
        if (isMoving)
        {
            return this;
        }

        if (isEntered)
        {
            return this;
        }

        // Flipped now, before anything plays, so a second Enter called right after is ignored.
        isEntered = true;

        AnimationQueueAdd(AnimationType.Enter, time);

        return this;
    }

    public AnimationQueue Exit(float time = 0.5f)
    {
        if (isMoving)
        {
            return this;
        }

        if (!isEntered)
        {
            return this;
        }

        isEntered = false;

        AnimationQueueAdd(AnimationType.Exit, time);

        return this;
    }

    public AnimationQueue Destroy()
    {
        AnimationQueueAdd(AnimationType.Destroy, 0);

        return this;
    }


    public AnimationQueue Delay(float time = 0.5f)
    {
        AnimationQueueAdd(AnimationType.Delay, time);

        return this;
    }

    public AnimationQueue ForceToggle(float time = 0.5f)
    {
        if (isEntered)
        {
            ForceExit(time);
        }
        else
        {
            ForceEnter(time);
        }

        return this;
    }

    public AnimationQueue ForceEnter(float time = 0.5f)
    {

        isEntered = true;

        AnimationQueueAdd(AnimationType.Enter, time);

        return this;
    }

    public AnimationQueue ForceExit(float time = 0.5f)
    {

        isEntered = false;

        AnimationQueueAdd(AnimationType.Exit, time);

        return this;
    }

    [ContextMenu("Show me the Queue!")]
    public AnimationQueue PrintQueue()
    {
        foreach (AnimationAction a in animation_queue)
        {
            Debug.Log(a.action + " " + a.time);
        }

        return this;
    }
    

    /// <summary>
    /// Each pass reads the head, plays it for its time in seconds, and only then removes it.
    /// Actions added meanwhile simply extend the loop.
    /// </summary>
    IEnumerator AnimationCoroutine()
    {
        while (animation_queue.Count > 0)
        {
            currentAnimation = animation_queue[0].action;
            currentAnimationTime = animation_queue[0].time;

            switch (currentAnimation)
            {
                case AnimationType.Enter:
                    isMoving = true;
                    float elapsedTime = 0;

                    while (elapsedTime < currentAnimationTime)
                    {
                        // Interpolate eases the ratio; e.g. with time 0.5, after 0.125 s the ratio
                        // is 0.25 and on_update gets about 0.146.
                        on_update.Invoke(Interpolate(elapsedTime / currentAnimationTime));
                        elapsedTime += Time.deltaTime;
                        yield return new WaitForEndOfFrame();
                    }
                    isEnteredVisually = true;
                    // The loop stops short of the end, so the exact end value is sent once
                    // afterwards. A time of 0 skips the loop and jumps straight here.
                    on_update.Invoke(1);
                    if (on_enter != null)
                    {
                        on_enter.Invoke();
                    }

                    break;
                case AnimationType.Exit:
                    isMoving = true;
                    elapsedTime = 0;

                    while (elapsedTime < currentAnimationTime)
                    {
                        on_update.Invoke(1 - Interpolate(elapsedTime / currentAnimationTime));
                        elapsedTime += Time.deltaTime;
                        yield return new WaitForEndOfFrame();
                    }
                    isEnteredVisually = false;
                    on_update.Invoke(0);
                    if (on_exit != null)
                    {
                        on_exit.Invoke();
                    }
                    break;
                case AnimationType.Delay:
                    // Cleared during a delay, so Enter and Exit calls are accepted while it waits.
                    isMoving = false;
                    elapsedTime = 0;

                    while (elapsedTime < currentAnimationTime)
                    {
                        elapsedTime += Time.deltaTime;
                        yield return new WaitForEndOfFrame();
                    }
                    break;
                case AnimationType.Destroy:
                    on_destroy.Invoke();

                    if (gameObject)
                    {
                        Destroy(gameObject);
                    }
                    // Leaves without removing the head or running later actions, since the object
                    // is being destroyed.
                    yield break;
                    
            }

            animation_queue.RemoveAt(0);
        }

        // Delay doubles as the idle state reported by AnimationState.
        currentAnimation = AnimationType.Delay;

        isMoving = false;

        hasQueue = false;



    }

    public float Interpolate(float value)
    {
        // Half a sine wave shifted into 0..1: 0 gives 0, 0.5 gives 0.5 and 1 gives 1, slow at both
        // ends and fastest in the middle.
        return (Mathf.Sin(value * Mathf.PI - ((Mathf.PI / 2))) + 1) / 2;
    }

    [ContextMenu("Enter")]
    void MenuDoEnter()
    {
        Enter(3);
    }

    [ContextMenu("Exit")]
    void MenuDoExit()
    {
        Exit(3);
    }
}
