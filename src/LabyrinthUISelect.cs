/*
 * Makes a labyrinth option clickable. Initialize sets canClick and enables the collider only when
 * CheckDestinations passes. OnInvoke rechecks that and the room's canClick before calling
 * LoadRoom.
 */
using UnityEngine;

public class LabyrinthUISelect : MonoBehaviour {

	public string destination;
	public string desiredBG;
	public LabyrinthRoom.LabyrinthOption option;
	public LabyrinthRoom room;
	public bool canClick =false;
	
	public void Initialize () {
		canClick=true;
		GetComponent<Collider2D>().enabled = option.CheckDestinations();
	}
	
	public void OnInvoke () {

		if(option.CheckDestinations() && room.canClick && canClick) {
			room.manager.LoadRoom(option.ReturnDestination(), option.DesiredBG());
		}
	}
}
