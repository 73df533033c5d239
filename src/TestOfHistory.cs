/*
 * Shuffles the walls at start and shows them as slide-bar buttons. Update reloads the buttons when
 * TEMP_HISTORY_STATE changes and stops the bar while TEMP_HIDE_TEST is 1; a pressed button
 * activates its wall's option tag and sets TEMP_HIDE_TEST to 1.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class TestOfHistory : MonoBehaviour
{
	[System.Serializable]
	public struct TestOfHistoryWall
	{
		public Sprite foreground;
		public Sprite background;
		[Tooltip("Starting from 1")]
		public int index;
		[Multiline]
		public string shortDescription;
		[Tooltip("Example: TEST_HISTORY1")]
		public string optionTagToTrigger;
		

		public TestOfHistoryWall(Sprite foreground, Sprite background, int index, string shortDescription, string optionTagToTrigger)
		{
			this.foreground = foreground;
			this.background = background;
			this.index = index;
			this.shortDescription = shortDescription;
			this.optionTagToTrigger = optionTagToTrigger;
		}
	}

	public List<TestOfHistoryWall> walls = new List<TestOfHistoryWall>();

	public Sprite glowSprite;
	public int historyNum = -1;

	void Start()
	{
		RandomizeWalls();
	}

	// Update is called once per frame
	void Update()
	{
		int currentHistory = (int)PlayerAttributes.Instance.GetAttribute("TEMP_HISTORY_STATE");
		bool currentlySelecting = PlayerAttributes.Instance.GetAttribute("TEMP_HIDE_TEST") == 1;
		// historyNum starts at -1, so the first Update loads the walls unless the attribute is
		// also -1.
		if (currentHistory != historyNum)
		{
			historyNum = currentHistory;
			LoadHistory(currentHistory);
		}
		GetComponent<UI_SlideBar>().SetRunning(!currentlySelecting);
	}

	public void LoadHistory(int currentHistory)
	{
		int counter = 0;
		GetComponent<UI_SlideBar>().RemoveAllButtons();
		foreach (TestOfHistoryWall wall in walls)
		{
			counter++;
			// Walls whose index is below the current state are left out: with state 2, walls 2 and
			// up get buttons.
			if (wall.index < currentHistory)
			{
				continue;
			}
			GetComponent<UI_SlideBar>().AddButton(new List<Sprite> { wall.background, wall.foreground },
				wall.shortDescription, delegate
				{
					EventChanger.Instance.ActivateOption(wall.optionTagToTrigger, false);
					PlayerAttributes.Instance.SetAttribute("TEMP_HIDE_TEST", 1);
					GetComponent<UI_SlideBar>().SetRunning(true);
				}, false, glowSprite);
		}
		return;
	}

	public void RandomizeWalls()
	{
		for (int i = walls.Count - 1; i > 0; --i)
		{
			// The integer Random.Range excludes i, so each position swaps with a strictly earlier
			// one.
			int j = Random.Range(0, i);
			TestOfHistoryWall tmp = walls[i];
			walls[i] = walls[j];
			walls[j] = tmp;
		}
	}
}
