using UnityEngine;

/// <summary>
/// Starts a test report as soon as this object starts.
/// </summary>
public class GenerateLog : MonoBehaviour {
	

	// Use this for initialization
	void Start () 
	{
		TestReporting.Instance.GenerateReport ();
		
	}

}
