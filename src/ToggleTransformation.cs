/*
 * Drives a transform's local X/Y position, X/Y scale and Z rotation from animation curves, all
 * sampled at one shared progress value between 0 and 1. Each frame, DoTransformation either moves
 * that progress toward 1 or 0 according to isEnabled, or, when usingIsEnabled is off, reads a
 * progress set elsewhere and derives isEnabled from it. SetEnabled, Toggle and ResetTransformation
 * are the ways other code changes that state.
 */
using UnityEngine;

public class ToggleTransformation : MonoBehaviour {
    [Header("Position")]
    public bool enableXTranslation = false;
    public bool enableYTranslation = false;
    [Header("Scale")]
    public bool enableXScale = false;
    public bool enableYScale = false;
    [Header("Rotation")]
    public bool enableZRotation = false;

    [Header("Lerper")]
    public bool isEnabled = false;
    public float lerpTime;
    public float percentage;

    [Header("Enable lerping with isEnabled")]
    public bool usingIsEnabled = true;
    
    public AnimationCurve xTranslation = AnimationCurve.Linear(0, 0, 1, 0);
    public AnimationCurve yTranslation = AnimationCurve.Linear(0, 0, 1, 0);
    public AnimationCurve xScale = AnimationCurve.Linear(0, 1, 1, 1);
    public AnimationCurve yScale = AnimationCurve.Linear(0, 1, 1, 1);
    public AnimationCurve zRotation = AnimationCurve.Linear(0, 0, 1, 0);

    /// <summary>
    /// Applies the pose once at startup so the first rendered frame already matches the current
    /// percentage.
    /// </summary>
    private void Start() {
        DoTransformation();
    }
    private void Update() {
        DoTransformation();
    }

    public void DoTransformation() {
        //EnableLerping - percentage
        if(usingIsEnabled) {
            if(isEnabled) {
                // Progress moves by deltaTime/lerpTime per frame, so a full sweep takes lerpTime
                // seconds; for example, lerpTime 2 and a 0.5 s frame add 0.25, clamped at 1.
                percentage = Mathf.Min(1, percentage + Time.deltaTime / lerpTime);
            } else {
                percentage = Mathf.Max(0, percentage - Time.deltaTime / lerpTime);
            }
        } else {
            isEnabled = percentage > 0;
        }

        //Positions
        if(enableXTranslation || enableYTranslation) {
            // Axes whose flag is off keep their current value, so other scripts can still drive
            // them.
            transform.localPosition = new Vector3(
                enableXTranslation ? xTranslation.Evaluate(percentage) : transform.localPosition.x,
                enableYTranslation ? yTranslation.Evaluate(percentage) : transform.localPosition.y,
                transform.localPosition.z
            );
        }

        //Scales
        if(enableXScale || enableYScale) {
            transform.localScale = new Vector3(
                enableXScale ? xScale.Evaluate(percentage) : transform.localScale.x,
                enableYScale ? yScale.Evaluate(percentage) : transform.localScale.y,
                transform.localScale.z
            );
        }
        //Rotation
        if(enableZRotation) {
            transform.localRotation = Quaternion.Euler(
                transform.localRotation.eulerAngles.x,
                transform.localRotation.eulerAngles.y,
                enableZRotation ? zRotation.Evaluate(percentage) : transform.localRotation.eulerAngles.z
            );
        }
    }

    public void SetEnabled(bool isEnabled) {
        this.isEnabled = isEnabled;
    }
    public void Toggle() { isEnabled = !isEnabled; }
    /// <summary>
    /// Only jumps the progress; the transform follows on the next DoTransformation call.
    /// </summary>
    public void ResetTransformation(bool toEnd = false) { percentage = toEnd ? 1f : 0f; }
}
