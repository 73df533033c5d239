/*
 * Animates bloom intensity on a copy of the post-processing profile of the camera tagged
 * BloomCamera. Awake clones that profile and assigns the copy back. BloomItUp then plays intensity
 * along one of two curves, chosen by whichCurve, and restarts itself when repeat is set. Once off
 * is set, Update stops all coroutines and holds intensity at 0 every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;

///Adjust Bloom level over time
public class BloomAdjustment : MonoBehaviour
{
    public float upSpeed;
    public float downSpeed;
    public float cap;
    public GameObject cam;

    PostProcessingProfile m_Profile;

    //call on start
    public bool onStart;

    //bloom it up repeatedly
    public bool repeat;

    public AnimationCurve fade_curve1;
    public AnimationCurve fade_curve2;
    public int whichCurve;
    public float t;
    bool off;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void Awake()
    {
        cam = GameObject.FindGameObjectWithTag("BloomCamera");

        PostProcessingBehaviour b = null;
        // With no tagged camera, cam is null and GetComponent throws, so the component removes
        // itself.
        try
        {
            b = cam.GetComponent<PostProcessingBehaviour>();
        }
        catch
        {
            //returned due to exception
            Destroy(this);
            return;
        }

        if (b.profile == null)
        {
            enabled = false;
            return;
        }

        // Instantiating gives a private profile, so intensity edits don't change the shared asset.
        m_Profile = Instantiate(b.profile);
        b.profile = m_Profile;

        if (onStart) StartCoroutine(BloomItUp());
    }

    public void BloomItUpEvent()
    {
        StartCoroutine(BloomItUp());
    }

    private void Update()
    {
        if (off)
        {
            StopAllCoroutines();
            // settings is a struct: it has to be copied, edited and assigned back for the change
            // to take effect.
            var bloom = m_Profile.bloom.settings;
            bloom.bloom.intensity = 0f;
            m_Profile.bloom.settings = bloom;
        }
    }

    public IEnumerator BloomItUp()
    {
        // t advances by deltaTime * upSpeed until it reaches the last key's time; for example, a
        // curve ending at 2 with upSpeed 2 takes about one second. A whichCurve other than 1 or 2
        // goes straight to the repeat check.
        t = 0f;
        var bloom = m_Profile.bloom.settings;
        if (whichCurve == 1)
        {
            while (t < fade_curve1[fade_curve1.length - 1].time)
            {
                bloom.bloom.intensity = fade_curve1.Evaluate(t);
                t += (Time.deltaTime * upSpeed);
                m_Profile.bloom.settings = bloom;
                yield return new WaitForEndOfFrame();
            }
        }
        else if (whichCurve == 2)
        {
            while (t < fade_curve2[fade_curve2.length - 1].time)
            {
                bloom.bloom.intensity = fade_curve2.Evaluate(t);
                t += (Time.deltaTime * upSpeed);
                m_Profile.bloom.settings = bloom;
                yield return new WaitForEndOfFrame();
            }
        }

        // Each repeat starts a fresh coroutine after one frame, which resets t to 0.
        if (repeat)
        {
            yield return null;
            StartCoroutine(BloomItUp());
        }

        yield return new WaitForEndOfFrame();
    }

    IEnumerator BloomItDown()
    {
        var bloom = m_Profile.bloom.settings;
        while (bloom.bloom.intensity > 0)
        {
            // Lowers intensity by downSpeed per second and stops once it reaches or passes 0.
            bloom.bloom.intensity -= downSpeed * Time.deltaTime;
            m_Profile.bloom.settings = bloom;
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
    }

    IEnumerator BloomItOff()
    {
        // Only sets the flag; Update does the stopping and zeroing.
        off = true;
        yield return new WaitForEndOfFrame();
    }
}
