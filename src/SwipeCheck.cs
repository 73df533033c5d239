/*
 * Detects a single mouse swipe. Update records the press position, and on release HiPaul compares
 * the drag with the configured direction, sets success, plays the FMOD emitter and fires
 * OnSwipeComplete.
 */
using UnityEngine;
using UnityEngine.Events;
using FMODUnity;

public class SwipeCheck : MonoBehaviour {
	public enum SwipeDirection
	{
		Up,
		Down,
		Left,
		Right,
		UpLeft,
		UpRight,
		DownLeft,
		DownRight
	};
	
	public Vector3 start_position;
	
	/// <summary>
	/// Fraction of screen height the drag must cover on each axis the direction uses.
	/// </summary>
	public float minimum_length;
	public SwipeDirection direction;
	
	public bool success;
	public bool started_swipe;

	public bool preventOnSuccess;
	private bool prevent_swipe;
	
	[Header("FMOD Audio Integration")]
	[Tooltip("FMOD emitter for the swipecheck event")]
	public StudioEventEmitter em;

	public UnityEvent OnSwipeComplete;

	void Start () {
		started_swipe = false;

		// Stopped at start so that, within this class, the emitter only sounds on a successful
		// swipe.
		if (em != null)
		{
			em.Stop();
		}
	}
		
	void Update(){
		// Once set, the lock stays; nothing in this class clears it.
		if (prevent_swipe)
		{
			return;
		} 
		
		if(Input.GetMouseButtonDown(0)){
			start_position = Input.mousePosition;
			start_position.z = 0;
			started_swipe = true;
		}
		if(Input.GetMouseButtonUp(0)){
			HiPaul();
		}
	}

	public void HiPaul()
	{
		if (!started_swipe)
			return;

		float wDirection;
		float hDirection;
		
		switch (this.direction)
		{
		case SwipeDirection.Up:
			wDirection = 0;
			hDirection = minimum_length;
			break;
			
		case SwipeDirection.Down:
			wDirection = 0;
			hDirection = -minimum_length;
			break;
			
		case SwipeDirection.Left:
			wDirection = -minimum_length;
			hDirection = 0;
			break;
			
		case SwipeDirection.Right:
			wDirection = minimum_length;
			hDirection = 0;
			break;
			
		case SwipeDirection.UpLeft:
			wDirection = -minimum_length;
			hDirection = minimum_length;
			break;
			
		case SwipeDirection.UpRight:
			wDirection = minimum_length;
			hDirection = minimum_length;
			break;
			
		case SwipeDirection.DownLeft:
			wDirection = -minimum_length;
			hDirection = -minimum_length;
			break;
			
		case SwipeDirection.DownRight:
			wDirection = minimum_length;
			hDirection = -minimum_length;
			break;
			
		default:
			wDirection = 0;
			hDirection = 0;
			break;
		}
		
		// Both axes divide by height, so at height 1080 and minimum_length 0.25 a Right swipe
		// needs at least 270 px of x travel.
		float wSwipe = (Input.mousePosition.x - this.start_position.x) / Screen.height;
		float hSwipe = (Input.mousePosition.y - this.start_position.y) / Screen.height;
		
		// An axis passes when the drag is at least the target length and not opposite in sign; a
		// zero target accepts any drag, so Up ignores horizontal drift.
		if ((Mathf.Abs(wSwipe) >= Mathf.Abs(wDirection)) && (wDirection * wSwipe >= 0) &&
		    (Mathf.Abs(hSwipe) >= Mathf.Abs(hDirection)) && (hDirection * hSwipe >= 0)) {
			this.success = true;

			if (this.preventOnSuccess)
			{
				this.prevent_swipe = true;
			}

			if (em != null)
			{
				em.Play();
			}

		}

		started_swipe = false;
		
		// Fires after every checked release, pass or fail, when persistent listeners exist, then
		// clears success; listeners added at runtime are not counted.
		if (this.OnSwipeComplete.GetPersistentEventCount() >= 1)
		{
			OnSwipeComplete.Invoke();
			if (this.preventOnSuccess)
			{
				this.prevent_swipe = true;
			}
			this.success = false;
		}
	}
}
