/*
 * Scales an object between two stored local scales by a progress value, blending x, y and z
 * separately. Start captures the current local scale as both ends when all six values are zero,
 * and SetScales stores new ends and snaps to the start.
 */
using UnityEngine;


/*
 * 
 * Animates the scale of an object
 * 
 */
public class AnimateScale : MonoBehaviour
{
    [Header("Keep these all at 0 to automatically fill in values on Start()")]
    public float x_original, y_original, z_original, x_destination, y_destination, z_destination;



    public void Start()
    {
        if (x_original == 0 && y_original == 0 && x_destination == 0 && z_destination == 0 && y_destination == 0 && z_original == 0)
        {
            SetScales(transform.localScale.x, transform.localScale.y, transform.localScale.z, transform.localScale.x, transform.localScale.y, transform.localScale.z);

        }
    }

    public void SetScales(float x_original, float y_original, float z_original, float x_destination, float y_destination, float z_destination)
    {
        this.x_original = x_original;
        this.y_original = y_original;
        this.z_original = z_original;
        this.x_destination = x_destination;
        this.y_destination = y_destination;
        this.z_destination = z_destination;

        Animate(0);
    }

    public void Animate(float percent)
    {
        // e.g. x from 1 to 3 at percent 0.5 gives 2.
        float x_new = x_original * (1 - percent) + x_destination * (percent);
        float y_new = y_original * (1 - percent) + y_destination * (percent);
        float z_new = z_original * (1 - percent) + z_destination * (percent);

        // The scale is written through the SpriteRenderer's transform, which is this object's own
        // transform, so a SpriteRenderer must be present.
        GetComponent<SpriteRenderer>().transform.localScale = new Vector3(x_new, y_new, z_new);


    }
}
