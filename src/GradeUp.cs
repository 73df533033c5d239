/*
 * Fills a grade-up panel for one element and plays its text animation. UpdateStatusText builds the
 * heading from the stored grade, takes ability text from active abilities whose requirement on the
 * element's RAW_ stat starts at that grade, and then starts GradeUpAnimation. GradeUpAnimation
 * reveals the text objects on a schedule and sets the controller's done flag, while Skip sets its
 * skip flag instead; the controller waits on either one. The panel relies on stat and controller
 * being assigned by GradeUpController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class GradeUp : MonoBehaviour
{
    public TextMeshPro titleBox;
    public TextMeshPro abilityBox;
    public TextMeshPro bodyBox;
    public string stat;
    /// <summary>
    /// The grade is used as an index, so grades 0 through 10 are covered.
    /// </summary>
    public string[] numericDescriptors = { "no", "first", "second", "third", "fourth", "fifth", "sixth", "seventh", "eighth", "ninth", "tenth" };
    public GradeUpController controller;
    public GameObject[] text;
    public float initialOffset;
    public float textFadeOffset;

    public void UpdateStatusText()
    {
        string fullText = string.Empty;


        int botchedGrade = Mathf.RoundToInt(PlayerAttributes.Instance.GetAttribute("GRADEUP_" + stat));

        // add heading text, including the grade got + grade of mastery
        fullText += "You have achieved the " + numericDescriptors[botchedGrade] + " grade of mastery in the " + Helpers.Capitalize(stat.ToLower()) + " element.";
        titleBox.GetComponent<TextParser>().Parse(fullText);


        // search all your abilities to see if any of them match the stat and acheived grade
        var abilities = AbilityManager.Instance.GetActiveAbilities("RAW_" + stat);
        foreach (var ability in abilities)
        {

            foreach (var item in ability.requirements)
            {
                if (item.stat.ToLower() == ("RAW_" +stat).ToLower())
                {
                    // can have multiple abilities for a given met stat. just be careful we don't have an ability at multiple levels 
                    if (item.stat_dependence_min == botchedGrade * 10)
                    {

                        fullText = ability.gradeUpText;
                        // "/c" separates the ability line from the body text, and only the first
                        // two pieces are used; empty pieces are dropped.
                        string[] texts = fullText.Split(new string[] { "/c"}, System.StringSplitOptions.RemoveEmptyEntries);
                        if (texts.Length > 0)
                        {
                            abilityBox.GetComponent<TextParser>().Parse(texts[0]);
                            if (texts.Length == 1)
                            {
                                bodyBox.GetComponent<TextParser>().Parse(string.Empty);
                            }
                            else
                            {
                                bodyBox.GetComponent<TextParser>().Parse(texts[1]);
                            }
                        }
                    }
                }
            }
        }

        StartCoroutine(GradeUpAnimation());
    }

    public void Skip()
    {
        controller.skip = true;
        // After a skip, this panel never sets done, so the controller resumes through its skip
        // flag instead.
        StopAllCoroutines();
    }

    IEnumerator GradeUpAnimation()
    {

        float time = 0;
        int currentFade = 0;

        while (time < controller.sitTime)
        {

            // Element n activates after initialOffset + n × textFadeOffset seconds; with 0.5 and
            // 0.3 that is 0.5, 0.8 and 1.1 s, and at most one element activates per frame.
            if (time > initialOffset + (currentFade * textFadeOffset))
            {
                if (currentFade < text.Length)
                {
                    text[currentFade].GetComponent<UI_Element>().Activate(true);
                    currentFade += 1;
                }

            }
            yield return new WaitForEndOfFrame();
            time += (Time.deltaTime);
            // The controller's skip cooldown counts down only while a panel is animating.
            controller.skipCooldown -= Time.deltaTime;
        }
        yield return new WaitForEndOfFrame();

        controller.done = true;

    }
}
