using UnityEngine;

/// <summary>
/// Points the treasure drawer at the menu found by name at start.
/// </summary>
public class TutorialLairStuff : MonoBehaviour
{
    public string menuToOpenName;
    public EventUIDrawerSeparator treasureOpener;
    // Start is called before the first frame update
    void Start()
    {
        // GameObject.Find sees only active objects, so the menu must be active at Start or this
        // stores null.
        treasureOpener.ui_element = GameObject.Find(menuToOpenName);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
