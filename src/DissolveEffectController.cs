/*
 * Feeds a dissolve shader its colour, tint, sprite texture and noise texture. It can also animate
 * _Value along levelCurve in repeating cycles separated by random delays. Start takes the
 * renderer's material instance and sets _Level and _Edges. Update resends the inputs either once
 * or every frame, then advances the delay and cycle timer.
 */
using UnityEngine;

public class DissolveEffectController : MonoBehaviour
{
    private Material mat;

    //Leveling curve used in animation
    //Uses 1 to move from transparant to colored
    public AnimationCurve levelCurve = AnimationCurve.Linear(0, 1, 1, 0);
    //level remapped between 0 and 1
    float value = 0;

    [Header("Initialize values")]
    public bool useRendererColorInstead;
    public Color color = Color.white;
    public Color tint = Color.clear;
    public bool sendTint = true;
    public Texture2D dissolveTexture;

    public bool animated;
    [Header("Animation")]
    public bool setEveryFrame = true;
    public float delay;
    public float randomDelayMin;
    public float randomDelayMax;
    public bool addRandomDelayOnStart;
    float timer = 0f;
    public float duration = 1f;    //goes from 0 to 1 during this duration

    SpriteRenderer sr;

    private bool init;

    // Use this for initialization
    void Start ()
    {
        if (addRandomDelayOnStart) {
            // The random amount is added on top of the inspector delay.
            delay += Random.Range(randomDelayMin, randomDelayMax);
        }

        mat = GetComponent<Renderer>().material;

        if (mat == null)
        {
            // Update checks the same field, so without a material nothing further runs.
            return;
        }

        sr = GetComponent<SpriteRenderer>();
        mat.SetFloat("_Level", levelCurve.Evaluate(0));
        mat.SetFloat("_Edges", 0);
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (mat == null)
        {
            return;
        }

        // With setEveryFrame off, the inputs are sent only on the first Update, and later changes
        // to color or tint aren't passed on.
        if (!init || setEveryFrame)
        {
            if (useRendererColorInstead) {
                mat.SetColor ("_Color", sr.color);
            } else {
                mat.SetColor ("_Color", color);
            }
                
            if (sendTint) {
                mat.SetColor ("_Tint", tint);
            }
            // Needs a SpriteRenderer with a sprite; sr is only looked up in Start.
            mat.SetTexture ("_MainTex", sr.sprite.texture);
            mat.SetTexture ("_NoiseTex", dissolveTexture);

            init = true;
        }

        if (animated)
        {
            if (delay > 0f)
            {
                delay -= Time.deltaTime;
            }
            else
            {
                delay = 0f;
                if (timer < duration)
                {
                    // For example, duration 2 and timer 0.5 sample the curve at 0.25.
                    mat.SetFloat("_Value", levelCurve.Evaluate(timer / duration));
                    timer += Time.deltaTime;
                }
                else
                {
                    // Ends the cycle on the curve's value at 1, resets the timer and draws a new
                    // random delay, so the animation repeats.
                    mat.SetFloat("_Value", levelCurve.Evaluate(1f));
                    timer = 0f;
                    delay = Random.Range(randomDelayMin, randomDelayMax);
                }
            }

        }
    }
}
