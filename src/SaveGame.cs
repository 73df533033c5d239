/*
 * Runs once when started. It either deletes the save, or saves under saveStateID (the default ID
 * if blank) using the cached event prefab name with "xml/" removed. It then destroys either just
 * this component or its whole GameObject, depending on destroyScript.
 */
using UnityEngine;

public class SaveGame : MonoBehaviour {

    public bool destroyScript = false;
    public bool deleteSave = false;

    public string saveStateID = string.Empty;

	// Use this for initialization
	void Start () {
        if (!deleteSave)
        {
            if (saveStateID == string.Empty)
            {
                saveStateID = SaveAndLoad.DEFAULT_STATE_ID;
            }

            SaveAndLoad.SaveGame(EventChanger.Instance.event_prefab_name_cache.Replace("xml/", string.Empty), saveStateID, false, false);
        } else
        {
            SaveAndLoad.DeleteSave();
        }
        if (destroyScript)
        {
            Destroy(this);
        }
        else
        {
            Destroy(this.gameObject);
        }
	}
	
}
