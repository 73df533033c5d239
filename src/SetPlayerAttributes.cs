using UnityEngine;

/// <summary>
/// Sets a list of player or global attributes to one value, either from the context menu or
/// automatically on start.
/// </summary>
public class SetPlayerAttributes : MonoBehaviour 
{
    ///<value>Player attribute names to set.</value>
    public string[] playerAttributesToSet;
    ///<value>Value to set this attribute to.</value>
    public float valueToSetTo;
    ///<value>Value to set this attribute to.</value>
    public string stringToSet;
    ///<value>Whether it should execute automatically when the game runs.</value>
    public bool setOnLoad;

    ///<summary>Sets all listed player attributes to listed values.</summary>
    [ContextMenu("Set attributes")]
    public void SetAttributesDebug()
    {
        foreach(string a in playerAttributesToSet)
        {
            // Names prefixed with "GLOBAL_" go to GlobalAttributes with the prefix removed, and
            // always take the numeric value.
            if(a.Length >= 7 && a.Substring(0, 7) == "GLOBAL_")
            {
                GlobalAttributes.Instance.SetAttribute(a.Substring(7), valueToSetTo);
                continue;
            }
            // Any non-empty string value takes precedence over the numeric value for player
            // attributes.
            if(stringToSet != string.Empty)
                PlayerAttributes.Instance.SetAttribute(a, stringToSet);
            else
                PlayerAttributes.Instance.SetAttribute(a, valueToSetTo);
        }
    }

    ///<summary>Sets all listed player attributes to zero.</summary>
    [ContextMenu("Set attributes to zero")]
    public void SetAttributesDebugToZero()
    {
        foreach(string a in playerAttributesToSet)
        {
            if(a.Length >= 7 && a.Substring(0, 7) == "GLOBAL_")
            {
                GlobalAttributes.Instance.SetAttribute(a.Substring(7), 0);
                continue;
            }
            PlayerAttributes.Instance.SetAttribute(a, 0);
        }
    }

    void Start()
    {
        if(setOnLoad)
        {
            SetAttributesDebug();
        }
    }
}
