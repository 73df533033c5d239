using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Calls onDelay again and again at random intervals between minDelayTime and maxDelayTime.
/// </summary>
public class DelayRandomizer : MonoBehaviour
{
    public float minDelayTime;
    public float maxDelayTime = 1;
    float delay;

    public bool startInstantly = false;

    public UnityEvent onDelay;
    // Start is called before the first frame update
    void Start()
    {
        if (startInstantly)
        {
            delay = 0;
        }
        else
        {
            delay = Random.Range(minDelayTime, maxDelayTime);
        }
    }

    // Update is called once per frame
    void Update()
    {

        // The first call comes on the first frame when startInstantly is set.
        delay -= Time.deltaTime;

        if (delay <= 0)
        {
            delay = Random.Range(minDelayTime, maxDelayTime);
            onDelay.Invoke();
        }
    }
}
