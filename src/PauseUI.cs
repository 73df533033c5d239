/*
 * Keeps input routed between the main UI and the pause panel. Update polls the pause UI_Element's
 * isActive and calls setUseable only when it changes. While paused, the UI_Manager, its
 * BoxCollider2D and its ui_enabled flag are switched off, and each listed element's BoxCollider is
 * switched on; when unpaused, the reverse applies.
 */
using UnityEngine;

public class PauseUI : MonoBehaviour {

    public GameObject uimanager_object;
    public GameObject pauseUI;
    public GameObject[] ui_elements;

    private UI_Element pause_element;
    private UI_Manager manager_element;
    private bool isActive;
    // Use this for initialization
    void Start () {

        pause_element = pauseUI.GetComponent<UI_Element>();
        manager_element = uimanager_object.GetComponent<UI_Manager>();

        isActive = false;
        // Starts in the unpaused state, whatever the panel shows at that moment.
        setUseable(isActive);


    }
	
	// Update is called once per frame
	void Update () {
		if(isActive != pause_element.isActive)
        {
            isActive = pause_element.isActive;
            setUseable(isActive);
        }
	}

    public void setUseable(bool setting)
    {
        manager_element.setUse(!setting);
        manager_element.ui_enabled = !setting;

        uimanager_object.GetComponent<BoxCollider2D>().enabled = !setting;

        foreach(GameObject o in ui_elements)
        {
            // Each listed object must carry a BoxCollider.
            o.GetComponent<BoxCollider>().enabled = setting;
        }
    }
}
