using System.Collections;
using UnityEngine;

/// <summary>
/// One element gem of the stat distribution screen. Its material's "_Level" shows the grade of the
/// element's value as GemUI does (1 minus grade/10); a grade change slides there over the
/// handler's gemAnimationTime.
/// </summary>
public class StatDistributionGem : MonoBehaviour {
    public string element;

    Material mat;
    float level;

    void Awake() {
        mat = GetComponent<Renderer>().material;
    }

    public void SetValue(int value) {
        StopAllCoroutines();
        level = LevelOf(value);
        mat.SetFloat("_Level", level);
    }

    public void IncreaseGrade(int value) {
        ChangeGrade(value);
    }

    public void DecreaseGrade(int value) {
        ChangeGrade(value);
    }

    void ChangeGrade(int value) {
        StopAllCoroutines();
        StartCoroutine(AnimateLevel(LevelOf(value), GetComponentInParent<StatDistributionHandler>().gemAnimationTime));
    }

    IEnumerator AnimateLevel(float to, float duration) {
        float from = level;
        float time = 0;
        while (time < duration) {
            time += Time.deltaTime;
            level = Mathf.Lerp(from, to, time / duration);
            mat.SetFloat("_Level", level);
            yield return null;
        }
        level = to;
        mat.SetFloat("_Level", level);
    }

    // The grade is the value's tens, e.g. 47 is grade 4, shown as 0.6.
    float LevelOf(int value) {
        return 1 - (value / 10) / 10f;
    }
}
