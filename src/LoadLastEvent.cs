using UnityEngine;

// This script is placed on the starting position of the player, then
// calls on the last loaded event_state before the last save.
public class LoadLastEvent : MonoBehaviour
{
    /// <summary>
    /// Runs once when the scene starts and restores the saved CURRENT_STATE.
    /// </summary>
    void Start()
    {
        SaveAndLoad.LoadGameState("CURRENT_STATE");
    }
}
