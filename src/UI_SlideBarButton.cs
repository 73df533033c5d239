/*
 * Represents one button of the slide bar. Initialize stores the bar and the click callback, sizes
 * each icon to the collider's height and, when width is variable, widens the collider to the
 * widest icon's aspect ratio. A press records its x, and moving more than 0.1 world units hands
 * the drag to the bar. A release with no drag, where the press started inside the strip, plays the
 * click sound and asks the bar to select this button.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using TMPro;
using FMODUnity;

public class UI_SlideBarButton : MonoBehaviour
{
	[Header("Setup")]
	public List<GameObject> icons = new List<GameObject>();
	public GameObject middleGlow;
	public float middleGlowScale = 1.02f;
	public GameObject clickSound;
	List<Sprite> iconSprites = new List<Sprite>();

	[Header("Runtime info")]
	public float width;
	public float height;
	public string text;
	public float visibilityInterpolator;

	UI_SlideBar slideBar;
	Sprite middleGlowSprite;
	public UnityEvent onClick;

	bool hasVariableWidth;

	public float middleGlowPercent = 0;

	bool isDisabled = false;

	BoxCollider colliderz;
	float maxRatio = 0;

	float startingMouseX;

	public void Initialize(UI_SlideBar slideBar, List<Sprite> icons, UnityAction onClick, string text = "", bool hasVariableWidth=true, bool isDisabled = false, Sprite middleGlowSprite = null)
	{
		this.slideBar = slideBar;
		iconSprites = icons;

		if (middleGlowSprite != null)
			this.middleGlowSprite = middleGlowSprite;

		this.text = text;

		this.hasVariableWidth = hasVariableWidth;

		this.onClick = new UnityEvent();
		this.onClick.AddListener(onClick);



		colliderz = GetComponent<BoxCollider>();
		width = height = colliderz.size.y;


		maxRatio = 0;
		for (int i = 0; i < iconSprites.Count; i++)
		{
			Sprite iconSprite = iconSprites[i];
			// Sprite i goes into icon object i, so the icons list needs at least as many entries
			// as the sprite list.
			LoadImageThing(iconSprite, this.icons[i]);
		}

		if (this.middleGlowSprite != null)
			LoadImageThing(this.middleGlowSprite, middleGlow);


		if (this.hasVariableWidth)
		{
			// A height of 1 and a widest sprite of 2:1 give a width of 2; with no non-null sprite,
			// maxRatio stays 0 and so does the width.
			width = colliderz.size.y * maxRatio;
			
			colliderz.size = new Vector3(width, colliderz.size.y, colliderz.size.z);
		}

		

		SetDisabled(isDisabled);
	}

	void LoadImageThing(Sprite icon, GameObject whereToPutIt)
	{


		SpriteRenderer iconRenderer = whereToPutIt.GetComponent<SpriteRenderer>();
		iconRenderer.sprite = icon;

		if (icon != null)
		{
			// Scales the sprite so its height fills the collider: a collider height of 1 and a
			// sprite height of 0.5 give a scale of 2, multiplied by middleGlowScale for the glow.
			iconRenderer.transform.localScale = new Vector3((colliderz.size.y/icon.bounds.size.y)*((whereToPutIt == middleGlow)?middleGlowScale:1), (colliderz.size.y/icon.bounds.size.y)*((whereToPutIt == middleGlow)?middleGlowScale:1), 1);
			float newRatio = icon.bounds.size.x/icon.bounds.size.y;
			if (newRatio > maxRatio)
				maxRatio = newRatio;
		}
	}

	public void SetDisabled(bool isDisabled = true)
	{
		this.isDisabled = isDisabled;
		foreach(GameObject icon in icons)
		{
			SpriteRenderer rend = icon.GetComponent<SpriteRenderer>();
			rend.color = new Color(isDisabled?0.3f:1, isDisabled?0.3f:1, isDisabled?0.3f:1, rend.color.a);
		}
	}

	public bool GetDisabled()
	{
		return isDisabled;
	}

	void OnMouseUpAsButton()
	{
		if (!slideBar.IsXInBounds(startingMouseX))
			return;

		if (!slideBar.isDragging)
		{
			clickSound.GetComponent<StudioEventEmitter>().Play();
			slideBar.SelectButton(this);
		}
	}

	void OnMouseDown()
	{
		startingMouseX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
	}
	
	public void OnMouseDrag()
	{
		if (slideBar.isDragging)
			return;
		if (!slideBar.IsXInBounds(startingMouseX))
			return;

		if (Mathf.Abs (startingMouseX - Camera.main.ScreenToWorldPoint(Input.mousePosition).x) > 0.1f)
		{
			// Resets the bar's last mouse x to the current point, so its first drag delta doesn't
			// jump from an old press.
			slideBar.OnMouseDown();
			slideBar.isDragging = true;
		}
	}
}
