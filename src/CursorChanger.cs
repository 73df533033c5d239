/*
 * Draws a sprite cursor in place of the system pointer and plays short scale or color pulses on
 * it. Start caches the renderer, base scale and base color. ChangeSprite and the coroutines rely
 * on these, so Start must run before they are called. StartAnimation picks the coroutine for a
 * CursorAnimationType and records the type in lastAnimation. Grow and Shrink ease the scale along
 * the shared curve and end at the base scale, while SetColor holds nextColor for the same duration
 * and then restores the base color.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(FollowMouse))]
public class CursorChanger : MonoBehaviour
{
    /// <summary>
    /// Static handle for other scripts; Awake keeps the first instance that registers.
    /// </summary>
    public static CursorChanger Instance;
    public enum CursorAnimationType { Grow, Shrink, Color };

    [Header("Animation Values")]
    public float growAndShrinkTime;
    public AnimationCurve growAndShrinkCurve;
    public float growAmount;
    public float shrinkAmount;
    bool hasCurrentAnim = false;
    List<CursorAnimationType> lastAnimation;

    Vector3 ogScale;
    Color nextColor;
    Color defaultColor;

    void Awake() {
        if(Instance != null) {
            // Destroy(this) removes only this component from a duplicate, leaving the first
            // instance registered.
            Destroy(this);
            return;
        }
        Instance = this;
    }

    SpriteRenderer s;

    void Start() {
        lastAnimation = new List<CursorAnimationType>();
        ogScale = transform.localScale;
        s = GetComponent<SpriteRenderer>();
        // Passing the renderer's own sprite back through ChangeSprite makes system cursor
        // visibility match whether a sprite is assigned at startup.
        ChangeSprite(s.sprite);
        defaultColor = s.color;
    }

    /// <summary>
    /// Returns the sprite that was showing so a caller can restore it later; a null sprite brings
    /// the system cursor back.
    /// </summary>
    public Sprite ChangeSprite(Sprite newSprite) {
        Sprite oldSprite = s.sprite;
        if(newSprite == null) {
            Cursor.visible = true;
            s.sprite = null;
        } else {
            Cursor.visible = false;
            s.sprite = newSprite;
        }
        return(oldSprite);
    }

    public void StartAnimation(CursorAnimationType type) {
        if (hasCurrentAnim) {
            if(lastAnimation.Contains(type)) {
                switch (type)
                {
                    case CursorAnimationType.Grow:
                        StopCoroutine(Grow());
                        StartCoroutine(Grow());
                        break;
                    case CursorAnimationType.Shrink:
                        StopCoroutine(Shrink());
                        StartCoroutine(Shrink());
                        break;
                    case CursorAnimationType.Color:
                        StopCoroutine(SetColor());
                        StartCoroutine(SetColor());
                        break;
                    default:
                        break;
                }
                lastAnimation.Remove(type);
            }
        } else {
            // Starts the coroutine matching the requested type; the type is then appended to
            // lastAnimation below.
            switch (type)
            {
                case CursorAnimationType.Grow:
                    StartCoroutine(Grow());
                    break;
                case CursorAnimationType.Shrink:
                    StartCoroutine(Shrink());
                    break;
                case CursorAnimationType.Color:
                    StartCoroutine(SetColor());
                    break;
                default:
                    break;
            }
        }
        lastAnimation.Add(type);
    }

    /// <summary>
    /// nextColor must be set before the Color coroutine starts, since SetColor reads it on its
    /// first step.
    /// </summary>
    public void StartColorChange(Color newcolor) {
        nextColor = newcolor;
        StartAnimation(CursorAnimationType.Color);
    }

    IEnumerator Grow() {
        float time = 0;
        while(time < growAndShrinkTime) {

            time += Time.deltaTime;

            // The curve output blends the scale factor from 1 toward growAmount: with growAmount
            // 1.5 and a curve value of 0.5, the cursor is 1.25 times its base scale.
            transform.localScale = ogScale * Mathf.Lerp(1, growAmount, growAndShrinkCurve.Evaluate(time / growAndShrinkTime));

            yield return new WaitForEndOfFrame();
        }

        // Snaps back to the base scale; a duration of zero or less skips the loop and only does
        // this.
        transform.localScale = ogScale;

    }

    IEnumerator Shrink() {
        float time = 0;

        while (time < growAndShrinkTime) {

            time += Time.deltaTime;

            transform.localScale = ogScale * Mathf.Lerp(1, shrinkAmount, growAndShrinkCurve.Evaluate(time / growAndShrinkTime));

            yield return new WaitForEndOfFrame();
        }

        transform.localScale = ogScale;

    }

    IEnumerator SetColor()
    {

        float time = 0;

        // The color is applied at once and held for growAndShrinkTime before the default captured
        // in Start returns.
        s.color = nextColor;

        while (time < growAndShrinkTime) {
            time += Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }

        s.color = defaultColor;

    }
}
