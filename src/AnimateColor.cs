/*
 * Blends a TextMeshPro or SpriteRenderer color linearly between two stored colors by a progress
 * value. Start captures the current color as both ends when both are left black. Until
 * SetBoundaries supplies a destination, nothing changes visibly; SetBoundaries then snaps to the
 * start color through Animate(0).
 */
using UnityEngine;
using TMPro;


/*
 * 
 * Animates the color of an object
 * 
 */
public class AnimateColor : MonoBehaviour
{
    [Header("Keep these all at black to automatically fill in values on Start()")]
    public Color color_original = Color.black;
    public Color color_destination = Color.black;
    /// <summary>
    /// Set only in Start. Animate also checks for the component itself, so calls made before Start
    /// still reach the text.
    /// </summary>
    bool is_text = false;


    public void Start()
    {
        if (GetComponent<TextMeshPro>())
        {
            is_text = true;

            if (color_original == Color.black && color_destination == Color.black)
            {
                SetBoundaries(GetComponent<TextMeshPro>().color, GetComponent<TextMeshPro>().color);
            }
        }
        else
        {
            if (color_original == Color.black && color_destination == Color.black)
            {
                SetBoundaries(GetComponent<SpriteRenderer>().color, GetComponent<SpriteRenderer>().color);
            }
        }

    }

    public void SetBoundaries(Color color_from, Color color_to)
    {
        color_original = color_from;
        color_destination = color_to;

        Animate(0);
    }

    public void Animate(float percent)
    {
        // Percent 0 gives the original and 1 gives the destination; e.g. black to white at 0.25
        // gives grey 0.25 with alpha 1.
        Color intermediate_position = color_original * (1 - percent) + color_destination * (percent);

        if (is_text || GetComponent<TextMeshPro>())
        {
            GetComponent<TextMeshPro>().color = intermediate_position;
        }
        else
        {
            GetComponent<SpriteRenderer>().color = intermediate_position;
        }
    }
}
