/*
 * Drives the look of a clickable map sprite: a hover scale-up eased every frame, Activate and
 * Deactivate states that set colour and scale, and an optional pop-in animation. The pop-in fires
 * popInComplete near its end. A particle prefab named by particleName is spawned as a child in
 * Start and wired to play on popInComplete. popInFinished gates Activate and Deactivate, so both
 * are ignored while the pop-in runs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

/// <summary>
///     LocationDisplayElement script, used for a clickable sprite message.
/// </summary>
public class LocationDisplayElement : MonoBehaviour
{
    [Header("Color")]
    public FadeBehaviour colorBehaviour;
    public AnimationCurve colorCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
    public Color fromColor = new Color(1, 1, 1, 0);
    public Color toColor = new Color(1, 1, 1, 1);
    [Header("Scale")]
    public FadeBehaviour scaleBehaviour;
    public AnimationCurve scaleCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
    public float scaleX = 1.0f;
    public float scaleY = 1.0f;
    public float scaleZ = 1.0f;
    private Vector3 ogScale;
    public bool active = false;
    public enum FadeBehaviour { Both, OnFadeIn, OnFadeOut, Ignore };
    [Header("PopInData")]
    public AnimationCurve scaleAnimCurve = AnimationCurve.Linear(1.0f, 1.0f, 1.0f, 1.0f);
    public float duration; // duration of the animation when played
    public UnityEvent popInComplete;
    public bool popInFinished;
    public string particleName;
    private GameObject particleObject;

    [Header("OnHoverData")]
    public float scaleUpAmount = 1.2f;
    public float scaleUpFactor = .2f;

    private RequiresConfirmation reqCon;
    private bool hovered;

    void Awake()
    {
        // Captured in Awake, before any hover or Deactivate scaling, so it stays the resting
        // scale.
        ogScale = transform.localScale;
        popInFinished = true;
        active = true;
        reqCon = GetComponent<RequiresConfirmation>();
    }

    void Start()
    {
        if(particleName != string.Empty)
        {
            // Loaded from Resources under Effects/ and parented to this object at its local
            // origin.
            particleObject = Instantiate(Resources.Load("Effects/" + particleName), transform) as GameObject;
            particleObject.transform.localPosition = Vector3.zero;
            particleObject.transform.localRotation = Quaternion.identity;

            var em = particleObject.GetComponent<ParticleSystem>();
            var dropper = particleObject.GetComponent<FMODUnity.StudioEventEmitter>();
            popInComplete.AddListener(() => { em.Play();  });
            if(dropper)
                popInComplete.AddListener(() => { dropper.Play(); });
            else
                Debug.Log("Hey!!! There is no FMOD emitter on " + particleName + "!!!");
        }
    }

    void Update()
    {
        if (hovered)
        {
            // Lerp covers a fixed fraction of the remaining gap each frame. With ogScale 1,
            // scaleUpAmount 1.2 and scaleUpFactor 0.2, the scale goes 1, 1.04, 1.072 and so on
            // toward 1.2.
            transform.localScale = Vector3.Lerp(transform.localScale, ogScale * scaleUpAmount, scaleUpFactor);
        }
        else
        {
            transform.localScale = Vector3.Lerp(transform.localScale, ogScale, scaleUpFactor);
        }
    }

    void OnMouseEnter()
    {
        if (active)
        {
            hovered = true;
        }
    }

    void OnMouseExit()
    {
        if (active)
        {
            hovered = false;
        }
    }
   
    public void Activate()
    {
        if (popInFinished)
        {
            // Activate applies fromColor and Deactivate applies toColor; with the defaults that is
            // transparent white for Activate and opaque white for Deactivate.
            GetComponent<SpriteRenderer>().color = fromColor;
            transform.localScale = ogScale;
            active = true;
            hovered = false;
        }
    }
    public void Deactivate()
    {
        if (popInFinished)
        {
            GetComponent<SpriteRenderer>().color = toColor;
            // Because hovered is cleared, Update then eases the scale from this value back toward
            // ogScale over the following frames.
            transform.localScale = new Vector3(ogScale.x * scaleX, ogScale.y * scaleY, ogScale.z * scaleZ);
            active = false;
            hovered = false;
            if(reqCon != null)
            {
                // Activate does not re-enable this component.
                reqCon.enabled = false;
            }
        }
    }

    [ContextMenu("Anim")]
    public void PlayAnimation()
    {
        StartCoroutine(EntranceAnimation());
    }

    IEnumerator EntranceAnimation()
    {
        popInFinished = false;
        Color startColor = new Color(1, 1, 1, 0);
        Color endColor = GetComponent<SpriteRenderer>().color;
        endColor.a = 1f;

        SpriteRenderer sr = GetComponent<SpriteRenderer>();

        float time = 0f;

        Vector3 endingScale = transform.localScale;
        Vector3 startScale = Vector3.zero;
        bool poof = false;

        while(time < duration)
        {
            time += Time.deltaTime;

            // Scale follows the curve from the size held when the animation started. Colour uses
            // double the progress, and Color.Lerp clamps, so alpha is full at half the duration.
            float mult = scaleAnimCurve.Evaluate(time / duration);
            transform.localScale = mult * endingScale;
            sr.color = Color.Lerp(startColor, endColor, (time / duration) * 2);
             
            // Fires once, on the first frame past 87.5% of duration. With a duration of 0 the loop
            // never runs and popInComplete is not invoked.
            if(time > (0.875 * duration) && !poof)
            {
                popInComplete.Invoke();
                poof = true;
            }

            yield return new WaitForEndOfFrame();
        }
        transform.localScale = endingScale;
        popInFinished = true;
    }
}
