/*
 * Zooms the main orthographic camera onto this object when it is clicked and, once there, spawns a
 * UI prefab from Resources as a child. It zooms back to the camera's starting view on request. A
 * click blocker stays active during each move, and any children are destroyed whenever the camera
 * is not centred on this object.
 */
using UnityEngine;
using System.Collections;

public class MapZoomInOnSelect : MonoBehaviour {
   
    public Vector3 center_location; // outter object
    public float zoom_level;

    // cached values
    public Vector3 cached_center;
    public float cached_zoom;

    /// <summary>
    /// Blocks all mouse input when adjust the map.
    /// </summary>
    public GameObject clickblocker;
    public Camera cam; // should only be one
    public float zoom_speed;

    public string UI_to_load;

    private void Awake()
    {
        clickblocker = GameObject.FindGameObjectWithTag("ClickBlocker");
    }

    void Start () {
        cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        cached_center = cam.transform.position;
        cached_zoom = cam.orthographicSize;
        // The target keeps the camera's own z, so only x and y change.
        center_location = new Vector3(transform.position.x, transform.position.y, cam.transform.position.z);
        clickblocker.SetActive(false);
    }
	
	void Update () {
        if (cam.transform.position != center_location)
        {
            foreach (Transform child in transform)
            {
                // Spawned UI therefore survives only while the camera sits exactly on
                // center_location.
                GameObject.Destroy(child.gameObject);
            }
        }
        
	}

    void OnMouseDown()
    {
        StartCoroutine(ZoomToLocation());
    }

    IEnumerator ZoomToLocation()
    {
        float elapsed = 0f;
        float current_zoom = cam.orthographicSize;
        Vector3 current_center = cam.transform.position;

        clickblocker.SetActive(true);

        while(cam.transform.position != center_location || cam.orthographicSize != zoom_level)
        {
            // Mathf.Lerp clamps its fraction, so once elapsed reaches 1/zoom_speed the camera
            // lands exactly on the target and the loop ends; zoom_speed 2 takes half a second.
            // zoom_speed must be positive for the loop to finish.
            float x = Mathf.Lerp(current_center.x, center_location.x, elapsed * zoom_speed);
            float y = Mathf.Lerp(current_center.y, center_location.y, elapsed * zoom_speed);

            cam.transform.position = new Vector3(x, y, cam.transform.position.z);
            cam.orthographicSize = Mathf.Lerp(current_zoom, zoom_level, elapsed * zoom_speed);
            yield return new WaitForEndOfFrame();
            elapsed += Time.deltaTime;
        }
        if (Resources.Load(UI_to_load) != null)
        {
            GameObject bped = (GameObject)Instantiate(Resources.Load(UI_to_load), Vector3.zero, Quaternion.identity);
            bped.transform.parent = transform;
            bped.transform.localScale = new Vector3(1, 1, 1);
            // Vector3.back offsets the UI by one unit in -z from this object.
            bped.transform.position = transform.position + Vector3.back;
        }

        clickblocker.SetActive(false);
    }

    public void ReturnToMainCamera()
    {
        StartCoroutine(ZoomOut());
    }

    IEnumerator ZoomOut()
    {
        float elapsed = 0f;
        clickblocker.SetActive(true);
        // Starts from this object's x and y rather than the camera's current position, so the
        // first frame snaps the camera there.
        Vector3 start_center = transform.position;
        float start_zoom = cam.orthographicSize;

        while (cam.transform.position != cached_center || cam.orthographicSize != cached_zoom)
        {
            float x = Mathf.Lerp(start_center.x, cached_center.x, elapsed * zoom_speed);
            float y = Mathf.Lerp(start_center.y, cached_center.y, elapsed * zoom_speed);

            cam.transform.position = new Vector3(x, y, cam.transform.position.z);
            cam.orthographicSize = Mathf.Lerp(start_zoom, cached_zoom, elapsed * zoom_speed);
            yield return new WaitForEndOfFrame();
            elapsed += Time.deltaTime;
        }
        clickblocker.SetActive(false);

        // Children are destroyed again here, after the camera is back at cached_center.
        foreach (Transform child in transform)
        {
            GameObject.Destroy(child.gameObject);
        }
    }
}
