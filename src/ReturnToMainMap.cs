/*
 * Clicking this object asks the nearest parent MapZoomInOnSelect to zoom back out.
 */
using UnityEngine;

public class ReturnToMainMap : MonoBehaviour {
  
    void OnMouseDown()
    {
        GetComponentInParent<MapZoomInOnSelect>().ReturnToMainCamera();
    }
}
