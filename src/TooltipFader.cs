/*
 * Fades a TextMeshPro text in and out. A new text first fades the old one to zero, is swapped in
 * and then fades up, and disabling fades the text out. percent runs past 0 and 1 to -0.1 and 1.1
 * while alpha is clamped, so with fadeTime 0.5 a fade down from full waits 0.05 seconds before the
 * text dims.
 */
using UnityEngine;
using TMPro;

public class TooltipFader : MonoBehaviour 
{
	
	private string currentText = string.Empty;
	public string text = string.Empty;
	public bool isEnabled = true;
	private float fadeTime = .5f;
	private float minPercent = -.1f;
	private float maxPercent = 1.1f;
	
	private float percent;
	
	private TextMeshPro textMesh;

	// Use this for initialization
	void Start () 
	{
		textMesh = GetComponent<TextMeshPro>();
		textMesh.SetText(text);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(isEnabled)
		{
			if(currentText != text)
			{
				percent = Mathf.Max (0, percent - Time.deltaTime/fadeTime);
				if(percent <= 0)
				{
					currentText = text;
					textMesh.SetText(currentText);
				}
			}
			else
			{
				percent = Mathf.Min (maxPercent, percent + Time.deltaTime/fadeTime);
			}
		}
		else
		{
			percent = Mathf.Max (minPercent, percent - Time.deltaTime/fadeTime);
		}
		textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, Mathf.Clamp(percent,0,1));
	
	}
	
	public void SetText(string text)
	{
		this.text = text;
	}
	
	public void EnableWithText(string text)
	{
		isEnabled = true;
		this.text = text;
	}
	
	public void SetEnabled (bool isEnabled)
	{
		this.isEnabled = isEnabled;
	}
}
