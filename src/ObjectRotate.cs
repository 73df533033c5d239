using UnityEngine;

/// <summary>
/// Spins the object about z at rotationSpeed degrees per second, easing up from zero when
/// accelerateSpeed is set.
/// </summary>
public class ObjectRotate : MonoBehaviour
{
    Vector3 startingRotation;
    public float rotationSpeed;
    public float startRotationSpeed;
    float endSpeed;
    public bool accelerateSpeed = false;


    // Start is called before the first frame update
    void Start()
    {
        endSpeed = rotationSpeed;

        if (accelerateSpeed)
        {
            rotationSpeed = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (accelerateSpeed)
        {
            // Closes 1% of the gap each frame, so the ramp-up depends on frame rate.
            rotationSpeed = Mathf.Lerp(rotationSpeed, endSpeed, 0.01f);
        }
        transform.Rotate(new Vector3(0, 0, rotationSpeed * Time.deltaTime));
    }
}
