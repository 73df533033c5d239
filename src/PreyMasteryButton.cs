/*
 * Shows a triangle and enables this object's collider only while the knowledge panel's UI element
 * is active and the current prey's mastery has reached the completion level. A click then stores
 * the prey's mastery id and starts the MasteryPoem effect. Start hides it, and OnUpdate has to be
 * called from elsewhere.
 */
using TMPro;
using UnityEngine;

public class PreyMasteryButton : MonoBehaviour {

    private Collider2D col;
    public GameObject triangle;

	// Use this for initialization
	void Start () {
        
        col = GetComponent<Collider2D>();
        col.enabled = false;
        triangle.SetActive(false);
    }

    public void OnUpdate() {

        if (!KnowledgeManager.Instance || !PreyMasteryManager.Instance) {

            // If either singleton is missing, the current state is left unchanged.
            return;
        }

        if(!KnowledgeManager.Instance.gameObject.GetComponent<UI_Object>().element || !KnowledgeManager.Instance.gameObject.GetComponent<UI_Object>().element.isActive) {

            triangle.SetActive(false);
            col.enabled = false;

            return;
        }



        if(KnowledgeManager.Instance.currentPreyMastery >= PreyMasteryManager.Instance.mastery_complete_level) {
            col.enabled = true;
            triangle.SetActive(true);
        } else {
            col.enabled = false;
            triangle.SetActive(false);
        }
    }

    public void OnMouseUpAsButton() {

        // The collider check makes clicks do nothing unless mastery is complete.
        if(col.enabled) {
            PlayerAttributes.Instance.SetAttribute("TEMP_MASTERY_NAME", KnowledgeManager.Instance.GetAnimalInformation(KnowledgeManager.Instance.current_prey).mastery_id);
            FXManager.Instance.StartEffect("MasteryPoem", string.Empty, string.Empty);
        }

    }
}
