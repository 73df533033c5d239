/*
 * Handles a click on this object's collider. Every dependency check must pass, then the message is
 * posted through MessageManager and the stat influences are applied. With goBack set, a return
 * option framed by EventChanger's top and bottom lines is added at Start and again after each
 * message.
 */
using UnityEngine;

public class LabyrinthElement : MonoBehaviour {

    public string message;
    public EventOptionStatDependence[] dependencies;
    public EventOptionStatInfluence[] influences;

    public bool goBack;
    public MessageManager.MessageType returnMessage;

    public void Start() {
        if (goBack)
        {
            AddReturn();
        }
    }

    public void OnMouseDown() {

        // One failing check cancels the whole click, including the influences; an empty array lets
        // every click through.
        foreach (EventOptionStatDependence dependence in dependencies)
        {
            //if the dependence check fails, then the click should not register
            if(dependence.CalculateOutcome() == false)
            {
                return;
            }
        }

        // The return block is cleared here and added again after the new message, so it comes
        // after that message.
        if (goBack)
        {
            RemoveReturn();
        }

        //create a message object
        MessageManager.Instance.AddMessage(new MessageManager.MessageType(message));

        if (goBack)
        {
            AddReturn();
        }

        foreach (EventOptionStatInfluence influence in influences)
        {
            influence.ApplyInfluence();
        }
    }

    public void AddReturn() {

        MessageManager.Instance.AddMessage(new MessageManager.MessageType(EventChanger.Instance.top_line, is_option:true));
        MessageManager.Instance.AddMessage(returnMessage);
        MessageManager.Instance.AddMessage(new MessageManager.MessageType(EventChanger.Instance.bottom_line, is_option:true));
    }

    public void RemoveReturn() {
        MessageManager.Instance.RemoveMessages(true);
    }
}
