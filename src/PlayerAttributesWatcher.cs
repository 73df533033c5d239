/*
 * Copies one float attribute into a public field each frame so it can be watched in the Inspector.
 * A context-menu action logs each listed attribute.
 */
using UnityEngine;

public class PlayerAttributesWatcher : MonoBehaviour {
	public string[] attributesToPrint;
	public string importantAttribute;

	public float cached_attr;
	// Use this for initialization
	void Start () {
	
	}

	void Update()
	{
		if(cached_attr != PlayerAttributes.Instance.GetAttribute(importantAttribute))
		{
			cached_attr = PlayerAttributes.Instance.GetAttribute(importantAttribute);
		}
	}
	
	[ContextMenu("Print Attribute")]
	public void PrintAttribute()
	{
		foreach(string attr in attributesToPrint)
		{
			// Attributes whose reported type is string are logged as text; every other type is
			// read as a float.
			if(PlayerAttributes.Instance.GetAttributeType(attr) == typeof(string))
				Debug.Log("String: "+attr+": "+PlayerAttributes.Instance.GetAttributeString(attr));
			else
				Debug.Log("Float: "+attr+": "+PlayerAttributes.Instance.GetAttribute(attr));
		}
	}
}
