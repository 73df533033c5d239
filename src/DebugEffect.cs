/*
 * Logs messages set in the Inspector at chosen lifecycle points. Each Unity callback scans every
 * element and logs those whose type matches that callback. Debug.Break pauses the editor when
 * breakOnLog is set. Several elements may share one callback.
 */
using UnityEngine;

public class DebugEffect : MonoBehaviour {

	public enum DebugType
	{
		LogOnStart,
		LogOnEnable,
		LogOnDisable,
		LogOnDestroy

	}

	[System.Serializable]
	public struct DebugElement
	{
		public DebugType type;
		public bool breakOnLog;
		public string message;
	}

	public DebugElement[] debugElements;


	// Use this for initialization
	void Start () {
		foreach(DebugElement element in debugElements)
		{
			switch(element.type)
			{
				case DebugType.LogOnStart:
					Debug.Log(element.message);
					if(element.breakOnLog == true)
					{
						Debug.Break();
					}
					break;
			}
		}
	}

	/// <summary>
	/// For an object that starts active, Unity calls OnEnable before Start, so LogOnEnable messages
	/// appear before LogOnStart ones.
	/// </summary>
	void OnEnable()
	{
		foreach(DebugElement element in debugElements)
		{
			switch(element.type)
			{
				case DebugType.LogOnEnable:
					Debug.Log(element.message);
					if(element.breakOnLog == true)
					{
						Debug.Break();
					}
					break;
			}
		}
	}

	void OnDisable()
	{
		foreach(DebugElement element in debugElements)
		{
			switch(element.type)
			{
				case DebugType.LogOnDisable:
					Debug.Log(element.message);
					if(element.breakOnLog == true)
					{
						Debug.Break();
					}
					break;
			}
		}
	}

	void OnDestroy()
	{
		foreach(DebugElement element in debugElements)
		{
			switch(element.type)
			{
				case DebugType.LogOnDestroy:
					Debug.Log(element.message);
					if(element.breakOnLog == true)
					{
						Debug.Break();
					}
					break;
			}
		}
	}
}
