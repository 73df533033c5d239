/*
 * Waits for a player attribute to turn nonzero, then plays Animator states chosen by it. Start
 * takes the Animator from this object or its parent and starts a coroutine that polls the
 * attribute every frame. With one state it plays that state once; with several it plays a new
 * state each time the value changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays an animation on a given trigger.
/// </summary>
public class AnimationTrigger : MonoBehaviour
{
    public Animator animController;

    public string attributeTrigger;

    public string[] animationToPlay;

    PlayerAttributes attributes;

    void Start()
    {
        animController = GetComponent<Animator>();
        if (animController == null)
        {
            animController = transform.parent.GetComponent<Animator>();
            if (animController == null)
            {
                Destroy(this);
            }
        }

        attributes = PlayerAttributes.Instance;

        StartCoroutine(TriggerWaiter());
    }

    IEnumerator TriggerWaiter()
    {
        while (attributes.GetAttribute(attributeTrigger) == 0)
        {
            yield return new WaitForEndOfFrame();
        }

        if (animationToPlay.Length == 1)
        {
            animController.Play(animationToPlay[0]);
        }
        else
        {
            int index = 0;
            int cachedIndex = 0;
            while (index == cachedIndex)
            {
                while (index == cachedIndex)
                {
                    index = Mathf.RoundToInt(attributes.GetAttribute(attributeTrigger));
                    yield return new WaitForEndOfFrame();
                }

                // Only rounded values from 1 to animationToPlay.Length select a state. With three
                // states, 2.4 plays animationToPlay[1], while 0 or 4 leave the last state playing.
                if (index > animationToPlay.Length || index < 1)
                {
                    index = cachedIndex;
                }
                else
                {
                    animController.Play(animationToPlay[index - 1]);
                    // Matching cachedIndex makes the inner loop wait for the next change of value.
                    cachedIndex = index;
                }

                yield return new WaitForEndOfFrame();
            }
        }
    }
}
