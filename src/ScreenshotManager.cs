/*
 * Defines a log entry record and a static helper that asks TestReporting to create its log folder
 * before capturing a screenshot.
 */
using UnityEngine;


struct LogObject
{
	public LogType type;
	public string message;
	public string stack;

	public LogObject(LogType type, string message, string stack = "")
	{
		this.type = type;
		this.message = message;
		this.stack = stack;
	}
}

public class ScreenshotManager : MonoBehaviour {
	public ScreenshotManager()
	{
		
	}
	public static void Screenshot(string fileName)
	{
		TestReporting.Instance.CreateLogFolder ();
		
		// fileName goes unchanged to ScreenCapture.CaptureScreenshot.
		ScreenCapture.CaptureScreenshot (fileName);
	}

}
