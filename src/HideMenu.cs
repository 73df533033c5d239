/*
 * On scene start, sends every UI_Manager to the Null tab, then removes itself.
 */
using UnityEngine;

public class HideMenu : MonoBehaviour {
	

	void Start () {
        
        var uiMans = FindObjectsOfType(typeof(UI_Manager)) as UI_Manager[];
        foreach (var item in uiMans)
        {
            item.Animate(UI_Manager.MenuTab.Null, true);
        }

        Destroy(gameObject);      

    }
}
