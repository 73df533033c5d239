/*
 * Loads the named scene on start, and an empty name reloads the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class SceneLoad : MonoBehaviour
{
    public string sceneName;

    void Start()
    {
        if(sceneName == string.Empty)
        {
            sceneName = SceneManager.GetActiveScene().name;
        }
        SceneManager.LoadScene(sceneName);
    }
}
