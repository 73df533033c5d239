/*
 * Draws the outline of this object's 2D collider with a LineRenderer and moves the particles
 * object around it corner by corner. Start reads the points from a PolygonCollider2D, or from the
 * four corners of a BoxCollider2D if there is none, then calls SetLine. SetLine fills boundPoints,
 * sets the line and picks the nearest starting corner. Update moves the particles toward the
 * current corner at particle_speed and advances to the next corner once they are within
 * move_threshold on every axis.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class ParticleOutline : MonoBehaviour
{

	
    public Vector2[] colliderBoundPoints;
    public List<Vector3> boundPoints;
    public Vector2 maxBound, minBound;

    public LineRenderer lr;
	public GameObject particles;

    public float move_threshold;

    public int current_particle_point;
    
    public float particle_speed;

    public float fadeSpeed;

    // Use this for initialization
    void Start()
    {

        // Seeded inverted so that the first point replaces them, which assumes points lie within
        // ±100.
        maxBound = Vector2.one * -100;
        minBound = Vector2.one * 100;

		if(GetComponent<PolygonCollider2D>() != null) {

            colliderBoundPoints = GetComponent<PolygonCollider2D>().points;

            foreach (Vector2 point in colliderBoundPoints) {

                if(maxBound.x < point.x) {
                    maxBound.x = point.x;
                }

                if (maxBound.y < point.y) {
                    maxBound.y = point.y;
                }

                if (minBound.x > point.x) {
                    minBound.x = point.x;
                }

                if (minBound.y > point.y) {
                    minBound.y = point.y;
                }

            }
		} else {
            BoxCollider2D box = GetComponent<BoxCollider2D>();
            // Box corners are taken in the collider's local space, like polygon points.
            maxBound = box.offset + box.size / 2;
            minBound = box.offset - box.size / 2;

            colliderBoundPoints = new Vector2[4];

            // The corners run top-right, top-left, bottom-left, bottom-right. With offset (0,0)
            // and size (2,1) they are (1,0.5), (−1,0.5), (−1,−0.5) and (1,−0.5).
            colliderBoundPoints[0] = maxBound;
            colliderBoundPoints[1] = maxBound - new Vector2(box.size.x, 0);
            colliderBoundPoints[2] = maxBound - new Vector2(box.size.x, box.size.y);
            colliderBoundPoints[3] = maxBound - new Vector2(0, box.size.y);

        }


        SetLine();

    }

    public void SetLine()
    {
        lr.positionCount = colliderBoundPoints.Length;

        for (int i = 0; i < colliderBoundPoints.Length; i++)
        {
            // Points are appended without clearing, so boundPoints is expected to be empty here.
            // Each Vector2 becomes a Vector3 with z 0.
            boundPoints.Add(colliderBoundPoints[i]);
        }

        lr.SetPositions(boundPoints.ToArray());

        float closest = 1000;

        for (int i = 0; i < colliderBoundPoints.Length; i++)
        {
            // Compares the particles' world position with each outline point. The seed of 1000
            // lets any nearer point win, and ties keep the earlier index.
            if(Vector3.Distance(particles.transform.position, colliderBoundPoints[i]) < closest)
            {
                closest = Vector3.Distance(particles.transform.position, colliderBoundPoints[i]);
                current_particle_point = i;
            }
        }

		// The particles jump straight to the chosen corner in local space.
		particles.transform.localPosition = boundPoints[current_particle_point];

    }

    // Update is called once per frame
    void Update()
    {


        // MoveTowards limits each step to particle_speed × deltaTime and never overshoots the
        // corner.
        particles.transform.localPosition = Vector3.MoveTowards(particles.transform.localPosition, boundPoints[current_particle_point], Time.deltaTime * particle_speed);




        // These are strict tests on each axis. All six must pass before the target advances.
        if (particles.transform.localPosition.x > boundPoints[current_particle_point].x - move_threshold)
        {
            if (particles.transform.localPosition.x < boundPoints[current_particle_point].x + move_threshold)
            {
                if (particles.transform.localPosition.y > boundPoints[current_particle_point].y - move_threshold)
                {
                    if (particles.transform.localPosition.y < boundPoints[current_particle_point].y + move_threshold)
                    {
                        if (particles.transform.localPosition.z > boundPoints[current_particle_point].z - move_threshold)
                        {
                            if (particles.transform.localPosition.z < boundPoints[current_particle_point].z + move_threshold)
                            {
                                // After the last point, the target wraps to index 0, closing the
                                // loop.
                                if (current_particle_point < colliderBoundPoints.Length - 1)
                                {
                                    current_particle_point += 1;
                                }

                                else
                                {
                                    current_particle_point = 0;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
