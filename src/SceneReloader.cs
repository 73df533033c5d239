/*
 * Keeps one instance alive across scene loads; any later copy destroys itself in Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class SceneReloader : MonoBehaviour
{
    public string loadOnStart;

    public static SceneReloader Instance;

    GameObject drawerBase;

    void Start()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        // Detaching makes the object a root, which DontDestroyOnLoad needs in order to keep it.
        transform.parent = null;

        DontDestroyOnLoad(this);

    }
}
