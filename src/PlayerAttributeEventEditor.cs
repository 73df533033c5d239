using UnityEngine;
using TMPro;

public class PlayerAttributeEventEditor : MonoBehaviour
{
    public PlayerAttributes.AttributeChangedEvent attributeEvent;

    // Start is called before the first frame update
    void Start()
    {
        // This replaces the shared attribute event with the one set on this object, so the last
        // editor to start wins.
        PlayerAttributes.Instance.attributeEvent = attributeEvent;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
