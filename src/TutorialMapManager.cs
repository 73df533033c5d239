using UnityEngine;

public class TutorialMapManager : MonoBehaviour
{
    public MapRevealManager mrm;

    // Start is called before the first frame update
    void Start()
    {
        // Replaces any inspector value with the first MapRevealManager in children.
        mrm = GetComponentInChildren<MapRevealManager>();
        mrm.Initialize();
    }

}
