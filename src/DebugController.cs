/*
 * Holds debug settings. On Awake, when enabled and set to Use with a prefab assigned, it replaces
 * the prefab that the EventChanger on the EventBase-tagged object will load. Start publishes the
 * instance for static access.
 */
using UnityEngine;

public class DebugController : MonoBehaviour {
	public enum LoadType
	{
		Ignore,
		Use
	}

	public static DebugController instance;

	[Header("Debug Controls")]
	public LoadType changeStartUpPrefab;
	public GameObject startupPrefab;
	public bool hideTreasureAnimations = false;
	[Space(5)]
	[Header("Chase Debugs")]
	public bool chaseDebugMode = false;

	void Awake()
	{
		if(this.enabled)
		{
			if(changeStartUpPrefab == LoadType.Use && startupPrefab != null)
			{
				EventChanger eventChanger = GameObject.FindGameObjectWithTag("EventBase").GetComponent<EventChanger>();
				eventChanger.prefab_to_load = startupPrefab;
			}
		}
	}

	// Use this for initialization
	void Start () {
		instance = this;
	}
	
}
