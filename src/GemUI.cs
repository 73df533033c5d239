/*
 * Drives a gem's shader fill from one player attribute. Each frame, Update sets the sigil
 * material's _Level to the attribute's whole tens and an optional fill object to the progress
 * within the current ten, and can tint the sigil by comparing the value with its RAW_ counterpart.
 * A separate requirement sigil can fade in and out to show a target amount, coloured by how that
 * amount compares with the player's value. DisplayRequiredElement starts or cancels that fade, and
 * the isFading and showRequirements flags coordinate the coroutines involved. StartFill and
 * StopFill animate the fill fraction or snap it to its end.
 */
using UnityEngine;
using System.Collections;

public class GemUI : MonoBehaviour
{
    public bool fade = true;
    public GameObject requirementDisplaySigil;
    public GameObject statFillObject;
    public GameObject glowEffect;
    /// <summary>
    /// Holds the attribute value as it was the last time Update rewrote the sigil level.
    /// </summary>
    public float current_state;
    public float fadeTime = 0.5f;
    public bool display;
    public float toLevel;
    public float fromLevel;
    /// <summary>
    /// These are per-object material instances from Renderer.material, so writing _Level affects
    /// only this gem; _Level is written as 1 minus the shown fraction, so 1 is empty and 0 is full.
    /// </summary>
    Material mat;
    Material requirementDisplayMat;
    Material statFillMat;
    public bool fillAnim = false;
    /// <summary>
    /// Update eases the fill toward the RAW_ value every frame only when fillAnim is also true, and
    /// that path needs statFillObject to be assigned.
    /// </summary>
    public bool alwaysUpdateFill = false;
    /// <summary>
    /// The eased RAW_ value in tens, kept between frames for that smoothing.
    /// </summary>
    float currentMatLevel = 0;
    public string gemAttribute;
	PlayerAttributes playerAttributes;
    public Color successColor;
    public Color failColor;
    public Color midColor;
    public bool differentSigilColor;
    public Color lowerColor;
    public Color neutralColor;
    public Color higherColor;
    /// <summary>
    /// A running requirement fade reads this after every frame and switches to the short fade-out
    /// once it is false.
    /// </summary>
    bool showRequirements;

    // Use this for initialization
    void Start()
    {
        mat = GetComponent<Renderer>().material;
        // Update depends on this lookup, so a GameObject named "Player" carrying PlayerAttributes
        // must exist when Start runs.
        playerAttributes = GameObject.Find("Player").GetComponent<PlayerAttributes>();
        mat.SetFloat("_Level", 1);
        if (requirementDisplaySigil != null)
        {
            requirementDisplayMat = requirementDisplaySigil.GetComponent<Renderer>().material;
            requirementDisplayMat.SetFloat("_Level", 1);
        }
        if (statFillObject != null)
        {
            statFillMat = statFillObject.GetComponent<Renderer>().material;
            statFillMat.SetFloat("_Level", 1);
        }
    }

    // Update is called once per frame
    void Update()
    {
        toLevel = playerAttributes.GetAttribute(gemAttribute) / 100;
        float rawLevel = playerAttributes.GetAttribute("RAW_" + gemAttribute) / 100;
        // The value is split into tens and remainder: attribute 47 gives toLevel 0.47, then
        // fractionLevel 4.7 % 1 = 0.7 and toLevel (4.7 - 0.7) / 10 = 0.4, so the sigil shows four
        // tenths and the fill shows 70% of the next ten (within float rounding).
        float fractionLevel = toLevel * 10 % 1;
        toLevel = ((toLevel * 10) - ((toLevel * 10) % 1)) / 10;
        // The RAW_ value is truncated the same way, so only whole tens are compared; 47 against 43
        // gives 0.4 against 0.4 and counts as neutral.
        rawLevel = ((rawLevel * 10) - ((rawLevel * 10) % 1)) / 10;

        if (differentSigilColor)
        {
            if (toLevel < rawLevel)
            {
                mat.color = lowerColor;
            }
            else if (toLevel > rawLevel)
            {
                mat.color = higherColor;
            }
            else
            {
                mat.color = neutralColor;
            }
        }

        // Rounding the gap times 100 and testing against 0.9 rewrites only when _Level is about
        // 0.005 or more from its target. The fill write is nested inside, so a change within the
        // same ten, such as 47 to 48, does not move the fill here.
        if (Mathf.Round(Mathf.Abs(mat.GetFloat("_Level") - (1 - toLevel)) * 100) >= 0.9f)
        {
            current_state = playerAttributes.GetAttribute(gemAttribute);
            mat.SetFloat("_Level", 1 - toLevel);
            if (statFillMat != null)
            {
                statFillMat.SetFloat("_Level", 1 - fractionLevel);
            }
        }
        if (fillAnim && alwaysUpdateFill)
        {
            // The RAW_ value is divided by ten (47 gives 4.7). Each frame closes 20% of the
            // remaining gap, and the fill shows the fraction rounded to two decimals: 4.7 gives
            // 0.7, so _Level is 0.3.
            float goalLevel = playerAttributes.GetAttribute("RAW_" + gemAttribute) / 10;
            currentMatLevel += (goalLevel - currentMatLevel) * 0.2f;
            statFillMat.SetFloat("_Level", 1 - ((Mathf.Round(currentMatLevel * 100) / 100) % 1));

        }


    }

    /// <summary>
    /// Holds the handle set by StartFill so StopFill can stop that coroutine.
    /// </summary>
    Coroutine fillCoroutine;

    public void StartFill()
    {
        fillCoroutine = StartCoroutine(fillGem());
    }

    public void StopFill()
    {
        StopCoroutine(fillCoroutine);
        // The fill jumps to its end state: attribute 47 gives 4.7 % 1 = 0.7, so _Level is 0.3.
        float fractionLevel = playerAttributes.GetAttribute(gemAttribute) / 10 % 1;
        statFillMat.SetFloat("_Level", 1 - fractionLevel);
    }
    IEnumerator fillGem()
    {
        float time = 0;
        float matLevel = (playerAttributes.GetAttribute(gemAttribute) / 10 % 1);
        // The fill sweeps from empty to the current fraction over one second.
        float animDuration = 1;
        while (time < animDuration)
        {
            time += Time.deltaTime;
            statFillMat.SetFloat("_Level", 1 - Mathf.Lerp(0, matLevel, time / animDuration));
            yield return new WaitForEndOfFrame();
        }

    }

    public void DisplayRequiredElement(float amountRequired, float duration, bool activate = true)
    {
        if (activate)
        {
            // While a fade is already running, a new request only keeps showRequirements true, so
            // the running fade carries on and this call's amount and duration are dropped.
            if (isFading)
            {
                showRequirements = true;
                return;
            }

            // Coroutines cannot start on an inactive object, so no fade runs in that case.
            if (gameObject.activeInHierarchy)
            {
                // show the alchemy goal to achieve, if we're in an alchemy context (ie, not in normal play)   
                StartCoroutine(fadeRequiredElement(amountRequired, duration));
            }
            showRequirements = true;

        }
        else
        {
            // A running fade sees the cleared flag on its next frame and switches to the short
            // fade-out.
            showRequirements = false;
        }
    }
    /// <summary>
    /// Set when fadeRequiredElement starts and cleared when it completes, when
    /// FadeOutRequiredElement ends, or on disable; while it is true, DisplayRequiredElement starts
    /// no new fade.
    /// </summary>
    bool isFading = false;

    private void OnDisable()
    {
        // Deactivation stops any running fade, so the next request may start a new one.
        isFading = false;
    }
    IEnumerator fadeRequiredElement(float amount, float duration)
    {
        var glow = glowEffect.GetComponent<SpriteRenderer>();
        isFading = true;
        bool usingIntuition = PlayerAttributes.Instance.GetAttribute("TEMP_USED_INTUITION") == 1;
        // The band is the player's tens. With attribute 47 the band is 40 to 49, so an amount of
        // 50 fails, 35 succeeds, and 40 to 49 falls to the branch below.
        if (amount > RoundToLowestTen(PlayerAttributes.Instance.GetAttribute(gemAttribute)) + 9)
        {
            requirementDisplayMat.color = failColor;
            glow.color = failColor;
        }
        else if (amount < RoundToLowestTen(PlayerAttributes.Instance.GetAttribute(gemAttribute)))
        {
            requirementDisplayMat.color = successColor;
            glow.color = successColor;
        }
        else
        {
            // using intuition can sometimes make this Fail if you under achieve by a small amount

            if (usingIntuition)
            {

                // With intuition a requirement in the band succeeds only if it is not above the
                // exact value.
                if ((amount > PlayerAttributes.Instance.GetAttribute(gemAttribute)))
                {
                    // With attribute 47, an amount of 48 ends up here, while 45 takes the success
                    // branch.
                    requirementDisplayMat.color = failColor;
                    glow.color = failColor;
                }
                else
                {
                    requirementDisplayMat.color = successColor;
                    glow.color = successColor;
                }

            }
            else
            {
                // Without intuition, any amount inside the player's band shows midColor.
                requirementDisplayMat.color = midColor;
                glow.color = midColor;
            }

        }

        float toLevel = amount / 100;
        // The requirement is truncated to tens like the gem level: amount 47 gives 0.4, so _Level
        // is 0.6.
        toLevel = ((toLevel * 10) - ((toLevel * 10) % 1)) / 10;
        requirementDisplayMat.SetFloat("_Level", 1 - toLevel);
        float time = 0;
        // The first half raises alpha from 0 to 1 over duration / 2, and the second half lowers it
        // again; with a duration of 2, each half lasts one second.
        while (time < duration / 2)
        {
            time += Time.deltaTime;
            float alpha = Mathf.Lerp(0, 1, time / (duration / 2));

            requirementDisplayMat.color = new Color(requirementDisplayMat.color.r, requirementDisplayMat.color.g, requirementDisplayMat.color.b, alpha);
            glow.color = new Color(glow.color.r, glow.color.g, glow.color.b, alpha);
            yield return new WaitForEndOfFrame();
            // If the flag is cleared, the coroutine hands over to the 0.3 s fade-out and exits;
            // isFading stays true until that fade-out finishes.
            if (!showRequirements)
            {
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(FadeOutRequiredElement(0.3f));

                }
                yield break;
            }
        }

        // begin fade
        time = 0;
        while (time < duration / 2)
        {
            time += Time.deltaTime;
            float alpha = Mathf.Lerp(1, 0, time / (duration / 2));
            requirementDisplayMat.color = new Color(requirementDisplayMat.color.r, requirementDisplayMat.color.g, requirementDisplayMat.color.b, alpha);
            glow.color = new Color(glow.color.r, glow.color.g, glow.color.b, alpha);
            yield return new WaitForEndOfFrame();
            if (!showRequirements)
            {
                StartCoroutine(FadeOutRequiredElement(0.3f));
                yield break;

            }

        }

        // Resets the sigil to empty and allows the next request to start a new fade.
        requirementDisplayMat.SetFloat("_Level", 1);
        isFading = false;
    }

    IEnumerator FadeOutRequiredElement(float duration)
    {
        float time = 0;
        float startAlpha = requirementDisplayMat.color.a;
        var glow = glowEffect.GetComponent<SpriteRenderer>();
        // The fade-out lasts duration / 6 (0.05 s for 0.3) and starts from whatever alpha the
        // cancelled fade had reached.
        while (time < duration / 6)
        {
            time += Time.deltaTime;
            float alpha = Mathf.Lerp(startAlpha, 0, time / (duration / 6));
            requirementDisplayMat.color = new Color(requirementDisplayMat.color.r, requirementDisplayMat.color.g, requirementDisplayMat.color.b, alpha);
            glow.color = new Color(glow.color.r, glow.color.g, glow.color.b, alpha);
            yield return new WaitForEndOfFrame();
        }
        requirementDisplayMat.SetFloat("_Level", 1);
        isFading = false;
    }

    private float RoundToLowestTen(float num)
    {
        // Drops the ones digit, so 47 becomes 40; because C# % keeps the dividend's sign, -13
        // becomes -10, rounding toward zero.
        return num - (num % 10);
    }

}
