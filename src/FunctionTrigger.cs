/*
 * Fires a list of UnityEvents on a timer, each gated by its own condition. While enabled and
 * unpaused, Update counts time and calls TryAllTriggers every period. It either fires all entries
 * together or, with distribute, fires one entry per period/count in round-robin order. Each entry
 * then checks its condition against PlayerAttributes. Turning isEnabled off invokes onDisabled
 * once and primes the timer, so firing resumes soon after re-enabling. Add and remove calls
 * rebuild the array.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
public class FunctionTrigger : MonoBehaviour {
	public FunctionTriggerPair[] functionList;
	public float period;
	private float time;
	public bool onStart;
	public bool distribute;
	private int currentIndex;
	private float subPeriod;
	private bool pause;
 	public UnityEvent onDisabled;
 	private bool wasEnabled;
	[Header("Enable")]
	public bool isEnabled = true;

	// Use this for initialization
	void Start () {

		pause = false;
		time = 0;
		// With 4 entries and a period of 3, subPeriod is 0.75, so each entry fires once every 3
		// seconds.
		subPeriod = period/functionList.Length;
		currentIndex = 0;
		if(onStart){
			TryAllTriggers();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(!pause){
			if(isEnabled){
				if(distribute){
					subPeriod = period/functionList.Length;
				}
				// The comparison is strict, so firing happens on the first frame after time passes
				// the interval, and the timer then restarts from 0.
				if((time > period && !distribute) || (time > subPeriod && distribute)){
					time = 0;
					TryAllTriggers();
				}
				time += Time.deltaTime;
			}
			else if (wasEnabled){
				// This runs only on the first disabled frame, because wasEnabled is false
				// afterwards.
				onDisabled.Invoke();
				if(distribute){
					// Setting time to the interval makes the trigger fire on the second frame
					// after re-enabling.
					time = period/functionList.Length;
				}
				else{
					time = period;
				}
				
			}
			// This is skipped while paused, so a disable made during a pause invokes onDisabled
			// after resuming.
			wasEnabled = isEnabled;
		}
	}
	public void SetIsEnabled(bool value){
		isEnabled = value;
	}

	public void PauseToggle(){
		pause = !pause;
	}

	public void ResetAllTriggers(){
		for(int i = 0; i < functionList.Length; i++){
			functionList[i].hasTriggered = false;
		}
	}

	public void ResetTrigger(string triggerKey){
		for(int i = 0; i < functionList.Length; i++){
			if(functionList[i].key == triggerKey){
				functionList[i].hasTriggered = false;
			}
		}
	}

	public void TryAllTriggers(){
		if(distribute){
			functionList[currentIndex].TriggerFunction();
			// The index wraps to 0 after the last entry.
			currentIndex++;
			if(currentIndex >= functionList.Length){
				currentIndex = 0;
			}
		}
		else{
			for(int i = 0; i < functionList.Length; i++){
				functionList[i].TriggerFunction();
			}
		}
	}

	public void AddTrigger(FunctionTriggerPair newFTP, int index = -1){
		FunctionTriggerPair[] tempList = new FunctionTriggerPair[functionList.Length+1];
		// Out-of-range indexes, including the default -1, append. Otherwise the new entry goes
		// before the one at index, so [A,B,C] with index 1 becomes [A,new,B,C].
		if(index < 0 || index >= functionList.Length){
			functionList.CopyTo(tempList,0);
			tempList[functionList.Length] = newFTP;
			functionList = tempList;
			return;
		}
		else{
			int j = 0;
			for(int i = 0; i < functionList.Length;i++){
				if(j == index){
					tempList[j] = newFTP;
					j++;
				}
				tempList[j] = functionList[i];
				j++;
			}
			functionList = tempList;
		}
	}

	public void RemoveTrigger(int index){
		if(index >= 0 && index < functionList.Length){
			FunctionTriggerPair[] tempList = new FunctionTriggerPair[functionList.Length-1];
			int j = 0;
			for(int i = 0; i < functionList.Length; i++){
				if(i != index){
					tempList[j] = functionList[i];
					j++;
				}
			}
			// Keeps the round-robin index inside the shorter array.
			if(currentIndex >= tempList.Length){
				currentIndex = 0;
			}
			functionList = tempList;			
		}
	}

	/// <summary>
	/// Only the first entry with a matching key is removed, whereas ResetTrigger clears every
	/// match.
	/// </summary>
	public void RemoveTrigger(string triggerKey){
		for(int i = 0; i < functionList.Length; i++){
			if(functionList[i].key == triggerKey){
				RemoveTrigger(i);
				break;
			}
		}
	}

	[Serializable]
	public class FunctionTriggerPair{
		public string key;
		public UnityEvent function;
		public string trigger;
		public Operation triggerComparison;
		public float triggerValue;
		public bool useString;
		public string triggerString;
		public bool hasTriggered;
		public bool repeatable;

		//triggers the function as long as the conditions are met
		public void TriggerFunction(){
			// A non-repeatable entry fires at most once until it is reset.
			if(hasTriggered && !repeatable){
				return;
			}
			// An entry with no trigger name fires unconditionally.
			if(trigger == null || trigger == string.Empty){
				hasTriggered = true;
				function.Invoke();
				return;
			}
			if(PlayerAttributes.Instance.GetAttributeString(trigger) == triggerString && useString){
				hasTriggered = true;
				function.Invoke();
			}
			else if(!useString){
				switch(triggerComparison){
					case Operation.Equal:
						// This uses exact float equality.
						if(PlayerAttributes.Instance.GetAttribute(trigger) == triggerValue){
							hasTriggered = true;
							function.Invoke();
						}
						break;
					case Operation.Greater:
						if(PlayerAttributes.Instance.GetAttribute(trigger) > triggerValue){
							hasTriggered = true;
							function.Invoke();
						}
						break;
					case Operation.LessThan:
						if(PlayerAttributes.Instance.GetAttribute(trigger) < triggerValue){
							hasTriggered = true;
							function.Invoke();
						}
						break;
				}
			}
		}
	}
	/// <summary>
	/// The comparisons applied to numeric attributes when useString is off.
	/// </summary>
	public enum Operation{Equal, Greater, LessThan};
}
