/*
 * Stacks the non-empty TextMeshPro children from the top down and sizes a 3D BoxCollider to their
 * total height plus padding, then has the UI_MenuScroll recompute. UpdateMessageSize defers this
 * to the end of the frame. When GetListWidth comes within bottomPaddingWhenScrollbarFull of zero
 * or above, extra bottom padding is added and the scroll is updated again.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class MessageResizer : MonoBehaviour {

	public float width;

	public float height;

	public float containerY;

	public float containerX;

	public float padding;

	public float bottomPaddingWhenScrollbarFull;

	public UI_MenuScroll scroll;

	public bool moveBoxCollider = true;
	
	void Start () {
	}
	
	public void UpdateMessageSize() {
		
		StartCoroutine(WaitForAFrameThenResize());
		
	}
	
	IEnumerator WaitForAFrameThenResize () {
		
		// Measuring waits for the end of the frame, so text set earlier in the same frame is
		// already in place.
		yield return new WaitForEndOfFrame();
		
		float heightCount = 0f;
		
		TextMeshPro[] textMeshesInChildren = GetComponentsInChildren<TextMeshPro>();
		
		foreach(TextMeshPro textMesh in textMeshesInChildren) {

			textMesh.ForceMeshUpdate();
			if(textMesh.text==string.Empty) {
				continue;
			}

			float textHeight = textMesh.textBounds.size.y;
			textMesh.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, textHeight);
			// Each text's top edge sits at the running total: heights 1 and 0.5 put centres at
			// -0.5 and -1.25, for a total of 1.5.
			textMesh.transform.localPosition = new Vector2(0, -(textHeight/2)-heightCount);

			// The 0.15 for underlined text is added after positioning, so it only opens a gap
			// below that text.
			if(textMesh.text.ToLower().Contains("<underline>"))
				textHeight += 0.15f;

			heightCount+=textHeight;

		}
		
	
		height = heightCount+padding;
		
		GetComponent<BoxCollider>().size = new Vector2(width, height);
		GetComponent<BoxCollider>().center = new Vector2(0, moveBoxCollider ? -height/2 : 0);

		scroll.SetValues();

		// With P = 1, a list width of -0.4 adds min(1, 0.6) = 0.6, a width of 0.3 adds 1, and -1.2
		// adds nothing. The centre then moves down by P/2 whatever amount was added, and SetValues
		// runs again.
		if(bottomPaddingWhenScrollbarFull > 0 && scroll.GetListWidth() > -bottomPaddingWhenScrollbarFull)
		{
			float bottomPadding = Mathf.Min(bottomPaddingWhenScrollbarFull, bottomPaddingWhenScrollbarFull+scroll.GetListWidth());
			height += bottomPadding;
		
			GetComponent<BoxCollider>().size = new Vector2(width, height);
			GetComponent<BoxCollider>().center = new Vector2(0, (moveBoxCollider ? -height/2 : 0) - bottomPaddingWhenScrollbarFull/2);

			scroll.SetValues();
		}
	}
}
