/*
 * Pulses a sprite's alpha while on is set and holds it at bottom otherwise. The colour is
 * recomputed every frame.
 */
using UnityEngine;

public class StrikeArrow : MonoBehaviour
{
    public bool on;

    public float pulse_speed;
    public float pulse_smoothness;
    private float pulse_position;

    public float top=1f;
    public float bottom;

    private SpriteRenderer sprite;

    void Start()
    {
        sprite = GetComponent<SpriteRenderer>();
        ResetAlpha();
    }

    void Update()
    {
        if (on)
        {
            pulse_position += Time.deltaTime * pulse_speed;
        }
        else
        {
            pulse_position = 0f;
        }
        ResetAlpha();
    }

    void ResetAlpha()
    {
        // Maps the cosine of the phase to 0..1, shaped by pulse_smoothness: phase 0 gives 0, and
        // pi gives 1.
        float alpha = -1f * Mathf.Pow(Mathf.Abs(Mathf.Cos(pulse_position)), pulse_smoothness) * Mathf.Sign(Mathf.Cos(pulse_position)) * .5f + .5f;
        // Alpha is then scaled into bottom..top, so bottom .2 gives values from .2 to 1.
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, (on ? alpha : 0) * (top - bottom) + bottom);
    }
}
