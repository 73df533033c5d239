/*
 * Moves a gallery image between its grid slot and a fullscreen view. SetImage records
 * stillHolder's grid position and scale, and each Update eases fullscreenPercent toward 1 or 0 and
 * blends stillHolder between the grid values and the fullscreen target. Any change of isFullscreen
 * removes the animated copy.
 */
using UnityEngine;

public class GalleryPageEntity : MonoBehaviour
{
	[Header("Setup")]
	public GameObject stillHolder;
	public GameObject animatedHolder;
	public UI_Element animatedRenderer;
	public BoxCollider2D collider;
	public SpriteRenderer leftPadding;
	public SpriteRenderer rightPadding;
	public SpriteRenderer newGlow;
	public float transitionTime;
	[Header("Transition")]
	public float fullscreenScale = 1f;
	public AnimationCurve positionTimeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	public AnimationCurve scaleTimeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	public bool isFullscreen = false;
	public float fullscreenPercent = 0f;
	Vector3 positionInGrid;
	Vector3 scaleInGrid;
	public float horizontalOffset;
	GameObject image;
	GameObject animatedImage;
	GameObject animationObject;

	public bool isAnimated = false;
	bool wasFullscreen = false;
	public void SetSize(float sizeX)
	{
		// Both axes use the collider's x size so the aspect is kept; a sizeX of 2 on a collider 4
		// wide gives scale 0.5.
		Vector3 relativeScale = new Vector3(sizeX / collider.size.x, sizeX / collider.size.x, 1f);
		transform.localScale = new Vector3(relativeScale.x, relativeScale.y, 1f);
		scaleInGrid = stillHolder.transform.localScale;
	}

	public void SetImage(GameObject stillImage, GameObject animatedImage)
	{
		this.image = stillImage;
		this.animatedImage = animatedImage;

		// Assigning transform.parent keeps the world transform and so alters localScale, so the
		// image's local scale is saved here and restored after reparenting.
		Vector3 inheretedScale = image.transform.localScale;
		image.transform.parent = stillHolder.transform;
		image.transform.localPosition = Vector3.zero;
		image.transform.localScale = inheretedScale;

		scaleInGrid = stillHolder.transform.localScale;
		positionInGrid = new Vector3(stillHolder.transform.localPosition.x, stillHolder.transform.localPosition.y, stillHolder.transform.localPosition.z);
	}

	void Start()
	{
		animatedHolder.SetActive(false);
		animatedRenderer.isActive = false;

		HidePadding();

		
	}

	void HidePadding()
	{
		leftPadding.enabled = false;
		rightPadding.enabled = false;
	}

	void ShowPadding()
	{
		leftPadding.enabled = true;
		rightPadding.enabled = true;
	}

	void Update()
	{
		if (this.isFullscreen)
		{
			// With transitionTime 0.5 the percent rises by 2 per second and reaches 1 in half a
			// second; a zero transitionTime jumps straight to 1.
			fullscreenPercent = Mathf.Min(1f, fullscreenPercent + Time.deltaTime / transitionTime);
			if (GalleryManager.Instance.showFullscreenPaddingImages)
			{
				ShowPadding();
			}
		}
		else
		{
			fullscreenPercent = Mathf.Max(0f, fullscreenPercent - Time.deltaTime / transitionTime);
			HidePadding();
		}

		//If exiting or entering fullscreen, remove the animation
		if (isFullscreen != wasFullscreen)
		{
			// wasFullscreen holds the last seen state so the animation is removed once per toggle,
			// not every frame.
			this.wasFullscreen = isFullscreen;
			RemoveAnimation();
		}

		Vector3 newPosition = new Vector3(0f, 0f, 0f);
		// Any nonzero percent, even mid-transition, pulls the holder forward in z so it draws in
		// front of the grid.
		if (fullscreenPercent > 0.0f)
		{
			//move closer to camera
			newPosition.z = -500f;
		}
		else
		{
			newPosition.z = 0f;
		}
		float a_t = positionTimeCurve.Evaluate(fullscreenPercent);
		float s_t = scaleTimeCurve.Evaluate(fullscreenPercent);
		
		//calculate the correct position
		Transform originalParent = stillHolder.transform.parent.transform;

		// For an unrotated parent the fullscreen target puts the holder at world x
		// horizontalOffset and world y 0; a parent at x 3 with scale 2 and offset 1 gives local x
		// (-3 + 1) / 2 = -1.
		newPosition.x = positionInGrid.x * (1 - a_t) + (-originalParent.position.x + horizontalOffset) / originalParent.localScale.x * a_t;
		newPosition.y = positionInGrid.y * (1 - a_t) + -originalParent.position.y / originalParent.localScale.y * a_t;

		stillHolder.transform.localPosition = newPosition;
		// Scale blends on its own curve from the grid scale to a uniform fullscreenScale, so
		// position and scale can ease at different rates.
		stillHolder.transform.localScale = scaleInGrid * 1 * (1 - s_t) + new Vector3(fullscreenScale, fullscreenScale, fullscreenScale) * s_t;
	}

	public void AddAnimation()
	{
		isAnimated = true;
		animatedHolder.SetActive(true);

		animationObject = GameObject.Instantiate(animatedImage, Vector3.zero, Quaternion.identity);
		animationObject.transform.parent = animatedHolder.transform;
		animationObject.transform.localPosition = new Vector3(0f, 0f, 1000f);

		// The animated renderer is switched on half a second later through FadeInAnimation.
		Invoke("FadeInAnimation", 0.5f);
	}


	private void FadeInAnimation()
	{
		animatedRenderer.isActive = true;
	}

	public void RemoveAnimation()
	{
		isAnimated = false;

		animatedHolder.SetActive(false);
		animatedRenderer.isActive = false;
		// Destruction waits the same half second and targets the current instance, so a new
		// AddAnimation within that delay keeps its own animationObject.
		Destroy(animationObject, .5f);
	}

	void DestroyAnimation()
	{
		Destroy(animationObject);
	}
}
