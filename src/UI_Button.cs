/*
 * Turns mouse events on a collider into UnityEvents for hover, press and click. These are gated by
 * a disabled state, a short click lockout, a running AnimationQueue on the same object and an
 * enabled RequiresConfirmation. In click-to-highlight mode the first click only selects the button
 * and shows its hover state, and a later click fires. The static lastSelected keeps at most one
 * button selected at a time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

[System.Serializable]
public class ClickEvent : UnityEvent{}

public class UI_Button : MonoBehaviour 
{
	public ClickEvent OnClick, OnDown;
	public UnityEvent OnHoverEnter;
	public UnityEvent OnHoverExit;
    public bool clickToHighlight;

    public bool mouseExitOnColliderDisable;
    private Collider theCollider;
    private Collider2D theCollider2D;
    private bool isEnabled = true;

	private bool selected;

    private int disable_for_frames;

    private bool colliderWasEnabled = true;

    public static UI_Button lastSelected;
	public void Start () 
	{
        theCollider = GetComponent<Collider>();
        theCollider2D = GetComponent<Collider2D>();
	}
    public void Update()
    {
        // Fires the exit event once when the collider goes from enabled to disabled. The 3D
        // collider is checked before the 2D one.
        if (mouseExitOnColliderDisable)
        {
            if (theCollider)
            {
                if (theCollider.enabled != colliderWasEnabled && !theCollider.enabled)
                {
                    OnMouseExit();
                }
                colliderWasEnabled = theCollider.enabled;
            }
            else if (theCollider2D)
            {
                if (theCollider2D.enabled != colliderWasEnabled && !theCollider2D.enabled)
                {
                    OnMouseExit();
                }
                colliderWasEnabled = theCollider2D.enabled;
            }
        }
    }
	void OnMouseDown()
	{

        if (!isEnabled)
            return;
        if (disable_for_frames > 0)
            return;
		MouseDown();
	}
	
	public void MouseDown()
	{ 
		// In click-to-highlight mode only a selected button raises OnDown.
		if(clickToHighlight && !selected)
			return;
        if (GetComponent<AnimationQueue>() && GetComponent<AnimationQueue>().hasQueue)
        {
            return;
        }
        OnDown.Invoke();
	}
	
	void OnMouseEnter()
	{
        if (!isEnabled)
            return;
		// Click-to-highlight buttons take their hover state from Select and DeSelect instead of
		// from the pointer.
		if(!clickToHighlight)
			MouseEnter();
	}
	
	public void MouseEnter()
	{
        if (GetComponent<AnimationQueue>() && GetComponent<AnimationQueue>().hasQueue)
        {
            return;
        }
        OnHoverEnter.Invoke();
	}
	
	void OnMouseExit()
	{
        if (!isEnabled)
            return;
        if (!clickToHighlight)
            MouseExit();
	}
	
	public void MouseExit()
	{
        if (GetComponent<AnimationQueue>() && GetComponent<AnimationQueue>().hasQueue)
        {
            return;
        }
        OnHoverExit.Invoke();
	}
    public void OnClickTrigger()
    {
        // Lets code send a click through the same checks as a real mouse release.
        OnMouseUpAsButton();
    }
	void OnMouseUpAsButton()
	{
        if (!isEnabled)
            return;
        if (disable_for_frames > 0)
            return;
        if (GetComponent<AnimationQueue>() && GetComponent<AnimationQueue>().hasQueue)
        {
            return;
        }
        // The first click on an unselected highlight button only selects it.
        if (clickToHighlight && !selected)
		{
			Select();
			return;
		}
        if(GetComponent<RequiresConfirmation>() != null && GetComponent<RequiresConfirmation>().enabled)
        {
            GetComponent<RequiresConfirmation>().OpenBarrier();
            return;
        }
		OnClick.Invoke();
	}
	
	public void Select()
	{
		if(lastSelected != null)	lastSelected.DeSelect();
		lastSelected = this;
		
		if(clickToHighlight && !selected)
			MouseEnter();
		
		selected = true;
	}
	
	public void DeSelect()
	{
		lastSelected = null;
		if(clickToHighlight && selected)
			MouseExit();
		
		selected = false;
	}

    public void SetEnabled(bool waxMuseum = true)
    {
        // The exit is raised before isEnabled turns false, because OnMouseExit returns early once
        // the button is disabled.
        if (!waxMuseum && mouseExitOnColliderDisable)
        {
            if (theCollider)
            {
                OnMouseExit();
            }
            else if (theCollider2D)
            {
                OnMouseExit();
            }
        }
        isEnabled = waxMuseum;
    }


    /// <summary>
    /// Must run as a coroutine. It blocks presses and clicks until the counter drops to 0 after two
    /// end-of-frame waits, and the equality checks stop the countdown if the counter was changed in
    /// the meantime.
    /// </summary>
    public IEnumerator DisableForOneFrame()
    {
        disable_for_frames = 2;
        yield return new WaitForEndOfFrame();
        if (disable_for_frames == 2)
        {
            disable_for_frames--;
            yield return new WaitForEndOfFrame();
            if (disable_for_frames == 1)
            {
                disable_for_frames--;
            }


        }
    }
}
