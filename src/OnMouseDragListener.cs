using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Raises onMouseDrag every frame while a mouse drag that started on this collider continues.
/// </summary>
public class OnMouseDragListener : MonoBehaviour
{
    public UnityEvent onMouseDrag; //The thing we will call

    //Instaniate the thing we will call
    private void Awake()
    {
        if (onMouseDrag == null)
            onMouseDrag = new UnityEvent();
    }

    // While there's a drag on the function
    // Call the event we instantiated in awake
    private void OnMouseDrag()
    {
        onMouseDrag.Invoke();
    }
}
