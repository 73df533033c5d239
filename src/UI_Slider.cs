/*
 * Turns a horizontal drag along a track into a percent from 0 to 1 and moves the handle to match.
 * Update clamps the value, snaps it to snapTo when within 0.05, and rounds it when the slider is
 * binary.
 */
using UnityEngine;
using FMODUnity;
using UnityEngine.Events;

public class UI_Slider : MonoBehaviour
{
	public GameObject scrollContainer;
	public GameObject scrollHandle;
	public GameObject scrollBounds;
	private float scrollWidth;
	private float scrollOffset;

	public bool isBinary;

	public UnityEvent OnSlide;
	
	UI_Element element;
	public float percent = 1.0f;

	public float maxScrollSpeed = 5f;
	public float minScrollGrainularity = 0.05f;

	public float snapTo = 0.5f;

	void Start()
	{
		element = GetComponentInParent<UI_Element>();
		OnSlide.Invoke();
		SetValues();
	}

	public void SetValues()
	{
		// Travel is the bounds width minus the handle width: bounds of 4 and a handle of 1 give 3,
		// so percent 0 puts the handle at -1.5 minus the offset and percent 1 puts it at 1.5 minus
		// the offset.
		scrollWidth = scrollBounds.GetComponent<BoxCollider2D>().size.x - scrollHandle.GetComponent<BoxCollider2D>().size.x;
		scrollOffset = scrollHandle.GetComponent<BoxCollider2D>().offset.x - scrollBounds.GetComponent<BoxCollider2D>().offset.x;
	}
		
	void OnMouseDrag()
	{
		if (!element.isActive)
			return;
		
		float mousePos = scrollContainer.transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)).x;
		// InverseLerp clamps, so dragging past either end gives 0 or 1.
		percent = Mathf.InverseLerp(-scrollWidth/2, scrollWidth/2, mousePos);
		OnSlide.Invoke();
	}
	
	void OnMouseUp()
	{
		if (isBinary)
		{
			percent = Mathf.Round(percent);
			OnSlide.Invoke();
		}
	}

	void Update()
	{
		if (percent > 1)
			percent = 1;
		else 
		if (percent < 0)
			percent = 0;
		else
		if (Mathf.Abs(percent - snapTo) < 0.05f)
			percent = snapTo;
		
		if (isBinary)
		{
			percent = Mathf.Round(percent);
		}
		
		scrollHandle.transform.localPosition = new Vector3(percent*scrollWidth - scrollWidth/2 - scrollOffset, scrollHandle.transform.localPosition.y, scrollHandle.transform.localPosition.z);
	}
}
