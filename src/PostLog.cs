/*
 * When the object starts, sends the test report string as one form field in a synchronous POST to
 * uri, then destroys its own GameObject.
 */
using System;
using System.Net;
using UnityEngine;
using System.Collections.Specialized;

public class PostLog : MonoBehaviour
{
	public string uri = string.Empty;
	
	void Start ()
	{
		string postString = TestReporting.Instance.GenerateReportString();

		WebClient client = new WebClient ();

		NameValueCollection pairs = new NameValueCollection();
		pairs.Add("entry.368833986", postString);

		byte[] response = client.UploadValues(uri, "POST", pairs);
		
		UnityEngine.Object.Destroy(base.gameObject);
		return;
	}
}
