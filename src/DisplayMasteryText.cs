/*
 * Builds and plays a click-through sequence of mastery text. The gathered text is split at "/c"
 * markers, one text object is made per piece, and the sequence's segments are filled in order:
 * darkness and spirit lines first, then each later piece, an empty spacer, and the first piece in
 * italics last. Each text object is spaced vertically around the middle index. Clicks skip
 * segments, and once the sequence has finished the first click exits, deactivating its elements
 * and destroying the object after 5 seconds.
 */
using UnityEngine;
using TMPro;
using System.Text.RegularExpressions;

public class DisplayMasteryText : MonoBehaviour
{
	[SerializeField] public Vector2 rectSize;
	public float textPadding;
	public SpriteRenderer spiritLines;

	public TextMeshPro[] text_list;

	public SequenceController sequence;
	public int textDuration;

	public GameObject textHolder;
	public UI_Element darkness;

	public bool isExit;
	 Transform textContainer;

	string masteryText;
	float padding;
	float middleIndex;
	Collider2D col;

	// Use this for initialization
	void Start()
	{
		// Vertical step between stacked text boxes: their height plus the padding.
		padding = this.textPadding + rectSize.y;
		isExit = false;

		col = GetComponent<Collider2D>();

		//using KnowledgeManager to get animal master info, (also gives us Spirit line image sprites)
		string selectedMastery = PlayerAttributes.Instance.GetAttributeString("TEMP_MASTERY_NAME");
		KnowledgeManager.AnimalInformation animalInfo = KnowledgeManager.Instance.GetAnimalInformationMastery(selectedMastery.ToUpper());
		if (animalInfo != null)
		{
			spiritLines.sprite = animalInfo.spiritLine;
		}
		if (col != null)
		{
			// Scales the spirit lines to the collider's height, e.g. sprite bounds 4 tall over a
			// collider 2 tall give localScale 0.5.
			float scale = (this.spiritLines.bounds.size.y) / (this.col.bounds.size.y);
			this.spiritLines.transform.localScale = new Vector3(1/scale, 1/scale, 1);
		}

        string gatheredText = PreyMasteryManager.Instance.GetMasteryText(selectedMastery);
        // Line breaks are removed so only the "/c" markers split the text.
        gatheredText = gatheredText.Replace("\n", "").Replace("\r", "");
        // The lookbehind skips "/c" right after '<', so closing tags such as "</color>" are not
        // split, and ExplicitCapture keeps the marker out of the pieces.
        string[] text_split = Regex.Split(gatheredText, "(?<!<)(\\/c)", RegexOptions.ExplicitCapture);
		// Pieces plus the spacer; e.g. "Intro/cA/cB" gives 3 pieces and 4 text slots, with
		// middleIndex 1.5.
		int text_length = text_split.Length + 1;
		this.middleIndex = (text_length - 1) / 2f;

		masteryText = text_split[0];

		this.textContainer = this.textHolder.transform.parent;
		this.text_list = new TextMeshPro[text_length];
		// Adds one copy per piece beside the original holder, which fills the last slot.
		for (int i = 1; i < text_length; i++)
		{
			GameObject new_text = Instantiate(this.textHolder);
			new_text.transform.parent = this.textContainer;
		}
		this.text_list = this.textContainer.GetComponentsInChildren<TextMeshPro>();
		
		// Segment 0 is the opening, and each text slot i fills segment i + 1.
		this.sequence.segments = new Segment[text_length + 1];
		this.sequence.segments[0] = new Segment();
		this.sequence.segments[0].duration = 1 / darkness.open_speed;
		this.sequence.segments[0].elements = new UI_Element[2];
		this.sequence.segments[0].elements[0] = darkness;
		this.sequence.segments[0].elements[1] = spiritLines.GetComponent<UI_Element>();


		// Slots 0..n-2 get pieces 1..n-1; for "Intro/cA/cB" slot 0 is "A" and slot 1 is "B".
		for (int i = 0; i < text_list.Length - 2; i++)
		{
			InitializeSegment(i, text_split[i + 1]);
		}
		//big ol' empty string that kinda works for last element
		InitializeSegment(text_length-2, string.Empty);
		// The first piece closes the sequence in italics at 80% size.
		InitializeSegment(text_length-1, "<i><size=80%>" +masteryText+ "</size></i>");

		this.sequence.Activate();
	}

	public void InitializeSegment(int index, string text)
	{
		this.text_list[index].rectTransform.sizeDelta = this.rectSize;
		this.sequence.segments[index + 1] = new Segment();
		this.text_list[index].text = text;
		// Whitespace-only text gets a zero-length segment so it passes at once.
		if (this.text_list[index].text.Trim().Length == 0)
		{
			this.sequence.segments[index + 1].duration = 0;
		}
		else
		{
			this.sequence.segments[index + 1].duration = this.textDuration;
		}
		
		this.sequence.segments[index + 1].elements = new UI_Element[1];
		this.sequence.segments[index + 1].elements[0] = this.text_list[index].GetComponentInParent<UI_Element>();
		// Both branches give (middleIndex - index) * padding: with middleIndex 1.5, index 0 sits
		// 1.5 steps up and index 3 sits 1.5 steps down.
		float positionIndex = Mathf.Abs(middleIndex - index);
		if (Mathf.Ceil(positionIndex) - positionIndex == 0)
		{
			positionIndex *= this.padding;
			if (index > middleIndex)
			{
				positionIndex = -positionIndex;
			}
		}
		else
		{
			positionIndex = Mathf.Floor(positionIndex);
			positionIndex = positionIndex * this.padding + this.padding / 2;
			if (index > middleIndex)
			{
				positionIndex = -positionIndex;
			}
		}
		
		this.text_list[index].rectTransform.localPosition = new Vector3(0, positionIndex);
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			// Before the end a click skips one segment; after it, isExit makes only the first
			// click exit.
			if (this.sequence.finished == false)
			{
				this.sequence.SkipSegment(false);
			}
			else if (this.isExit == false)
			{
				this.isExit = true;
				ExitSequence();
			}
		}
	}

	public void ExitSequence()
	{
		var elements = this.sequence.GetComponentsInChildren<UI_Element>();
		for (int i = 0; i < elements.Length; i++)
		{
            elements[i].Activate(false);
        }
		GenerateMasteryDisplay parent_display = this.GetComponentInParent<GenerateMasteryDisplay>();
		if (parent_display != null)
		{
			parent_display.ExitSequence();
		}
		if (col != null)
		{
			col.enabled = false;
		}
		// Disables both the 2D collider and any 3D child colliders so no further clicks reach them
		// during the 5 second fade before destruction.
		if (this.GetComponentsInChildren<Collider>().Length != 0)
		{
			foreach (Collider child_col in this.GetComponentsInChildren<Collider>())
			{
				child_col.enabled = false;
			}
		}
		Destroy(this.gameObject, 5);
	}
}
