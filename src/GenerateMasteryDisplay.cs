/*
 * On start, hides event UI, stores the completed mastery name as a player attribute and spawns the
 * display effect as a child. ExitSequence moves on to the next event with a fade.
 */
using UnityEngine;

public class GenerateMasteryDisplay : MonoBehaviour {
	public GameObject masteryDisplayEffect;
	public GameObject spawnedEffect;
	private void Start(){
		PlayerAttributes.Instance.SetAttribute("HIDE_ALL_EVENT_UI", 1f);
		PlayerAttributes.Instance.SetAttribute("TEMP_MASTERY_NAME", PreyMasteryManager.Instance.CheckMasteriesCompleted());

		spawnedEffect = Instantiate(masteryDisplayEffect);
		spawnedEffect.transform.parent = transform;
	}
	
	private void Update(){
		
	}

	public void ExitSequence(){
		EventChanger.Instance.LoadNewEvent("{POST_MASTERY_LOCATION}", "fade");
	}
}
