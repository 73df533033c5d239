/*
 * Counts down the TIMER player attribute each frame and writes it back, showing the remaining
 * fraction on the material and an optional dissolve curve; at zero it fires the TIMEOUT option and
 * may destroy the object.
 */
using UnityEngine;

public class TimerController : MonoBehaviour
{
	private bool timerActive;
	private Material mat;
	private DissolveFadeController dissolveController;
	private float maxTimerVal;
	public bool removeTimerAfterTimeOut = true;
	
	void Start()
	{
		mat = GetComponent<Renderer>().material;
		dissolveController = GetComponentInChildren<DissolveFadeController>();
	}
	
	void Update()
	{
		float timerVal = PlayerAttributes.Instance.GetAttribute("TIMER");
		// The largest TIMER value seen is the full scale, so raising TIMER mid-run rescales the
		// display.
		if (timerVal > maxTimerVal)
		{
			maxTimerVal = timerVal;
		}
		timerVal -= Time.deltaTime;
		if (timerVal > 0)
		{
			timerActive = true;
		}
		if (timerVal <= 0)
		{
			timerVal = 0;
			maxTimerVal = 0;
			
			// timerActive makes TIMEOUT fire once per run, not every frame at zero; it waits while a
			// continue is pending, as ActivateOption refuses it then.
			if (timerActive && !MessageManager.Instance.HasContinue())
			{
				timerActive = false;
				if (EventChanger.Instance)
				{
					EventChanger.Instance.ActivateOption("TIMEOUT", false);
				}
				if (removeTimerAfterTimeOut)
				{
					Destroy(this.gameObject);
				}
			}
		}
		if (mat != null && maxTimerVal > 0)
		{
			// With 3 of 6 seconds left, _Level is 0.6 and the dissolve curve's first key becomes
			// 0.4.
			mat.SetFloat("_Level", 1 - timerVal / maxTimerVal + 0.1f);
			if (dissolveController != null)
			{
				dissolveController.valueCurve.RemoveKey(0);
				dissolveController.valueCurve.AddKey(0, timerVal / maxTimerVal - 0.1f);
			}
		}
		PlayerAttributes.Instance.SetAttribute("TIMER", timerVal);
	}
}
