using System;
using System.Collections;

using UnityEngine;

/**
 * Controls globally available states, such as Day/Night cycles, language settings, or Sewing Sense levels.
 * Most states are stored as floats, but there are exceptions to this rule. Canonically, it can be helpful to
 * think of flags as toggles of literals.
 *
 * The purpose of storing saving this state information is so that all Event scripts can determine how to react to certain
 * expectations. For example, An EventNPC script can set the state of
 * "Searched_the_attic," and a Visual Novel that accesses that state with a corresponding variable name can
 * change the dialog based on whether this state variable is a 0 or a 1.
 *
 * state variables stored here are saved through SaveAndLoad.
 */
public class GlobalAttributes : MonoBehaviour
{
    
    public static GlobalAttributes Instance;

    /// <summary>
    /// Values are mostly floats but may be other types such as strings; GetAttribute casts to float
    /// and fails on those.
    /// </summary>
    public Hashtable attributes;

    void Awake() {
        if(Instance != null)
        {
            // Only the component is destroyed; the first copy stays the Instance.
            Destroy(this);
            return;
        }
        Instance = this;

        attributes = new Hashtable();
    }

    /// <summary>
    /// Set a Hidden Object Registry — Global Attribute (HORGA). The code will convert your key-value pair into a Globally
    /// stored variable, usually of "float" type. The key value will be stored in all uppercase with underscores replacing
    /// whitespace.
    /// </summary>
    /// <param name="id">The name of the state variable</param>
    /// <param name="value">The target float value for the state. 0 for false, 1 for true.</param>
    public void SetAttribute(string id, float value)
    {
        // Keys are normalized to upper case with underscores, so "new key" and "NEW_KEY" are the
        // same attribute.
        id = id.ToUpper().Replace(" ", "_");

        // The key "REMOVE_ALL" wipes every attribute instead of storing a value.
        if(id.ToUpper() == "REMOVE_ALL")
        {
            ClearAllGlobals();
        }
        else if (!attributes.Contains(id))
        {
            attributes.Add(id, value);
        }else
        {
            attributes[id] = value;
        }
        // Every write saves immediately, so calls in a loop save once per call.
        SaveAndLoad.GlobalDataSave();
    }

    public float GetAttribute(string id)
    {
        id = id.ToUpper().Replace(" ", "_");
        if(!attributes.Contains(id))
        {
            return 0;
        }

        return (float)attributes[id];
    }

    public void ClearAllGlobals()
    {
        attributes = new Hashtable();
        SaveAndLoad.GlobalDataSave();
    }

    [ContextMenu("PrintAllGlobals")]
    public void PrintAllTreasures(){
        foreach(DictionaryEntry de in attributes){
            Debug.Log("Attribute: " + de.Key.ToString() + " x" +de.Value.ToString());
        }
    }

    /// <summary>
    /// Unlike Get and Set, this looks up the name as given, without upper-casing or replacing
    /// spaces.
    /// </summary>
    public Type GetAttributeType(string flag_name){
        if (attributes.ContainsKey(flag_name)){
            return attributes[flag_name].GetType();
        }
        else {
            return null;
        }
    }

    public string GetAttributeTypeAsString(string flag_name) {
        Type flagType = GetAttributeType(flag_name);
        if (flagType == typeof(float)) {
            return "float";
        }
        else if (flagType == typeof(string)) {
            return "string";
        }

        return "null";
    }
}
