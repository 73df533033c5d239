/*
 * Lays out one entry of the message panel, either text through SetText or an image through
 * SetImage. It sizes a background, a highlight sprite and a BoxCollider2D around a top-left
 * origin, then shifts the object left by half its width. updateIntersectedCollider trims the
 * collider to the parent MessageManager's visible band, and the mouse handlers tell a click from a
 * drag. For input messages, EventOptionLoadEvent normalises the typed answer, stores it with a
 * success flag, echoes it and loads the option's event.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class Message : MonoBehaviour {

	public GameObject text_object;

	public GameObject image_object;

	public GameObject highlight_object;

	public GameObject background_object;

	public GameObject visuals_container_object;

	public GameObject left_arrow;

	public GameObject right_arrow;
	
	/// <summary>
	/// Overwritten by SetText and SetImage; SetVisualsToBounds and updateIntersectedCollider size
	/// everything from it.
	/// </summary>
	public float height = 0.2f;
	public Vector2 colliderPaddingHorizontal = new Vector2(0, 0);
	public Vector2 colliderPaddingVertical = new Vector2(0, 0);

	public Color text_highlight_start_color;
	public Color text_highlight_end_color;
	public Gradient text_highlight_gradient;

	public Color image_highlight_start_color;
	public Color image_highlight_end_color;
	public Gradient image_highlight_gradient;

	public Sprite large_sprite;
	public Sprite small_sprite;
	/// <summary>
	/// SetText compares the highlight width against this; below it the small sprite is used.
	/// </summary>
	public float small_sprite_threshold;

	public AnimationQueue messageAnimator;
	public Material imageMat;

	/// <summary>
	/// Taken from the panel width in Awake and replaced by x_size in SetImage.
	/// </summary>
	private float width;

	public Vector2 text_padding;

	/// <summary>
	/// Changed only through SetOriginalText; SetText leaves it alone.
	/// </summary>
	private string original_text;

	/// <summary>
	/// Null is read as white by GetMessageState.
	/// </summary>
	private Color? background_color;
	private Color? tint_color;

	public EventOption event_option;
	public MessageManager.MessageType messageType;

	/// <summary>
	/// Captured from the prefab's text in Awake. SetText measures with it, then switches to
	/// desired_alignment.
	/// </summary>
	public TextAlignmentOptions initial_alignment;
	public TextAlignmentOptions desired_alignment;

	// Use this for initialization
	public void Awake () {
		// Order matters: width and initial_alignment must be set before SetText lays out with
		// them. The prefab's own text is then re-applied so its bounds get computed.
		width = MessageManager.Instance.panel_width;
		initial_alignment = text_object.GetComponent<TextMeshPro>().alignment;
		SetText(text_object.GetComponent<TextMeshPro>().text);
	}
	
	public void Start () {

	}
	
	/// <summary>
	/// Layout runs twice: first with the old height, then again after height is recomputed from the
	/// rendered text. A fontSize of zero or less keeps the current size.
	/// </summary>
	public void SetText(string text, float fontSize=-1) {

		SetVisualsToBounds();

		text_object.GetComponent<TextParser>().ParseAngleBrackets(text);

		TextMeshPro textMesh = text_object.GetComponent<TextMeshPro>();
		textMesh.alignment=this.initial_alignment;

		if(fontSize>0)
			textMesh.fontSize = fontSize;

		textMesh.ForceMeshUpdate();
		// Padding is added on both sides: text 1.0 high with padding y 0.1 gives 1.2. height uses
		// the mesh bounds, while the highlight uses textBounds.
		float height = textMesh.bounds.size.y + text_padding.y*2;
		float highlightHeight = textMesh.textBounds.size.y+text_padding.y*2;
		float highlightWidth = textMesh.textBounds.size.x+text_padding.x*2;

		// Input messages ignore the text size and use a fixed box, 1.1 high and 14 wide, plus
		// padding.
		if(messageType.is_input) {
			float riddleheight = 1.1f;
			height = riddleheight+text_padding.y*2;
			highlightHeight = riddleheight+text_padding.y*2;
			highlightWidth = 14+text_padding.x*2;
		}

		// Checked on the raw text, case-insensitively; underlined text gets 0.15 of extra height.
		if(text.ToLower().Contains("<underline>"))
			height += 0.15f;

		this.height = height;

		// Empty text leaves the highlight as it was.
		if(textMesh.text!=string.Empty) {

			float sizeAddition = 1f;

			// The test uses a margin of 1, but the small sprite is sized with 0.8. Highlight width
			// 3, a wide panel and threshold 5 give min(4, panel) = 4, which is below 5, so the
			// small sprite is drawn 3.8 wide.
			if(Mathf.Min(highlightWidth+sizeAddition, MessageManager.Instance.panel_width) < small_sprite_threshold)
			{
				highlight_object.GetComponent<SpriteRenderer>().sprite = small_sprite;

				sizeAddition = 0.8f;
			}
			else
			{
				highlight_object.GetComponent<SpriteRenderer>().sprite = large_sprite;
					
			}

			// Width is capped at the panel width and height is 3.5 times the highlight height. The
			// sprite is centred horizontally, with its centre half a highlight plus one padding
			// below the top.
			highlight_object.GetComponent<SpriteRenderer>().size = new Vector2(Mathf.Min(highlightWidth+sizeAddition, MessageManager.Instance.panel_width), highlightHeight*3.5f);
			highlight_object.transform.localPosition = new Vector2(width/2, -(highlightHeight/2f)-text_padding.y);

			var highlight_ui_object = highlight_object.GetComponent<UI_Object>();

			// With HATCH at 1 the image colours apply, and the end colour is at half alpha because
			// the second assignment replaces the first. Both branches use text_highlight_gradient.
			if(PlayerAttributes.Instance.GetAttribute("HATCH")==1) {
				highlight_ui_object.toColor=image_highlight_end_color;
				highlight_ui_object.toColor = new Color(image_highlight_end_color.r, image_highlight_end_color.g, image_highlight_end_color.b, image_highlight_end_color.a*0.5f);
				highlight_ui_object.fromColor=image_highlight_start_color;
				highlight_ui_object.pingPongColor = text_highlight_gradient;
			} else {
				highlight_ui_object.toColor=text_highlight_end_color;
				highlight_ui_object.fromColor=text_highlight_start_color;
				highlight_ui_object.pingPongColor = text_highlight_gradient;
			}


			// Integer Random.Range(0, 2) gives 0 or 1, so each axis scale is -1 or 1 and the
			// highlight is mirrored at random; z is kept.
			highlight_object.transform.localScale = new Vector3(Random.Range(0, 2)*2 -1, Random.Range(0, 2)*2 -1, highlight_object.transform.localScale.z);
		}
		
		SetVisualsToBounds();

		textMesh.alignment=this.desired_alignment;

	}
	
	/// <summary>
	/// Sizes image, highlight and collider to x_size by y_size directly, not through
	/// SetVisualsToBounds, so the background and text margins keep their earlier layout. The
	/// highlight loses its DistortionInitialize and takes imageMat and the image colours. Its scale
	/// is reset to one, undoing any random flip from SetText.
	/// </summary>
	public void SetImage(Sprite image, Sprite highlight, float x_size, float y_size) {
		
		width = x_size;
		height = y_size;
		
		image_object.GetComponent<SpriteRenderer>().sprite = image;
		image_object.GetComponent<SpriteRenderer>().size = new Vector2(x_size, y_size);
		
		highlight_object.GetComponent<SpriteRenderer>().sprite = highlight;
		highlight_object.GetComponent<SpriteRenderer>().size = new Vector2(x_size, y_size);
		
		image_object.transform.localPosition = new Vector2(x_size/2, -y_size/2);
		highlight_object.transform.localPosition = new Vector2(x_size/2, -y_size/2);
		
		GetComponent<BoxCollider2D>().size = new Vector2(x_size, y_size);
		GetComponent<BoxCollider2D>().offset = new Vector2(x_size/2, -y_size/2);

		transform.position = new Vector3(-width/2, transform.position.y, transform.position.z);

		Destroy(highlight_object.GetComponent<DistortionInitialize>());

		highlight_object.GetComponent<SpriteRenderer>().material = imageMat;

		var highlight_ui_object = highlight_object.GetComponent<UI_Object>();

		highlight_ui_object.toColor =image_highlight_end_color;
		highlight_ui_object.fromColor = image_highlight_start_color;
		highlight_ui_object.pingPongColor = image_highlight_gradient;
		
		highlight_object.transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Everything is centred at (width/2, -height/2), so content spans x from 0 to width and y from
	/// 0 to -height. Moving the object to world x = -width/2 then centres it; width 10 puts it at
	/// -5. The arrows are placed and hidden on each call.
	/// </summary>
	private void SetVisualsToBounds() {
		GetComponent<BoxCollider2D>().size = new Vector2(width, height);
		GetComponent<BoxCollider2D>().offset = new Vector2(width/2, -height/2);
		
		background_object.GetComponent<SpriteRenderer>().size = new Vector2(width*0.75f, height);
		background_object.transform.localPosition = new Vector2(width/2, -height/2);
		
		text_object.GetComponent<TextMeshPro>().margin = new Vector4(text_padding.x, text_padding.y, -width+text_padding.x, -height);
		
		left_arrow.transform.localPosition = new Vector3(-width/2-width, 0, 0);
		right_arrow.transform.localPosition = new Vector3(width/2-width, 0, 0);
		
		left_arrow.SetActive(false);
		right_arrow.SetActive(false);
		
		transform.position = new Vector3(-width/2, transform.position.y, transform.position.z);
	}
	
	/// <summary>
	/// Trims the collider to the part of the message between the parent manager's y_top and
	/// y_bottom, measured from the message's own y. Height 2 at y 1, with y_top 0.5 and y_bottom
	/// -3, gives ytop -0.5 and ybottom -2: a collider 1.5 tall. A band under 0.23 tall, or a queued
	/// visuals animation, collapses it to padding only. Does nothing unless the parent has a
	/// MessageManager.
	/// </summary>
	public void updateIntersectedCollider() {

		if(!transform.parent.GetComponent<MessageManager>()) return;

		MessageManager messageManager = transform.parent.GetComponent<MessageManager>();
		BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();

		float ytop =  Mathf.Min(0, messageManager.y_top-transform.position.y);
		float ybottom =  Mathf.Max(-height, messageManager.y_bottom-transform.position.y);

		if(ytop - ybottom < 0.23f) {
			ybottom = ytop;
		}

		if(visuals_container_object.GetComponent<AnimationQueue>().hasQueue) {
			ybottom = ytop;
		}
		
		// Each padding vector's x extends the left or bottom edge and its y the right or top edge,
		// since each moves the centre by half its value toward that edge.
		boxCollider.size = new Vector2(width+colliderPaddingHorizontal.x+colliderPaddingHorizontal.y, ytop-ybottom+colliderPaddingVertical.x+colliderPaddingVertical.y);
		boxCollider.offset = new Vector2(width/2 -colliderPaddingHorizontal.x/2 + colliderPaddingHorizontal.y/2, 
		                                 (ytop+ybottom)/2 -colliderPaddingVertical.x/2 + colliderPaddingVertical.y/2);
	}

	/// <summary>
	/// Only input messages process the typed text. It is lowercased and stripped to a-z and 0-9,
	/// then stored in input_attribute as a number if it parses and as a string otherwise.
	/// TEMP_INPUT_SUCCESS is set to 1 or 0. "Forty Two!" is stored as "fortytwo", and "42" as 42.
	/// </summary>
	public void EventOptionLoadEvent() {

		if(messageType.is_input) {
			Regex rgx = new Regex("[^a-z0-9]");
			string cleaned = rgx.Replace(PlayerAttributes.Instance.GetAttributeString("TEMP_INPUT_ENTERED").ToLower(), string.Empty);

			float resultFloat;
			 
			if(float.TryParse(cleaned, out resultFloat)) {
				if(messageType.input_attribute!=string.Empty)
					PlayerAttributes.Instance.SetAttribute(messageType.input_attribute, resultFloat);
			} else {
				if(messageType.input_attribute!=string.Empty)
					PlayerAttributes.Instance.SetAttribute(messageType.input_attribute, cleaned);
			}
			
			PlayerAttributes.Instance.SetAttribute("TEMP_INPUT_SUCCESS", validateRiddleInput(cleaned, messageType.input_answers)?1:0);
		} 

		// The removal comes before the raw entry is echoed in italics, so the echo is added just
		// before the option's event loads.
		MessageManager.Instance.RemoveMessages(true);

		GameObject menu = GameObject.FindGameObjectWithTag("MenuUI");

		if(menu!=null) {
			menu.GetComponent<UI_Manager>().Animate(UI_Manager.MenuTab.Off, false);
		}

		MessageManager.Instance.AddMessage(new MessageManager.MessageType("<italic>"+PlayerAttributes.Instance.GetAttributeString("TEMP_INPUT_ENTERED")+"</italic>"), false, false, false);
		
		event_option.LoadEvent(false); 
	}

	/// <summary>
	/// Both sides are normalised the same way, so "The Moon" matches "themoon"; an empty answer
	/// list returns false.
	/// </summary>
	public bool validateRiddleInput(string input, List<string> answers)
	{
		Regex rgx = new Regex("[^a-z0-9]");
		input = rgx.Replace(input.ToLower(), string.Empty);
		
		for(int i = 0; i < answers.Count; ++i)
		{
			if(rgx.Replace(answers[i].ToLower(), string.Empty) == input)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Highlighting is skipped while the message animator is moving, but HoverExit clears it
	/// unconditionally.
	/// </summary>
	public void HoverEnter() {
		if(!messageAnimator.isMoving)
			highlight_object.GetComponent<UI_Element>().Activate(true);
	}
	
	public void HoverExit() {
		highlight_object.GetComponent<UI_Element>().Activate(false);
	}

	private float mouse_offset;

	private bool is_dragging;

	/// <summary>
	/// Records the press height in world units and forwards the press to a MessageManager parent,
	/// if any. is_dragging resets on every press.
	/// </summary>
	private void OnMouseDown() {
		float y = Camera.main.ScreenToWorldPoint(Input.mousePosition).y;

		if(transform.parent.GetComponent<MessageManager>()) {
			transform.parent.GetComponent<MessageManager>().OnMouseDown();
		}

		mouse_offset = y;
		is_dragging = false;
	}

	private void OnMouseDrag() {
		float y = Camera.main.ScreenToWorldPoint(Input.mousePosition).y;

		// Once the pointer moves more than 0.1 world units vertically from the press, dragging
		// latches for the rest of the press. Every later drag frame disables the UI_Button and
		// starts its DisableForOneFrame coroutine again.
		if(Mathf.Abs(mouse_offset - y) > 0.1f || is_dragging == true)
		{
			StartCoroutine(GetComponent<UI_Button>().DisableForOneFrame());
			GetComponent<UI_Button>().enabled = false;

			is_dragging = true;
		}
	}

	public void SetOriginalText(string o_text)
	{
		original_text = o_text;
	}

	public void SetColors(Color? background_color, Color? tint_color)
	{
		this.background_color = background_color;
		this.tint_color = tint_color;
	}

	public string GetOriginalText()
	{
		return original_text;
	}

	public MessageManager.MessageState GetMessageState()
	{
		MessageManager.MessageState message_state = new MessageManager.MessageState();
		message_state.text = original_text;
		// Colours are turned to text with TextAnimator.colorToText, and null ones become white.
		message_state.background_color = TextAnimator.colorToText(background_color ?? Color.white);
		message_state.tint_color = TextAnimator.colorToText(tint_color ?? Color.white);
		return message_state;
	}

}
