/*
 * Opens link in a browser on click, or at start when onStart is set; an empty link opens a default
 * page.
 */
using UnityEngine;

public class GoToWebsite : MonoBehaviour 
{
	public string link;

	public bool onStart;
	
	public void Start()
	{
		if (onStart)
		{
			OnMouseDown();
		}
	}

	void OnMouseDown()
	{
		Debug.Log ("Clicked on the link");
		if (link == string.Empty) {
			Application.OpenURL ("http://www.game-studio.example/");
		}
		else {
			Application.OpenURL(link);
		}
	}
}
