using UnityEngine;
using FMODUnity;

//This Deactivates the main title screen music, set to 0 after pressing start button or other
public class MainMenuMusicHandler : MonoBehaviour
{
    private GameObject target;

    // Start is called before the first frame update
    void Start()
    {
        // Turns the menu music object on for as long as this object lives.
        target = HiddenObjectRegistry.Instance.MenuMusic;
        target.SetActive(true);
    }

    void OnDestroy()
    {
        // The check skips the call if the target was destroyed first.
        if (target != null)
        {
            target.SetActive(false);
        }        
    }
}
