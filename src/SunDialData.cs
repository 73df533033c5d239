/*
 * Holds the list of sundial states behind a static Instance, which the first component to wake
 * sets.
 */
using System.Collections.Generic;
using UnityEngine;

public class SunDialData : MonoBehaviour
{
    public static SunDialData Instance;
    [Header("State information")]
    public List<SunDialState> states = new List<SunDialState>();

    private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}
}
