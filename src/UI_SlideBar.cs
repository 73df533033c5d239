/*
 * Runs a horizontal strip of buttons that the user scrolls by dragging, with momentum, and that
 * settles with the selected button at its centre. Only the selected button's entry in positions
 * drives the layout. Each Update moves it by the drag or momentum delta, reselects whichever
 * button sits nearest zero, then places every other button beside it using scaled widths and
 * padding. Turning running off fades and lowers the buttons and disables their colliders and the
 * arrows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using FMODUnity;

public class UI_SlideBar : MonoBehaviour
{
	[Header("Setup")]
	public Transform uiContainer;
	public Transform buttonsContainer;
	public TooltipFader textDisplay;
	public UI_Element leftArrowUIElement;
	public UI_Element rightArrowUIElement;
	public GameObject slideButtonResource;
	public bool performEventOnSecondClick;
	public UnityEvent onChange;
	public float floatMovement = 0f;
	[Header("Page size of 0 is auto")]
	public int pageSize;
	public int selectedButton;
	public bool isDragging;

	private float currentMouseX;
	private float mouseDeltaX;
	/// <summary>
	/// This is half the collider's width. Positions are measured from the strip's centre, so plus
	/// or minus this value marks a visible edge.
	/// </summary>
	private float colliderWidth;
	private int lastButtonOnScreen;
	private int firstButtonOnScreen;
	private float startingMouseX;
	[Header("Options")]
	public bool useVariableWidth = true;
	public float buttonScale = 1f;
	public float selectedButtonScaleMultiplier = 1.5f;
	public float padding = 0.5f;
	[Header("Toggling the UI")]
	public bool running = true;
	bool wasRunning = true;
	public float appearSpeed = 1f;
	public float disappearSpeed = 2f;
	public float appearDistance = -0.5f;
	public float scaleUpSpeed = 1f;
	public float scaleDownSpeed = 1f;
	/// <summary>
	/// Sampled at the absolute position divided by colliderWidth, which is 0 at the centre and 1 at
	/// an edge. The default goes from fully visible at the centre to clear at an edge.
	/// </summary>
	public AnimationCurve alphaFalloffOnEdges = AnimationCurve.Linear(0, 1, 1, 0);
	[Header("Runtime info")]
	public List<UI_SlideBarButton> buttons = new List<UI_SlideBarButton>();
	private List<float> positions = new List<float>();

	void Start()
	{
		colliderWidth = GetComponent<BoxCollider>().size.x/2f;
		SetRunning(running);
	}

	public void SetRunning(bool value)
	{
		running = wasRunning = value;
		textDisplay.isEnabled = value;
		leftArrowUIElement.Activate(value);
		rightArrowUIElement.Activate(value);
		// This includes this object's own collider and every button's, so nothing can be pressed
		// or dragged while hidden.
		foreach(Collider collider in GetComponentsInChildren<Collider>())
		{
			collider.enabled = value;
		}
	}

	void Update()
	{
		if (Input.GetMouseButtonUp(0))
			isDragging = false;

		if (running != wasRunning)
			SetRunning(running);


		if (!running)
		{
			isDragging = false;
			mouseDeltaX *= 0.1f;
		}
		

		if (buttons.Count == 0)
			return;

		colliderWidth = GetComponent<BoxCollider>().size.x/2f;

		bool updatePositions = false;
		if (isDragging)
		{
			updatePositions = true;
			float newMouseX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
			mouseDeltaX = newMouseX-currentMouseX;
			currentMouseX = newMouseX;
		}
		else if (Mathf.Abs (mouseDeltaX)>0.01f)
		{
			updatePositions = true;
			mouseDeltaX *= 0.95f;
		}
		else
		{
			mouseDeltaX = 0;
			positions[selectedButton] *= 0.95f;
		}

		if (updatePositions)
		{
			// Resists dragging past the ends: once the first or last button is more than its
			// unscaled width plus half the padding from the centre, only a tenth of the movement
			// applies.
			if ((selectedButton == 0 || selectedButton == buttons.Count-1) && Mathf.Abs(positions[selectedButton]) > buttons[selectedButton].width + padding/2f)
				mouseDeltaX *= 0.1f;

			positions[selectedButton] += mouseDeltaX;

			SelectButtonInCenter();
		}

		UpdateButton(selectedButton, positions[selectedButton]);

		// Lays out the buttons to the right edge to edge. With the selected one at 0 and scaled
		// width 2, padding 0.5 and a next width of 1, x starts at 1, the next centre lands at 2,
		// and x moves on to 2.5. The last button whose centre is inside the strip is remembered
		// for paging.
		float x = positions[selectedButton] + GetButtonWidth(selectedButton)/2f;

		lastButtonOnScreen = selectedButton;

		for (int i = selectedButton+1; i < positions.Count; i++)
		{
			x += padding + GetButtonWidth(i)/2f;
			if (x < colliderWidth)
				lastButtonOnScreen = i;

			UpdateButton(i, x);
			x += GetButtonWidth(i)/2f;
		}
		x = positions[selectedButton] - GetButtonWidth(selectedButton)/2f;

		firstButtonOnScreen = selectedButton;
		for (int i = selectedButton-1; i >= 0; i--)
		{
			x -= padding + GetButtonWidth(i)/2f;
			if (x > -colliderWidth)
				firstButtonOnScreen = i;
			
			UpdateButton(i, x);
			x -= GetButtonWidth(i)/2f;
		}
		if (running)
		{
			if (selectedButton == 0)
			{
				SpriteRenderer aButton = leftArrowUIElement.gameObject.GetComponentInChildren<SpriteRenderer>();
				aButton.color = new Color(0.3f, 0.3f, 0.3f, aButton.color.a); 
				leftArrowUIElement.gameObject.GetComponentInParent<BoxCollider>().enabled = false;
			}
			else
			{
				SpriteRenderer aButton = leftArrowUIElement.gameObject.GetComponentInChildren<SpriteRenderer>();
				aButton.color = new Color(1f, 1f, 1f, aButton.color.a);
				leftArrowUIElement.gameObject.GetComponentInParent<BoxCollider>().enabled = true;
			}
			if (selectedButton == buttons.Count-1)
			{
				SpriteRenderer aButton = rightArrowUIElement.gameObject.GetComponentInChildren<SpriteRenderer>();
				aButton.color = new Color(0.3f, 0.3f, 0.3f, aButton.color.a); 
				rightArrowUIElement.gameObject.GetComponentInParent<BoxCollider>().enabled = false;
			}
			else
			{ 
				SpriteRenderer aButton = rightArrowUIElement.gameObject.GetComponentInChildren<SpriteRenderer>();
				aButton.color = new Color(1f, 1f, 1f, aButton.color.a);
				rightArrowUIElement.gameObject.GetComponentInParent<BoxCollider>().enabled = true;
			}
		}
	}

	void UpdateButton(int button, float xPosition)
	{
		// Eases visibility toward 1 or 0 at a rate scaled by how close the button is to the
		// centre, with a floor of 0.05. With appearSpeed 1, a centred button moves 10% a frame and
		// one at or past an edge moves 5%.
		buttons[button].visibilityInterpolator = Mathf.Lerp(buttons[button].visibilityInterpolator, running?1:0, Mathf.Max(0.05f, (running?appearSpeed:disappearSpeed)*0.1f*(1f-Mathf.Abs(positions[button]/colliderWidth))));
		float yValue = Mathf.Lerp(appearDistance, 0, buttons[button].visibilityInterpolator);

		// Scale eases toward the larger size for the selected button; because GetButtonWidth reads
		// this scale, neighbours spread apart smoothly.
		if (button == selectedButton)
		{
			float newScale = Mathf.Lerp(buttons[button].transform.localScale.x, selectedButtonScaleMultiplier*buttonScale, 0.1f*scaleUpSpeed);
			buttons[button].transform.localScale = new Vector3(newScale, newScale, 1);
		}
		else
		{
			float newScale = Mathf.Lerp(buttons[button].transform.localScale.x, buttonScale, 0.1f*scaleDownSpeed);
			buttons[button].transform.localScale = new Vector3(newScale, newScale, 1);
		}

		positions[button] = xPosition;

		// Seeds of index and index + 0.5 give each button its own bob on x and y; a floatMovement
		// of 0 turns it off.
		buttons[button].transform.localPosition = new Vector3(xPosition+RandomMovement(button)*floatMovement, yValue+RandomMovement(button+0.5f)*floatMovement, 0);



		float alpha = Mathf.Lerp(0, 1, buttons[button].visibilityInterpolator);
		alpha *= alphaFalloffOnEdges.Evaluate(Mathf.Abs(positions[button]/colliderWidth));

		foreach(GameObject icon in buttons[button].icons)
		{
			if (icon.GetComponent<UI_Object>() == null)
			{
				SpriteRenderer rend = icon.GetComponent<SpriteRenderer>();
				rend.color = new Color(rend.color.r, rend.color.g, rend.color.b, alpha);
			}
		}


		if (buttons[button].middleGlow != null)
		{
			// The glow fills in 0.8 s on the selected, enabled button and empties in 0.5 s
			// otherwise, never exceeding the button's alpha.
			if (button == selectedButton && !buttons[button].GetDisabled())
				buttons[button].middleGlowPercent = Mathf.Min(alpha, buttons[button].middleGlowPercent + Time.deltaTime/0.8f);
			else
				buttons[button].middleGlowPercent = Mathf.Max(0, Mathf.Min(alpha, buttons[button].middleGlowPercent - Time.deltaTime/0.5f));

			SpriteRenderer posMarker = buttons[button].middleGlow.GetComponent<SpriteRenderer>();
			posMarker.color = new Color(posMarker.color.r, posMarker.color.g, posMarker.color.b, buttons[button].middleGlowPercent);
		}
	}

	public void NextPage()
	{
		if (!running)
			return;
		// A fixed page moves pageSize buttons; otherwise it jumps to the first button past the
		// visible ones, clamped to the last button.
		if (pageSize > 0)
		{
			SelectButton(Mathf.Min(buttons.Count-1, selectedButton+pageSize));
		}
		else
		{
			SelectButton(Mathf.Min(buttons.Count-1, lastButtonOnScreen+1));
		}
	}

	public void PreviousPage()
	{
		if (!running)
			return;
		if (pageSize > 0)
		{
			SelectButton(Mathf.Max(0, selectedButton-pageSize));
		}
		else
		{
			SelectButton(Mathf.Max(0, firstButtonOnScreen-1));
		}
	}

	public void RemoveAllButtons()
	{
		while (buttons.Count > 0)
			RemoveButton(0);
	}

	public void RemoveButton(int buttonNumber)
	{
		// Keeps selectedButton pointing at the same button when one before it is removed, and on
		// the new last button when the selected last one is removed.
		if (buttonNumber < selectedButton || (selectedButton == buttons.Count-1 && selectedButton > 0))
			selectedButton--;

		UI_SlideBarButton thingToRemove = buttons[buttonNumber];
		buttons.Remove (thingToRemove);
		Destroy (thingToRemove.gameObject);
		positions.Remove (positions[buttonNumber]);
	}

	/// <summary>
	/// The first button added becomes selected, which fires onChange; each new button starts at
	/// position 0 until the next Update lays it out.
	/// </summary>
	public void AddButton(List<Sprite> icons, string text, UnityAction onSelect, bool isDisabled, Sprite middleGlowSprite = null)
	{
		bool isFirstButtonAdded = buttons.Count == 0;

		GameObject buttonObj = GameObject.Instantiate(slideButtonResource, new Vector3(0, 0, 0), default(Quaternion)) as GameObject;
		buttonObj.transform.SetParent(buttonsContainer.transform, false);
		UI_SlideBarButton button = buttonObj.GetComponent<UI_SlideBarButton>();
		
		button.Initialize(this, icons, onSelect, text, useVariableWidth, isDisabled, middleGlowSprite);

		buttons.Add (button);
		positions.Add(0);
		if (isFirstButtonAdded)
			SelectButton(0, true);

		UpdateButton (buttons.Count-1, positions[buttons.Count-1]);
		
		
	}

	float GetButtonWidth(int buttonNumber)
	{
		return buttons[buttonNumber].width * buttons[buttonNumber].transform.localScale.x;
	}

	/// <summary>
	/// Only the index and text change here; Update then slides the newly selected button to the
	/// centre from wherever it was laid out.
	/// </summary>
	public void SelectButton(int buttonNumber = 0, bool immediately = false)
	{
		selectedButton = buttonNumber;
		textDisplay.text = buttons[buttonNumber].text;
		onChange.Invoke();
	}
	
	public void SelectButton(UI_SlideBarButton slideBarButtonReference)
	{
		if (!running)
			return;
		if (performEventOnSecondClick && buttons[selectedButton] == slideBarButtonReference)
		{
			//Checks to see if it's already selected to perform the specific action. For example on minigames, when it's already selected, it will start the game
			if (!buttons[selectedButton].GetDisabled() && buttons[selectedButton].middleGlowPercent > 0.95f)
				//Checks to see if it's not disabled because it confirming a disabled button is not really something that should happen.
				buttons[selectedButton].onClick.Invoke();
		}
		else
		{

			int getIndex = buttons.IndexOf(slideBarButtonReference);
			if (getIndex != -1)
				SelectButton(getIndex);
		}
	}

	/// <summary>
	/// Walks from the selected button toward the centre while each neighbour is closer to zero, and
	/// stops at the first one that isn't. With positions -3, 0.4 and 2.4 and button 2 selected, it
	/// steps to 0.4, rejects -3 and selects button 1. A position of exactly 0 takes the rightward
	/// branch.
	/// </summary>
	public void SelectButtonInCenter()
	{
		float currentPosition = positions[selectedButton];
		int selectedIndex = selectedButton;
		float temp = currentPosition;
		int index = selectedButton;

		if (currentPosition > 0)
		{
			do
			{
				selectedIndex = index;
				currentPosition = temp;
				index--;
				if (index < 0)
					break;
				temp = positions[index];
			}
			while (Mathf.Abs(temp) < Mathf.Abs(currentPosition));
		}
		else
		{
			do
			{
				selectedIndex = index;
				currentPosition = temp;
				index++;
				if (index > buttons.Count-1)
					break;
				temp = positions[index];
			}
			while (Mathf.Abs(temp) < Mathf.Abs(currentPosition));
		}

		SelectButton(selectedIndex);
	}

	/// <summary>
	/// Adds two sines at different frequencies, so the result stays within plus or minus 0.5.
	/// </summary>
	float RandomMovement(float seed, float speed=1)
	{
		return Mathf.Sin(seed*38.5f+Time.time*speed/2f)/3f + Mathf.Sin(seed*18.5f+Time.time*speed)/6f;
	}

	public bool IsXInBounds(float x)
	{
		return Mathf.Abs(x) < colliderWidth;
	}

	//Events
	public void OnMouseDown()
	{
		currentMouseX = startingMouseX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
	}

	public void OnMouseDrag()
	{
		if (isDragging)
			return;

		// A drag only starts after 0.1 world units of movement, so a click with a little jitter
		// stays a click.
		if (Mathf.Abs (startingMouseX - Camera.main.ScreenToWorldPoint(Input.mousePosition).x) > 0.1f)
		{
			isDragging = true;
		}
	}
}
