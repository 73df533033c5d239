/*
 * Turns horizontal mouse drags into swipes with inertia, either between fullscreen images (when
 * on) or between gallery pages. The mouse callbacks track dragPosition while the pointer is held
 * and set a release velocity. Update then lets that velocity decay, moves to the neighbouring item
 * once the drag passes a boundary, and pulls the drag back to zero otherwise. The result goes to
 * GalleryManager as a horizontal offset.
 */
using UnityEngine;

public class GalleryFullscreenInteraction : MonoBehaviour
{
    private bool on;
    float dragPosition;
    float dragVelocity;
    float positionOffset;
    float mouseOffset;
	[HideInInspector()]
	public bool isDragging;
	/// <summary>
	/// Set by the first instance to wake; a later instance logs and leaves it unchanged.
	/// </summary>
	public static GalleryFullscreenInteraction Instance;

	private void Awake()
	{
		if (Instance != null)
        {
			Debug.Log("Oh ketchups, we can't have two Gallery Fullscreen Interactions!");
			return;
        }
		else
        {
			Instance = this;
		}
	}

	private void Update()
	{
		
		if(on)
        {
			// Calculate fullscreen drag
			float boundary = Camera.main.orthographicSize * Camera.main.aspect + GalleryManager.Instance.paddingBetweenFullscreenAssets / 2f;
			if (!isDragging)
			{
				// Inertia: velocity loses 5% per frame and is then added to the position.
				dragVelocity *= 0.95f;
				dragPosition += dragVelocity;
				if(dragPosition > boundary)
                {
					if(GalleryManager.Instance.HasPreviousEntry())
                    {
						GalleryManager.Instance.AdvanceToPreviousFullscreenImage();
						// Shifting by twice the boundary (18 in the example above) keeps the
						// visual position continuous relative to the newly shown image.
						dragPosition -= boundary * 2;
						dragVelocity = 0;
					}
				}
				else if(dragPosition < -boundary)
                {
					if (GalleryManager.Instance.HasNextEntry())
					{
						GalleryManager.Instance.AdvanceToNextFullscreenImage();
						dragPosition += boundary * 2;
						dragVelocity = 0;
					}
				}

				// Pulls back toward zero. The factor is 0.92 + |2v|, capped at 1, so with |v| of
				// 0.04 or more there is no pull, and with v = 0.01 the position shrinks to 0.94 of
				// itself each frame.
				dragPosition *= Mathf.Min(1f, 0.92f + Mathf.Abs(dragVelocity * 2f));
			}

			// Runs only while fullscreenAutoMoveTo is 0. This also applies while dragging, so a
			// drag past a full width moves to the next item.
			if(GalleryManager.Instance.fullscreenAutoMoveTo == 0)
            {
				if(GalleryManager.Instance.HasPreviousEntry() && dragPosition >= boundary * 2)
                {
					GalleryManager.Instance.AdvanceToPreviousFullscreenImage();
					dragPosition -= boundary * 2;
					// positionOffset is shifted too, so dragPosition = positionOffset + pointer
					// delta stays continuous for the drag still in progress.
					positionOffset -= boundary * 2;
					dragVelocity = 0;
				}
				if(GalleryManager.Instance.HasNextEntry() && dragPosition <= -boundary * 2)
                {
					GalleryManager.Instance.AdvanceToNextFullscreenImage();
					dragPosition += boundary * 2;
					positionOffset += boundary * 2;
					dragVelocity = 0;
				}
				

				// At the ends of the list, the drag cannot move past the last or first entry.
				if (!GalleryManager.Instance.HasNextEntry() && dragPosition < 0)
                {
					dragPosition = 0;
                }
				if (!GalleryManager.Instance.HasPreviousEntry() && dragPosition > 0)
				{
					dragPosition = 0;
				}
				GalleryManager.Instance.SetHorizontalOffsets(dragPosition);
			}
		}  
		else
        {
			// Calculate gallery page drag
			float boundary = (GalleryManager.Instance.betweenPagePadding + GalleryManager.Instance.visualBounds.size.x) / 2f;
			if (!isDragging)
			{
				dragVelocity *= 0.95f;
				dragPosition += dragVelocity;
				if (dragPosition > boundary)
				{
					if (GalleryManager.Instance.HasPreviousPage())
					{
						GalleryManager.Instance.PreviousPage();
						// The manager's currentPosition moves by a full page spacing in the
						// opposite direction to the page change.
						GalleryManager.Instance.currentPosition += boundary * 2f;
						dragPosition -= boundary * 2;
						dragVelocity = 0;
					}
				}
				else if (dragPosition < -boundary)
				{
					if (GalleryManager.Instance.HasNextPage())
					{
						GalleryManager.Instance.NextPage();
						GalleryManager.Instance.currentPosition -= boundary * 2f;
						dragPosition += boundary * 2;
						dragVelocity = 0;
					}
				}

				dragPosition *= Mathf.Min(1f, 0.92f + Mathf.Abs(dragVelocity * 2f));
			}

			if (GalleryManager.Instance.fullscreenAutoMoveTo == 0)
			{
				if (GalleryManager.Instance.HasPreviousPage() && dragPosition >= boundary * 2)
				{
					GalleryManager.Instance.PreviousPage();
					GalleryManager.Instance.currentPosition += boundary * 2f;
					dragPosition -= boundary * 2;
					positionOffset -= boundary * 2;
					dragVelocity = 0;
				}
				if (GalleryManager.Instance.HasNextPage() && dragPosition <= -boundary * 2)
				{
					GalleryManager.Instance.NextPage();
					GalleryManager.Instance.currentPosition -= boundary * 2f;
					dragPosition += boundary * 2;
					positionOffset += boundary * 2;
					dragVelocity = 0;
				}


                if (!GalleryManager.Instance.HasNextPage() && dragPosition < 0)
                {
                    dragPosition = 0;
                }
                if (!GalleryManager.Instance.HasPreviousPage() && dragPosition > 0)
                {
                    dragPosition = 0;
                }

                GalleryManager.Instance.SetPageHorizontalOffsets(dragPosition);
			}
		}
	}

	public void SetOn(bool on)
    {
		this.on = on;
    }

	public void OnMouseDown()
	{
		float screenX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
		mouseOffset = screenX;

		// Reset is dragging
		isDragging = false;
	}
	public void OnMouseDrag()
	{
		float screenX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
		// A drag starts only once the pointer has moved more than 0.1 world units from the press
		// point; after that every movement counts.
		if (Mathf.Abs(mouseOffset - screenX) > 0.1f || isDragging)
		{
			if (!isDragging)
			{
				
				if(on)
				{
					// On the first drag frame, the drag continues from where the content already
					// sits, not from zero.
					positionOffset = GalleryManager.Instance.GetEntity(GalleryManager.Instance.currentEntry).horizontalOffset;
				}
				else
                {
					positionOffset = GalleryManager.Instance.pagePositionOffset;
				}

				
			}
			dragPosition = positionOffset + (screenX - mouseOffset);
			isDragging = true;
		}
	}
	public void OnMouseUp()
	{
		if(isDragging)
        {
			float screenX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
			// Velocity is the pointer movement since the last drag frame, in world units per
			// frame, and Update's inertia then uses it.
			dragVelocity = positionOffset + (screenX - mouseOffset) - dragPosition;
		
		}

		isDragging = false;

	}
	/// <summary>
	/// A release with no drag acts as a tap, and in fullscreen mode it toggles the fullscreen UI.
	/// </summary>
	private void OnMouseUpAsButton()
	{
		// If not dragging, button click behavior goes here
		if (!isDragging)
		{

			if (on)
			{
				GalleryManager.Instance.ToggleFullscreenUI();
			}
		}
	}

}
