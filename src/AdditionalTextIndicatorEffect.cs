using UnityEngine;

/// <summary>
/// Starts and stops the particle system on effect.
/// </summary>
public class AdditionalTextIndicatorEffect : MonoBehaviour
{

    public GameObject effect;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void FadeIn()
    {
        
        effect.GetComponent<ParticleSystem>().Play();
    }

    public void FadeOut()
    {
        effect.GetComponent<ParticleSystem>().Stop();
    }
}
