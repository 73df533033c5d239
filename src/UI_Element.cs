/*
 * Keeps an isActive flag in step with UnityEvents and an AnimationQueue. Update raises OnActivate
 * or OnDeactivate whenever isActive changes, and Activate changes the flag and asks the queue to
 * Enter or Exit. The flag can also follow a PlayerAttributes value named by attributeTrigger,
 * which is polled each frame and mapped by one of three rules.
 */
using UnityEngine;
using UnityEngine.Events;

public class UI_Element : MonoBehaviour 
{
	public bool isActive;
	private bool wasActive;
	public bool animating;
    public bool canUse = true;

    public float open_speed = 2f;

    public string attributeTrigger;

    public float attributeValue = 1f;
    public bool useSpecifiedValue;

    public bool deactivateOnOne;
    public bool activateOnStart;
	private AnimationQueue animation_queue;

	public UnityEvent OnActivate;
	public UnityEvent OnDeactivate;

    public bool invokeUnityEventOnStart;
    private bool parentqueue;
    public UI_Manager.MenuTab thisMenu;

	void Start () 
	{
        // Falls back to a parent's queue, and parentqueue records this so that Animate leaves that
        // queue alone.
        animation_queue = GetComponent<AnimationQueue>();
        if(animation_queue == null) {
            animation_queue = GetComponentInParent<AnimationQueue>();
            parentqueue = true;
        }

        // wasActive starts false, so an element that is active at start also gets OnActivate from
        // the first Update.
        if (invokeUnityEventOnStart)
        {
            if (isActive)
            {
                OnActivate.Invoke();
            }
            else
            {
                OnDeactivate.Invoke();
            }
        }

        if (attributeTrigger != string.Empty)
        {
            attributes = PlayerAttributes.Instance;
            // The cache starts at 0, so without activateOnStart Update picks up the real value on
            // the first frame; with it, start activation is judged on the current value.
            cachedVal = 0;
            if (activateOnStart)
            {
                cachedVal = attributes.GetAttribute(attributeTrigger);
                if (useSpecifiedValue)
                {
                    Activate(cachedVal == attributeValue);
                }
                else if (!deactivateOnOne)
                {
                    Activate(cachedVal != 0);
                }
                else
                {
                    Activate(cachedVal == 0);
                }
            }
        }
	}
		
	void Update () 
	{
        if (animation_queue == null)
        {
            animating = false;
        }
        else
        {
            animating = animation_queue.hasQueue;
        }
        // An isActive change is handled this frame, and an attribute change in the same frame is
        // read on the next one.
        if (isActive != wasActive)
        {
            wasActive = isActive;
            if (isActive)
            {
                OnActivate.Invoke();
            }
            else
            {
                OnDeactivate.Invoke();
            }
        }
        else if (attributeTrigger != string.Empty && attributes.GetAttribute(attributeTrigger) != cachedVal)
        {
            cachedVal = attributes.GetAttribute(attributeTrigger);
            // With useSpecifiedValue the element is active only at exactly attributeValue, by
            // default at any nonzero value, and with deactivateOnOne only at 0. For example, a
            // value of 1 activates it by default or with attributeValue 1, but deactivates it with
            // deactivateOnOne.
            if (useSpecifiedValue)
            {
                Activate(cachedVal == attributeValue);
            }
            else if (!deactivateOnOne)
            {
                Activate(cachedVal != 0);
            }
            else
            {
                Activate(cachedVal == 0);
            }
        }
	}
	
	public void Animate()
	{ 
        if (animation_queue == null)
            return;


		// Enter and Exit go only to a queue on this object, never to a parent's (a child such as a
		// message's highlight must not open or close its parent), and only when none is queued.
		if(canUse && !animation_queue.hasQueue && !parentqueue)
		{
			if(isActive)
				GetComponentInParent<AnimationQueue>().Enter();
			else
				GetComponentInParent<AnimationQueue>().Exit();
		}
	}
	public void Activate(bool setActive)
	{
		// Only a real change animates, so repeated calls with the same state do nothing.
		if(setActive != isActive)
		{
			isActive = setActive;
			Animate();
		}
	}

    private PlayerAttributes attributes;
    /// <summary>
    /// Holds the last attribute value seen, so Update reacts only when that value changes.
    /// </summary>
    private float cachedVal;
}
