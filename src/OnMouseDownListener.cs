using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Raises onMouseDown either on press, or only on a release over the same collider that was
/// pressed, selected by onClick.
/// </summary>
public class OnMouseDownListener : MonoBehaviour
{
    public UnityEvent onMouseDown; //The thing we will call

    // This event is called when you click the object that it is attached to
    public bool onClick = true;

    //Instaniate the thing we will call
    private void Awake()
    {
        // Guards against a null event when the component is added from code instead of the
        // Inspector.
        if (onMouseDown == null)
            onMouseDown = new UnityEvent();
    }

    //When clicking starts, if we want release mouse down behavior, don't run event
    private void OnMouseDown()
    {
        if (!onClick)
        {
            onMouseDown.Invoke();
        }
    }

    //When "clicking" ends and we want to clicking mouse down behavior, run the event
    //*For some reason this also counts dragging, but it has to start and stop on the same object
    private void OnMouseUpAsButton()
    {
        if (onClick)
        {
            onMouseDown.Invoke();
        }
    }

    
}
