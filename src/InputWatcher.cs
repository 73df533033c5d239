/*
 * Turns keyboard input into an editable line while hasFocus is set, shown in a TextMeshPro text
 * with a | cursor. Arrow keys move the cursor with a speeding repeat, each change can be copied
 * into a player attribute, and Enter fires onEnter.
 */
using UnityEngine;
using TMPro;
using System.Text.RegularExpressions;
using UnityEngine.Events;

public class InputWatcher : MonoBehaviour
{
	string storedString = string.Empty;
	public TextMeshPro text;
	public string initialRegex = "[^a-zA-Z0-9',.! -]";
	public int maxLength = -1;
	public SpriteRenderer sp;
	public SpriteRenderer cursor;
	public bool hasFocus = false;
	int allowed_characters = 12;
	Regex rgx;
	int cursor_location = 0;
	float time = 0;

	bool arrowDown = false;
	float arrowTimer = 0.2f;

	public string playerAttributeHolder = string.Empty;

	public UnityEvent onEnter;

	// Use this for initialization
	void Start()
	{
		rgx = new Regex(initialRegex);
	}

	void Update()
	{

		if (!hasFocus)
		{
			return;
		}

		if (Input.GetKey(KeyCode.LeftArrow))
		{
			if (!arrowDown)
			{
				// cursor_location counts characters from the end, so Left raises it; a held key
				// repeats after 0.2 s, then 0.1, 0.05 and so on, as arrowTimer halves each repeat.
				cursor_location++;
			}
			arrowDown = true;
			time += Time.deltaTime;
			if (time > arrowTimer)
			{
				arrowTimer /= 2;
				cursor_location++;
				time = 0f;
			}
		}
		else if (Input.GetKey(KeyCode.RightArrow))
		{
			if (!arrowDown)
			{
				cursor_location--;
			}
			arrowDown = true;
			time += Time.deltaTime;
			if (time > arrowTimer)
			{
				arrowTimer /= 2;
				cursor_location--;
				time = 0f;
			}
		}
		else
		{
			arrowDown = false;
			arrowTimer = 0.2f;
			time = 0f;
		}
		cursor_location = Mathf.Clamp(cursor_location, 0, storedString.Length);

		if (Input.inputString != string.Empty)
		{
			storedString = storedString.Insert(storedString.Length - cursor_location, Input.inputString);
			// The regex strips every character outside its allowed class, backspace and return
			// included, which is why those are detected below by checking inputString.
			storedString = rgx.Replace(storedString, string.Empty);

			if (Input.inputString.Contains("\b"))
			{
				// Backspace deletes the character before the cursor: in "abc" with cursor_location
				// 1 it removes index 1 and leaves "ac".
				if (storedString.Length - cursor_location > 0)
					storedString = storedString.Remove(storedString.Length - cursor_location - 1, 1);
			}
			if (maxLength >= 0)
			{
				storedString = storedString.Substring(0, Mathf.Min(storedString.Length, maxLength));
			}

			text.GetComponent<TextParser>().Parse(text.text);
			
			if (playerAttributeHolder != string.Empty)
			{
				float floatCheck;
				// Text that parses as a number is stored as a float, anything else as a string.
				if (float.TryParse(storedString, out floatCheck))
				{
					PlayerAttributes.Instance.SetAttribute(playerAttributeHolder, floatCheck);
				}
				else
				{
					PlayerAttributes.Instance.SetAttribute(playerAttributeHolder, storedString);
				}
			}

			if (Input.inputString.Contains("\r")) //check for return key pressed
			{
				onEnter.Invoke();
			}
		}

		text.text = storedString.Insert(storedString.Length - cursor_location, "|");
	}

	public void ClearStoredString()
	{
		storedString = string.Empty;
		cursor_location = 0;
	}
}
