using UnityEngine;

public class SavePlayerTreasures : MonoBehaviour {

    // Use this for initialization
    void Start () {
        TreasureManager.Instance.SaveAllPlayerTreasures();
        // Runs once on start, then removes only this component.
        Destroy(this);
	}
	
}
