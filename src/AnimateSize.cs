/*
 * Resizes either a TextMeshPro box or a SpriteRenderer's drawn size between two stored width and
 * height pairs by a progress value. For text the size lives in the margins. Start reads width and
 * height as the negated right and bottom margins, and Animate writes them back negated. Start
 * captures the current size as both ends only when all four values are zero, and SetBoundaries
 * stores new ends and snaps to the start.
 */
using UnityEngine;
using TMPro;


/*
 * 
 * Animates the size of an object
 * 
 */
public class AnimateSize : MonoBehaviour
{
    [Header("Keep these all at 0 to automatically fill in values on Start()")]
    public float width_original, height_original, width_destination, height_destination;
    bool is_text = false;


    public void Start()
    {
        if (GetComponent<TextMeshPro>())
        {
            is_text = true;

            if (width_original == 0 && height_original == 0 && width_destination == 0 && height_destination == 0)
            {
                // e.g. a right margin of -3 and a bottom margin of -2 are stored as width 3 and
                // height 2.
                SetBoundaries(-GetComponent<TextMeshPro>().margin.z, -GetComponent<TextMeshPro>().margin.w, -GetComponent<TextMeshPro>().margin.z, -GetComponent<TextMeshPro>().margin.w);
            }
        }
        else
        {
            if (width_original == 0 && height_original == 0 && width_destination == 0 && height_destination == 0)
            {
                // Sprite sizes are stored as they are, as Animate writes them.
                SetBoundaries(GetComponent<SpriteRenderer>().size.x, GetComponent<SpriteRenderer>().size.y, GetComponent<SpriteRenderer>().size.x, GetComponent<SpriteRenderer>().size.y);
            }
        }

    }

    public void SetBoundaries(float width_original, float height_original, float width_destination, float height_destination)
    {
        this.width_original = width_original;
        this.height_original = height_original;
        this.width_destination = width_destination;
        this.height_destination = height_destination;

        Animate(0);
    }

    public void Animate(float percent)
    {
        float width_intermediate = width_original * (1 - percent) + width_destination * (percent);
        float height_intermediate = height_original * (1 - percent) + height_destination * (percent);

        if (is_text || GetComponent<TextMeshPro>())
        {
            // Any left or top margin set elsewhere is replaced by zero on every call.
            GetComponent<TextMeshPro>().margin = new Vector4(0, 0, -width_intermediate, -height_intermediate);
        }
        else
        {
            GetComponent<SpriteRenderer>().size = new Vector2(width_intermediate, height_intermediate);
        }
    }
}
