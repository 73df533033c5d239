/*
 * Moves an object in x and y along a straight line between two stored points, leaving z as it is.
 * Start captures the current position as both ends when all four coordinates are zero, so a setup
 * that really is 0,0 to 0,0 is also replaced. SetPositions stores new ends and snaps to the start.
 * useLocalPositions picks local or world coordinates, both for that capture and for every write.
 */
using UnityEngine;

/*
 * 
 * Animates the position of an object
 * 
 */
public class AnimatePosition : MonoBehaviour
{
    [Header("Keep these all at 0 to automatically fill in values on Start()")]
    public float x_original, y_original, x_destination, y_destination;
    public float last_percent = 0;
    public bool useLocalPositions = true; // local vs global positions (does not effect calculation)

    public void Start()
    {
        if (x_original == 0 && y_original == 0 && x_destination == 0 && y_destination == 0)
        {
            if (useLocalPositions)
            {
                SetPositions(transform.localPosition.x, transform.localPosition.y, transform.localPosition.x, transform.localPosition.y);
            }
            else
            {
                SetPositions(transform.position.x, transform.position.y, transform.position.x, transform.position.y);
            }
        }
    }

    public void SetPositions(float x_original, float y_original, float x_destination, float y_destination)
    {
        this.x_original = x_original;
        this.y_original = y_original;
        this.x_destination = x_destination;
        this.y_destination = y_destination;

        Animate(0);
    }

    public void Animate(float percent)
    {
        // e.g. from x 2 to 6 at percent 0.25 this gives 3.
        float x_new = x_original * (1 - percent) + x_destination * (percent);
        float y_new = y_original * (1 - percent) + y_destination * (percent);

        if (useLocalPositions)
        {
            transform.localPosition = new Vector3(x_new, y_new, transform.localPosition.z);
        }
        else
        {
            transform.position = new Vector3(x_new, y_new, transform.position.z);
        }

        // Records the progress last applied, e.g. 0.5 after a half-way call.
        last_percent = percent;
    }
}
