/*
 * Raises onMouseScroll on each frame that the scroll wheel moves while the cursor, projected
 * through the main camera, lies inside the bounds of this object's BoxCollider or BoxCollider2D.
 * It uses a plain bounds test with no raycast, so objects overlapping in front do not block it.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnMouseScrollListener : MonoBehaviour {

    public UnityEvent onMouseScroll; //The thing we will call

    private BoxCollider col;
    private BoxCollider2D col2D;
    
    private void Awake(){



        if (onMouseScroll == null) onMouseScroll = new UnityEvent();

        col = GetComponent<BoxCollider>();
        col2D = GetComponent<BoxCollider2D>();




    }



    private void Update(){
        if(col != null) {
            Bounds newBounds = col.bounds;
            // The z coordinate is set to the bounds centre, so only x and y decide containment.
            if (newBounds.Contains(new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y, col.bounds.center.z))) {
                UpdateWithMouseWheel();
            }

        }

        // If both collider types are present and both contain the cursor, the event fires twice in
        // that frame.
        if (col2D != null) {
            Bounds newBounds = col2D.bounds;
            if (newBounds.Contains(new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y, col2D.bounds.center.z))) {
                UpdateWithMouseWheel();
            }
        }

    }


    private void UpdateWithMouseWheel() {
        
        float scrollWheel = Input.GetAxis("Mouse ScrollWheel");
        // The 0.01 threshold ignores tiny axis values.
        if (Mathf.Abs(scrollWheel) > 0.01f) {

            onMouseScroll.Invoke();
        }
    }



}
