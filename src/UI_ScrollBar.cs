/*
 * Dragging this handle scrolls MessageManager: OnMouseDown records a grab offset so the handle
 * doesn't jump, and DragOn turns its distance below the parent into a fraction of the parent
 * sprite's height.
 */
using UnityEngine;

public class UI_ScrollBar : MonoBehaviour {

	float drag_offset;

	public bool rigid_edges;

	void OnMouseDown() {

		float mouse_y = Camera.main.ScreenToWorldPoint( Input.mousePosition ).y;
		drag_offset = base.transform.position.y - mouse_y;
	}

	void OnMouseDrag() {
		DragOn();
	}


	void DragOn() {
		float mouse_y = Camera.main.ScreenToWorldPoint( Input.mousePosition ).y;
		float raw_percentage = (base.transform.parent.position.y - (mouse_y + drag_offset)) / base.transform.parent.GetComponent<SpriteRenderer>().size.y;
		// rigid_edges clamps the fraction between 0 and the share of dampened_total_height that
		// lies beyond panel_height.
		if(rigid_edges) raw_percentage = Mathf.Max(0, Mathf.Min( (MessageManager.Instance.dampened_total_height - MessageManager.Instance.panel_height) / MessageManager.Instance.dampened_total_height, raw_percentage));
		MessageManager.Instance.ScrollTo(raw_percentage * MessageManager.Instance.dampened_total_height / base.transform.parent.localScale.y);
	}
}
