using UnityEngine;

public class QuitButton : MonoBehaviour {

	/// <summary>
	/// Calls Application.Quit, for hooking to a UI event.
	/// </summary>
	public void ExitGame() {
        Application.Quit();
    }
}
