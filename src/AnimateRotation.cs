/*
 * Turns an object's local rotation between two stored Euler angle sets by a progress value. Start
 * captures the current local angles as both ends when all six are zero, and SetRotations stores
 * new ends and snaps to the start. Each axis is blended as a plain number rather than as a
 * quaternion, so 350 to 10 degrees passes through 180 at percent 0.5 instead of through 0.
 */
using UnityEngine;


/*
 * 
 * Animates the rotation of an object
 * 
 */
public class AnimateRotation : MonoBehaviour
{
    [Header("Keep these all at 0 to automatically fill in values on Start()")]
    public float x_original, y_original, z_original, x_destination, y_destination, z_destination;



    public void Start()
    {
        if (x_original == 0 && y_original == 0 && x_destination == 0 && z_destination == 0 && y_destination == 0 && z_original == 0)
        {
            // localEulerAngles is read back in the 0 to 360 range, so an angle of -10 is captured
            // as 350.
            SetRotations(transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z, transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z);

        }
    }

    public void SetRotations(float x_original, float y_original, float z_original, float x_destination, float y_destination, float z_destination)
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
        float x_new = x_original * (1 - percent) + x_destination * (percent);
        float y_new = y_original * (1 - percent) + y_destination * (percent);
        float z_new = z_original * (1 - percent) + z_destination * (percent);

        Quaternion rot = new Quaternion();
        rot = Quaternion.Euler(x_new, y_new, z_new);

        transform.localRotation = rot;


    }
}
