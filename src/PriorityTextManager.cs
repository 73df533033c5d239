/*
 * Holds groups of conditional messages and shows them through the registry's priority barrier.
 * Each group's CheckGroup scans its texts in array order and picks the first one whose stat
 * conditions all pass. The group's watch flags then decide whether that pick is shown again.
 * Matching groups are shown one at a time, and each waits for MoveOn before the next is checked.
 */
using UnityEngine;
using System.Collections;

public class PriorityTextManager : MonoBehaviour {

	[System.Serializable]
	public class WatchGroup{
		public string groupName;
		public string statWatchName;
		public bool warnEveryTime;
		public bool warnOnAnyChange;
		public bool active = false;
		public PriorityText[] textsToDisplay;
		public int currentIndex = -1;

		/// <summary>
		/// If warnEveryTime and warnOnAnyChange are both off, an active group stays quiet unless an
		/// earlier text passes. For example, with currentIndex 2 a pass at index 1 returns true,
		/// and a pass at index 3 returns false.
		/// </summary>
		public bool CheckGroup(bool ignoreWatchSettings = false){
			/// go through all texts
			for (int a = 0; a < textsToDisplay.Length; a++) {
				/// check if the stat is being beat
				if(textsToDisplay[a].StatCheck()){
					if (warnEveryTime || ignoreWatchSettings) {
						active = true;
						currentIndex = a;
						return true;
					} else if (warnOnAnyChange) {
						/// if PM is in position and the spot hasn't changed, return false
						if (active && a == currentIndex) {
							active = true;
							return false;
						}
					} else {
						if (active && a >= currentIndex) {
							active = true;
							return false;
						}
					}
					currentIndex = a;
					active = true;
					return true;
				}
			}
			// When no text passes, the group resets so that a later match counts as new.
			currentIndex = -1;
			active = false;
			return false;
		} /// end CheckGroup

	}

	[System.Serializable]
	public class PriorityText{
		public string name;
		[TextArea]
		public string textToDisplay;
		public EventOptionStatDependence[] statCheck;

		/// <summary>
		/// All conditions must pass, and an empty array passes.
		/// </summary>
		public bool StatCheck() {
			for (int a = 0; a < statCheck.Length; a++) {
				if (!statCheck [a].CalculateOutcome ()) {
					return false;
				}
			}
			return true;
		}
	} /// end PriorityText

	public WatchGroup[] priorityPopups;

	private bool moveOn;

	public void CheckAllTexts(string arg){
		// Unity cannot start coroutines on an inactive object, so nothing is shown while it is
		// inactive.
		if(gameObject.activeInHierarchy){
			StartCoroutine (DisplayAllPriorityText (arg));
		}
	}

	IEnumerator DisplayAllPriorityText(string statName){
		moveOn = false;
		for (int x = 0; x < priorityPopups.Length; x++) {
			if (priorityPopups [x].CheckGroup()) {
				HiddenObjectRegistry.Instance.PriorityBarrier.SetBarrier (MoveOn, priorityPopups [x].textsToDisplay[priorityPopups[x].currentIndex].textToDisplay, false);
				// MoveOn is handed to the barrier as its callback, and this wait holds the next
				// group until that callback runs.
				yield return new WaitUntil (() => moveOn);
				moveOn = false;
			}
		}
	}

	public System.Collections.Generic.List<string> GetAllMessages(string arg){
		System.Collections.Generic.List<string> messages = new System.Collections.Generic.List<string> ();
		for (int x = 0; x < priorityPopups.Length; x++) {
			// Passing true reports every matching group regardless of its watch flags, but it
			// still updates each group's active and currentIndex.
			if (priorityPopups [x].CheckGroup (true)) {
				messages.Add (priorityPopups [x].textsToDisplay [priorityPopups [x].currentIndex].textToDisplay);
			}
		}
		return messages;
	}

	public void MoveOn(string empty){
		moveOn = true;
	}

} /// End PriorityTextManager
