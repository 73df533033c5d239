/*
 * On click, finds the current prey's ID from whichever encounter manager exists. If knowledge
 * about that animal exists, it opens the animal's entry on the Green menu tab.
 */
using UnityEngine;

public class GemHolderClick : MonoBehaviour
{
    void OnMouseUpAsButton()
    {
        string prey_id = "";

        if(ActionManager.Instance) {
            // The object name is normalized, so "Rabbit(Clone)" becomes "rabbit".
            prey_id = ActionManager.Instance.ai.selfInfo.gameObject.name.ToLower().Replace("(clone)", "");
        } else if(StalkingPhaseEventGenerator.Instance) {
            prey_id = StalkingPhaseEventGenerator.Instance.prey_info.gameObject.name.ToLower().Replace("(clone)", "");
        } else {
            prey_id = "";
        }

        if (KnowledgeManager.Instance.GetAnimalInformation(prey_id) != null) {
            KnowledgeManager.Instance.GetComponent<MiddleManager>().DisplayByID(prey_id);
            GameObject.FindGameObjectWithTag("MenuUI").GetComponent<UI_Manager>().Animate(UI_Manager.MenuTab.Green, false);
        }
    }
}
