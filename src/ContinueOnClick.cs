using UnityEngine;

public class ContinueOnClick : MonoBehaviour {

	//for things that are clicked and only once
	private bool enabled_click = true;

	public void Enable() {
		// Allows exactly one more continue.
		enabled_click = true;
	}
	
	private void OnMouseDown() {
		if (!enabled_click) {
			Debug.Log("Not enabled. RIP");
		}
		if (enabled_click && MessageManager.Instance!=null) {
			//update message manager
			MessageManager.Instance.DoContinue();
			// Further clicks are ignored until Enable is called again.
			enabled_click = false;
		}

	}
}
