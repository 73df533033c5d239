/*
 * Plays grade-up announcements after a scene transition or on request. CheckStats compares each
 * element's RAW_ value in tens with its stored GRADEUP_ count, and for every missing grade it
 * darkens the screen, spawns a GradeUp panel plus that element's sigil, raises the count by one
 * and waits for the panel's done or skip flag. The drawer is closed before the first panel and
 * reopened at the end, after which the controller destroys its own GameObject. The skip, done and
 * skipCooldown fields are shared with the GradeUp panel.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class GradeUpController : MonoBehaviour
{
    // draw grade up progression
    public GameObject gradeupprefab;
    GameObject thisAnim;
    public GameObject[] elementprefabs;
    public string[] elements;
    public Renderer darken;
    public Color fromColor;
    public Color toColor;
    public float fadeTime;
    public float delay;
    public float sitTime;
    public float endFadeSpeed;
    public float betweenDelay;
    public bool skip;
    public bool done;
    /// <summary>
    /// When true, Start does not begin the check; TriggerCheckStats must start it, and the
    /// transition wait is skipped.
    /// </summary>
    public bool waitForTrigger;

    GameObject gradeup;

    public float skipCooldown;
    /// <summary>
    /// Holds skipCooldown's starting value, which is restored after each accepted skip.
    /// </summary>
    float skipReset;
    public GameObject clickBlocker;

    Coroutine animationRoutine;
    void Start()
    {
        darken.material.color = fromColor;
        skip = false;
        done = false;
        skipReset = skipCooldown;
        clickBlocker.SetActive(false);
        animationRoutine = null;
        if (!waitForTrigger)
        {
            animationRoutine = StartCoroutine(CheckStats());
        }

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void TriggerCheckStats()
    {
        // Runs at most once per controller, because the handle is never cleared.
        if (animationRoutine == null)
        {
            animationRoutine = StartCoroutine(CheckStats());
        }
    }
    public IEnumerator CheckStats()
    {
        clickBlocker.SetActive(true);
        var drawer = GameObject.FindGameObjectWithTag("DrawerBase").GetComponent<AnimationQueue>();
        bool startStateOpen = drawer.isEntered;
        float percent = 0;
        PlayerAttributes attributes = PlayerAttributes.Instance;
        if (!waitForTrigger)
        {
            delay = TransitionManager.Instance.FindWhenToSwitchUI(TransitionScreen.TransitionType.Fade);
            yield return new WaitForSeconds(delay);
        }
        percent = 0;
        bool first = true;
        for (int i = 0; i < elements.Length; i++)
        {

            // check if player has increased in a given element (how to know what threshhold is besides just going -10?)
            int actualGrade = Mathf.FloorToInt(PlayerAttributes.Instance.GetAttribute("RAW_" + elements[i]) / 10);

            // RAW_ 37 gives grade 3; with a stored count of 1 the loop runs twice, showing one
            // panel per grade gained.
            while (actualGrade > attributes.GetAttribute("GRADEUP_" + elements[i]))
            {

                if (actualGrade > attributes.GetAttribute("GRADEUP_" + elements[i]))
                {
                    // pop the summary up:
                    if (first)
                    {
                        first = false;
                        FXManager.Instance.StartEffect("FunctionCalls/MainMenuCloser");
                        drawer.ClearQueue();
                        drawer.Exit(0.5f);
                    }   

                    // percent is shared and not reset inside the loop, so the darkening fades in
                    // only before the first panel; later panels find it already at 1.
                    while (percent < 1)
                    {
                        percent += Time.deltaTime / fadeTime;
                        if (darken.material.color != toColor)
                        {
                            darken.material.color = Color.Lerp(fromColor, toColor, percent);
                        }
                        yield return new WaitForEndOfFrame();
                    }

                    // Do Gradeup Here!
                    // send the correct animation
                    gradeup = Instantiate(gradeupprefab, transform);
                    thisAnim = Instantiate(elementprefabs[i], transform);
                    gradeup.GetComponent<GradeUp>().stat = elements[i];
                    gradeup.GetComponent<GradeUp>().controller = this;

                    StartElement();

                    //wait until timer has elapsed, or prompt has satisfied by player action
                    attributes.SetAttribute("GRADEUP_" + elements[i], attributes.GetAttribute("GRADEUP_" + elements[i]) + 1);

                    // The count was raised before this wait, so the while condition moves one
                    // grade per panel; the wait ends on either skip or done.
                    yield return new WaitUntil(() => { bool b = true;  return skip || done == b; });


                    EndElement();


                    // Waits 1 / endFadeSpeed + betweenDelay (speed 2 and delay 0.5 give 1 s) so
                    // the exit animation can finish before the panel is destroyed.
                    yield return new WaitForSeconds(1/endFadeSpeed + betweenDelay);
                    Destroy(gradeup);
                    gradeup = null;
                    skip = false;
                    done = false;

                }

            }



        }
        percent = 0;
        // Color.Lerp clamps its factor, so darken equals toColor exactly only after a completed
        // fade-in; if no grade-up occurred, no fade-back runs.
        if (darken.material.color == toColor)
        {
            while (percent < 1)
            {

                percent += Time.deltaTime / fadeTime;
                darken.material.color = Color.Lerp(toColor, fromColor, percent);
                yield return new WaitForEndOfFrame();

            }

        }

        drawer.ClearQueue();
        drawer.Delay(1f);
        drawer.Enter(0.5f);


        yield return new WaitForEndOfFrame();


        // Destroying the GameObject also ends this coroutine.
        DestroyImmediate(gameObject);
    }
    public void Skip()
    {
        if (gradeup != null)
        {
            // Ignores the request while a skip is already pending or the cooldown has not yet
            // reached zero.
            if (!skip && skipCooldown <= 0)
            {
                gradeup.GetComponent<GradeUp>().Skip();
                skipCooldown = skipReset;
            }
        }

    }
    public void StartElement()
    {
        thisAnim.GetComponent<UI_Element>().Activate(true);
        gradeup.GetComponent<UI_Element>().Activate(true);

    }
    public void EndElement()
    {
        thisAnim.GetComponent<PlayerGainStat_GemSigil>().mult = endFadeSpeed;
        thisAnim.GetComponent<UI_Element>().Activate(false);

        // This local shadows the elements field; it gathers the panel's UI_Element children so all
        // of them exit at endFadeSpeed.
        var elements = gradeup.GetComponentsInChildren<UI_Element>();
        for (int i = 0; i < elements.Length; i++)
        {
            elements[i].open_speed = endFadeSpeed;
            elements[i].Activate(false);

        }
    }


}
