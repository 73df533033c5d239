using UnityEngine;
using FMOD.Studio;
using FMODUnity;

public class MuteAudio : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Mutes all FMOD events for as long as this object exists; destroying it unmutes them.
        RuntimeManager.MuteAllEvents(true);
    }

    void OnDestroy()
    {
        RuntimeManager.MuteAllEvents(false);
    }
}
