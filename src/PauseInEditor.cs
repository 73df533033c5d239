/*
 * In the editor, applies pauseWhenUnfocused to runInBackground only when the flag changes; in a
 * build, the component removes itself.
 */
using UnityEngine;

public class PauseInEditor : MonoBehaviour{
	public bool pauseWhenUnfocused = true;

	int cachedValue = 0;

	void Update()
	{
		if(Application.isEditor)
		{
			if(cachedValue != (pauseWhenUnfocused == true ? 1 :2))
			{
				cachedValue = pauseWhenUnfocused == true ? 1 : 2;
				Application.runInBackground = pauseWhenUnfocused == false;
			}
		}else{
			Destroy(GetComponent<PauseInEditor>());
		}
	}
}
