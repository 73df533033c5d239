/*
 * Holds a checked state. Set fires OnSetTrue or OnSetFalse and then OnToggle even if the value is
 * unchanged, while the isChecked setter acts only on a change.
 */
using UnityEngine;
using UnityEngine.Events;

public class UI_Toggle : MonoBehaviour {
	[SerializeField]
	private bool _isChecked;
	public bool isChecked {
		get
		{
			return _isChecked;
		}
		set {
			if (value != _isChecked)
				Toggle ();
		}
	}
	
	[Space(10)]
	public UnityEvent OnToggle;
	public UnityEvent OnSetTrue;
	public UnityEvent OnSetFalse;
	
	public bool setOnStart = true;
	
	/// <summary>
	/// Reports the initial state without firing OnToggle.
	/// </summary>
	void Start()
	{
		if (setOnStart)
		{
			if (_isChecked)
				OnSetTrue.Invoke();
			else
				OnSetFalse.Invoke();
		}
	}
	
	public void Toggle()
	{
		Set (!_isChecked);
	}
	
	public void Set (bool value)
	{
		_isChecked = value;
		
		if (_isChecked)
		{
			OnSetTrue.Invoke();
		}
		else
		{
			OnSetFalse.Invoke();
		}
		OnToggle.Invoke();
	}
	
}
