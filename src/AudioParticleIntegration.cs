using UnityEngine;
using FMODUnity;

/// <summary>
/// Keeps an FMOD emitter playing while the particle system emits and stops it otherwise.
/// </summary>
public class AudioParticleIntegration : MonoBehaviour
{
    [Header("ParticleSystem")]
    public ParticleSystem part;

    [Header("FMOD Audio Integration")]
    [Tooltip("FMOD emitter for the particle system")]
    public StudioEventEmitter em;
    //Grab state of particle system every frame and start/stop fmod accordingly

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (part.isEmitting)
        {
            if (!em.IsPlaying()) em.Play();
        }
        else
        {
            em.Stop();
        }
    }
}
