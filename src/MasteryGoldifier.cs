/*
 * Tints the sprite gold once the animal's mastery attribute reaches the complete level, otherwise
 * white, rechecking on each UI_Object activation.
 */
using UnityEngine;

public class MasteryGoldifier : MonoBehaviour {



	public void Start () {

		GetComponent<UI_Object>().onActivate.AddListener(UpdateColor);

	}

	public void UpdateColor() {

		SpriteRenderer render = GetComponent<SpriteRenderer>();

		// The key is the formatted mastery_id of the animal named by objectName plus _MASTERY;
		// alpha is kept in both branches.
		string masteryKey = KnowledgeManager.Instance.AssertAttributeFormatting(KnowledgeManager.Instance.GetAnimalInformation(GetComponent<UI_Object>().objectName).mastery_id)+"_MASTERY";

		if(PlayerAttributes.Instance.GetAttribute(masteryKey)>=PreyMasteryManager.Instance.mastery_complete_level) {
			render.color = new Color(1f, 0.733f, 0f, render.color.a);
		} else {
			render.color = new Color(1f, 1f, 1f, render.color.a);
		}
	}
}
