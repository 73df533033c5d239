/*
 * Scrolls a list vertically behind a fixed viewport and moves a handle along a scroll bar to
 * match. percent (0..1) is the target position, set by clicking the bar, dragging the handle or
 * the list, or turning the mouse wheel. Update clamps percent, places the handle, and eases
 * smoothedPercent toward it before moving listContainer. SetValues measures the colliders on the
 * list, viewport, bar and handle, and must run before input or Update use the derived sizes; Start
 * calls it and then attaches the input listeners.
 */
using UnityEngine;

public class UI_MenuScroll : MonoBehaviour {

	public GameObject listContainer;
	public GameObject itemBounds;
	public GameObject scrollContainer;
	public GameObject scrollHandle;
	public GameObject scrollBounds;
	public float maxScrollSpeed = 5f;
	public float minScrollGrainularity = .05f;
	public float percent;
	public float scrollAmount = 1;
	private float smoothedPercent;
	private float scrollWidth;
	private float scrollOffset;
	private float listWidth;
	private float listOffset;
	private float percentOfScrollInView;
	public float y_offset = 0f;
	private float bar_top;
	private float bar_bottom;
	private UI_Element element;
	public bool resizeScrollBubble = false;
	private float cached_y;
	private bool is_dragging;

	// Use this for initialization
	void Start() {
		element = GetComponentInParent<UI_Element> ();
		SetValues ();
		Component C;
		// Clicks on the bar make the scroll jump, while mouse down, drag and wheel events on the
		// list container drive the other handlers.
		C = scrollBounds.AddComponent(typeof(OnMouseDownListener));
		((OnMouseDownListener)C).onMouseDown.AddListener(MouseClick);
		C = listContainer.AddComponent(typeof(OnMouseDownListener));
		((OnMouseDownListener)C).onMouseDown.AddListener(MouseDragStart);
		((OnMouseDownListener)C).onClick = false;
		C = listContainer.AddComponent(typeof(OnMouseDragListener));
		((OnMouseDragListener)C).onMouseDrag.AddListener(MouseDrag);
		C = listContainer.AddComponent(typeof(OnMouseScrollListener));
		((OnMouseScrollListener)C).onMouseScroll.AddListener(MouseScroll);
		if (scrollBounds.GetComponent<BoxCollider> ()) {
			BoxCollider bc = scrollBounds.GetComponent<BoxCollider> ();
			// World y of the bar collider's top and bottom, computed with this object's scale and
			// position rather than the bar's; a 2D collider, if present, overrides the 3D result.
			bar_top = bc.center.y*transform.lossyScale.y +transform.position.y + bc.size.y/2f*transform.lossyScale.y;
			bar_bottom = bar_top - bc.size.y*transform.lossyScale.y;
		}
		if (scrollBounds.GetComponent<BoxCollider2D> ()) {
			BoxCollider2D bc = scrollBounds.GetComponent<BoxCollider2D> ();
			bar_top = bc.offset.y*transform.lossyScale.y+transform.position.y + bc.size.y/2f*transform.lossyScale.y;
			bar_bottom = bar_top - bc.size.y*transform.lossyScale.y;
		}
	}

	/// <summary>
	/// listWidth is the travel distance: the list height minus the viewport height, both scaled to
	/// world size. Example: a list 10 tall behind a viewport 4 tall gives listWidth 6 and
	/// percentOfScrollInView 0.4.
	/// </summary>
	public void SetValues(){
		Vector2 size = Vector2.zero;
		Vector2 center = Vector2.zero;
		if (listContainer.GetComponent<BoxCollider> ()) {
			size = listContainer.GetComponent<BoxCollider> ().size;
			center = listContainer.GetComponent<BoxCollider> ().center;
		}else if (listContainer.GetComponent<BoxCollider2D> ()) {
			size = listContainer.GetComponent<BoxCollider2D> ().size;
			center = listContainer.GetComponent<BoxCollider2D> ().offset;
		}
		size = new Vector2(size.x*listContainer.transform.lossyScale.x,size.y*listContainer.transform.lossyScale.y);
		center = new Vector2(center.x*listContainer.transform.lossyScale.x,center.y*listContainer.transform.lossyScale.y);
		Vector2 itemSize = Vector2.zero;
		Vector2 itemCenter = Vector2.zero;
		if (itemBounds.GetComponent<BoxCollider> ()) {
			itemSize = itemBounds.GetComponent<BoxCollider> ().size;
			itemCenter = itemBounds.GetComponent<BoxCollider> ().center;
		} else if (itemBounds.GetComponent<BoxCollider2D> ()) {
			itemSize = itemBounds.GetComponent<BoxCollider2D> ().size;
			itemCenter = itemBounds.GetComponent<BoxCollider2D> ().offset;
		}
		itemSize = new Vector2(itemSize.x*itemBounds.transform.lossyScale.x,itemSize.y*itemBounds.transform.lossyScale.y);
		itemCenter = new Vector2(itemCenter.x*itemBounds.transform.lossyScale.x,itemCenter.y*itemBounds.transform.lossyScale.y);
		listWidth = size.y - itemSize.y;
		listOffset = itemCenter.y - center.y;
		// Every call resets the scroll to percent 1 with no easing.
		percent = 1f;
		smoothedPercent = 1f;
		percentOfScrollInView = itemSize.y / size.y;
		if (resizeScrollBubble) {
			scrollHandle.transform.localScale = new Vector3 (scrollHandle.transform.localScale.x, percentOfScrollInView, scrollHandle.transform.localScale.z);
		}

		Vector2 sbSize = Vector2.zero;
		Vector2 sbCenter = Vector2.zero;
		if (scrollBounds.GetComponent<BoxCollider> ()) {
			sbSize = scrollBounds.GetComponent<BoxCollider> ().size;
			sbCenter = scrollBounds.GetComponent<BoxCollider> ().center;
		} else if (scrollBounds.GetComponent<BoxCollider2D> ()) {
			sbSize = scrollBounds.GetComponent<BoxCollider2D> ().size;
			sbCenter = scrollBounds.GetComponent<BoxCollider2D> ().offset;
		}
		Vector2 shSize = Vector2.zero;
		Vector2 shCenter = Vector2.zero;
		if (scrollHandle.GetComponent<BoxCollider> ()) {
			shSize = scrollHandle.GetComponent<BoxCollider> ().size;
			shCenter = scrollHandle.GetComponent<BoxCollider> ().center;
		} else if (scrollHandle.GetComponent<BoxCollider2D> ()) {
			shSize = scrollHandle.GetComponent<BoxCollider2D> ().size;
			shCenter = scrollHandle.GetComponent<BoxCollider2D> ().offset;
		}
		if (resizeScrollBubble) {
			shSize = new Vector2(shSize.x*percentOfScrollInView,shSize.y*percentOfScrollInView);
			shCenter = new Vector2(shCenter.x*percentOfScrollInView,shCenter.y*percentOfScrollInView);
		}
		// The bar's travel comes from the unscaled x sizes of the bar and handle colliders.
		scrollWidth = sbSize.x - shSize.x;
		scrollOffset = shCenter.x - sbCenter.x;
		// A list that fits inside the viewport hides this sprite and the bar, and every input
		// handler returns early.
		if (listWidth <= 0f) {
			GetComponent<SpriteRenderer> ().enabled=false;
			scrollBounds.GetComponent<SpriteRenderer>().enabled=false;
		} else {
			GetComponent<SpriteRenderer> ().enabled=true;
			scrollBounds.GetComponent<SpriteRenderer>().enabled=true;
		}

	}

	void OnMouseDrag(){
		if (listWidth <= 0f) {
			return;
		}
		if (element.isActive) {
			// The pointer's y in scrollContainer's local space maps to percent across plus or
			// minus half of scrollWidth.
			float localPos = scrollContainer.transform.InverseTransformPoint (Camera.main.ScreenToWorldPoint (Input.mousePosition)).y;
			percent = Mathf.InverseLerp (-(scrollWidth/2f), scrollWidth/2f, localPos);
		}
	}

	public void MouseClick(){
		if (listWidth <= 0f) {
			return;
		}
		if (element.isActive) {
			float mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition).y;
			// The bar's bottom maps to 0 and its top to 1.
			percent = Mathf.InverseLerp (bar_bottom, bar_top, mousePos);
		}
	}

	public void MouseScroll(){
		if (listWidth <= 0f) {
			return;
		}
		if (element.isActive) {
			float ammount = Input.GetAxis("Mouse ScrollWheel");
			// Example: percent 0.5, a wheel value of 0.1 and scrollAmount 1 give 0.6; the result
			// is clamped to 0..1.
			percent = Mathf.Max(0f,Mathf.Min(1f,percent + ammount*scrollAmount));
		}
	}
	public void MouseDragStart(){
		if (listWidth <= 0f) {
			return;
		}
		if (element.isActive) {
			cached_y = Camera.main.ScreenToWorldPoint (Input.mousePosition).y;
		}
	}
	public void MouseDrag(){
		if (listWidth <= 0f) {
			return;
		}
		if (element.isActive) {
			float mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition).y;
			// The pointer must move more than 0.1 world units before dragging begins; once
			// is_dragging is set, every later move applies.
			if (Mathf.Abs(cached_y - mousePos) > .1f || is_dragging) {
				float change = cached_y - mousePos;
				// Dragging down raises percent by the distance divided by listWidth, so with
				// listWidth 6 a 0.6 drag adds 0.1. Update clamps the result.
				percent += change/listWidth;
				cached_y = mousePos;
				is_dragging = true;
			}
		}
	}

	// Update is called once per frame
	void Update () {
		if (percent > 1f) {
			percent = 1;
		} else if (percent < 0f) {
			percent = 0;
		}
		if (resizeScrollBubble) {
			scrollHandle.transform.localPosition = new Vector3 (scrollHandle.transform.localPosition.x, (percent * scrollWidth) - scrollWidth, scrollHandle.transform.localPosition.z);
		} else {
			// The handle runs from scrollOffset minus half of scrollWidth at percent 0 to
			// scrollOffset plus half at percent 1.
			scrollHandle.transform.localPosition = new Vector3 (scrollHandle.transform.localPosition.x, (percent * scrollWidth) + scrollOffset - scrollWidth/2f, scrollHandle.transform.localPosition.z);
		}
		if (smoothedPercent != percent) {
			// Each step is the remaining gap times listWidth times deltaTime, clamped to the grain
			// and speed limits. Example: a gap of 0.5 with listWidth 6 at 0.016 s gives 0.048,
			// which is raised to the 0.05 minimum.
			smoothedPercent += Mathf.Sign(percent-smoothedPercent)*Mathf.Clamp((Mathf.Abs(percent-smoothedPercent)*listWidth*Time.deltaTime),minScrollGrainularity,maxScrollSpeed);
			// Snapping once within one grain keeps the minimum step from overshooting back and
			// forth around the target.
			if (Mathf.Abs (percent - smoothedPercent) < minScrollGrainularity) {
				smoothedPercent = percent;
			}	
		}
		// percent 1 puts the list at its lowest local y, and percent 0 raises it by listWidth.
		// Example: listWidth 6 with zero offsets gives -3 at percent 1 and 3 at percent 0.
		listContainer.transform.localPosition = new Vector3 (listContainer.transform.localPosition.x, ((1f-smoothedPercent) * listWidth) + listOffset - listWidth/2f + y_offset, listContainer.transform.localPosition.z);
	}

	public float GetListWidth () {
		return listWidth;
	}
}
