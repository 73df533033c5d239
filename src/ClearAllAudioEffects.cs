/*
 * On start, destroys every active GameObject tagged "Audio", then removes its own GameObject, so
 * it acts once.
 */
using UnityEngine;

public class ClearAllAudioEffects : MonoBehaviour
{
    private void Start()
    {
        GameObject[] AudioObjArr = GameObject.FindGameObjectsWithTag("Audio");
        foreach(var AudioGameobj in AudioObjArr)
        {
            Destroy(AudioGameobj);
        }
        Destroy(gameObject);
    }
}
