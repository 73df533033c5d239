/*
 * Finds an object by tag in Start and hides it for this object's lifetime. With disableOnDestroy,
 * it hides the object only when this one is destroyed.
 */
using UnityEngine;

public class DisableContainer : MonoBehaviour
{
    private GameObject target;
    public string targetTag;

    [Tooltip("Set true if Target Event Gameobject should be reactivated")]
    public bool resumeSound;
    public bool disableOnDestroy;

    // Start is called before the first frame update
    void Start()
    {
        // FindGameObjectWithTag finds only active objects, so the target must be active when this
        // starts.
        target = GameObject.FindGameObjectWithTag(targetTag);
        if (!disableOnDestroy)
        {
            target.SetActive(false);
        }
    }

    void OnDestroy()
    {
        if (resumeSound)
        {
            target.SetActive(true);
        }
        // This runs after the resumeSound step, so when both flags are set the target ends up
        // inactive.
        if (disableOnDestroy)
        {
            target.SetActive(false);
        }
    }
}
