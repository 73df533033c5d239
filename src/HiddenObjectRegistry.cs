/*
 * Singleton of scene references for other scripts; a later instance destroys only its own
 * component, so the first one stays registered.
 */
using UnityEngine;

public class HiddenObjectRegistry : MonoBehaviour
{
	public GameObject eventUI;
	public PriorityBarrier PriorityBarrier;
	public PriorityTextManager LairMessages;
	public GameObject MenuMusic;
	public UI_Manager SettingsMenu;
	public StatGainTextManager StatGainManager;
	public GameObject DevConsole;
	public static HiddenObjectRegistry Instance;

	void Awake()
	{
		if (Instance != null)
		{
			Destroy(this);
			return;
		}
		Instance = this;
	}
}
