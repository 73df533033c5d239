/*
 * Moves the object away from its starting local position by a signed progress value kept in [-1,
 * 1]. Up drives it toward 1 (the forward offset), Down toward -1 (the backward offset), and Stable
 * eases it back to 0, each over movementTime seconds. ChangeMoveType switches at once. The timed
 * overload starts a priority move that reverts to the stored type once its time has passed, and
 * plain changes requested during that move are only stored.
 */
using UnityEngine;

public class MoveOnActivate : MonoBehaviour {

    public float offsetForwardX;
    public float offsetForwardY;
    public float offsetBackwardsX;
    public float offsetBackwardsY;
    public float movementTime;
    float timeSinceLast;
    public float movementPercent;
    public bool active;

    public enum MoveType
    { Up , Stable, Down}


    public MoveType move;
    MoveType storedType;
    MoveType lastMoveType;

    /// <summary>
    /// All offsets are added to this position, which Start captures once.
    /// </summary>
    Vector3 ogPosition;

    bool priorityMoveActive;


	// Use this for initialization
	void Start () {
        ogPosition = transform.localPosition;
        timeSinceLast = 0;
        storedType = MoveType.Stable;
        priorityMoveActive = false;
	}
	
	// Update is called once per frame
	void Update () {

        if (active) {
            timeSinceLast += Time.deltaTime;
            if (move == MoveType.Up) {
                // At movementTime 2 and 60 frames per second, each frame adds 1/120, so a full
                // swing takes 2 seconds before the clamp holds it at 1.
                movementPercent += Time.deltaTime / movementTime;
                if (movementPercent > 1f) {
                    movementPercent = 1f;
                }
            } else if (move == MoveType.Stable) {
                // Stable after Up only decreases and clamps at 0. Stable after Down only increases
                // and is capped at 0, so neither can cross to the other side.
                if (lastMoveType == MoveType.Up) {
                    movementPercent -= Time.deltaTime / movementTime;
                    if (movementPercent < 0f) {
                        movementPercent = 0f;
                    }
                }else if (lastMoveType == MoveType.Down) {
                    movementPercent += Time.deltaTime / movementTime;
                    if (movementPercent > 0f) {
                        movementPercent = 0f;
                    }
                } else if (movementPercent == 0f || Mathf.Abs(movementPercent) < Time.deltaTime/movementTime) {
                    movementPercent = 0f;
                } else {
                    movementPercent -= Time.deltaTime / movementTime * Mathf.Sign(movementPercent);
                }
            } else {
                movementPercent -= Time.deltaTime / movementTime;
                if (movementPercent < -1f) {
                    movementPercent = -1f;
                }
            }

            float direction = Mathf.Sign(movementPercent);
            Vector3 position;

            if (direction == -1f) {
                // Eased curve (sin(p·π − π/2) + 1) / 2: p = 0 gives 0, p = 0.5 gives 0.5, p = 1
                // gives 1. Backward movement feeds it −movementPercent.
                position = ogPosition + new Vector3(Mathf.Lerp(0, offsetBackwardsX, (Mathf.Sin(-movementPercent * Mathf.PI - Mathf.PI /2f) + 1f)/2f), Mathf.Lerp(0, offsetBackwardsY, (Mathf.Sin(-movementPercent * Mathf.PI - Mathf.PI / 2f) + 1f) / 2f), 0);
            } else if (direction == 1f) {
                position = ogPosition + new Vector3(Mathf.Lerp(0, offsetForwardX, (Mathf.Sin(movementPercent * Mathf.PI - Mathf.PI / 2f ) + 1f)/2f), Mathf.Lerp(0, offsetForwardY, (Mathf.Sin(movementPercent * Mathf.PI - Mathf.PI / 2f ) + 1f)/2f), 0);
            } else {
                position = ogPosition;
            }

            transform.localPosition = position;


            // When a priority move's time has elapsed, the type stored before or during it takes
            // over.
            if (timeSinceLast >= movementTime && priorityMoveActive) {
                lastMoveType = move;
                move = storedType;
                timeSinceLast = 0;
                priorityMoveActive = false;
            }
        } else {
            // While inactive, only the progress resets. The transform keeps its last position.
            movementPercent = 0f;
        }

	}

    public void ChangeMoveType(MoveType m) {
        if (m != move) {
            // During an unexpired priority move, the request is only remembered and applied when
            // that move ends.
            if (priorityMoveActive && timeSinceLast < movementTime) {
                storedType = m;
            } else {
                timeSinceLast = 0;
                lastMoveType = move;
                move = m;
                storedType = lastMoveType;
                priorityMoveActive = false;
            }
        }
    }

    public void ChangeMoveType(float time, MoveType m) {
        if (m != move) {
            // This overwrites movementTime for all later moves, not just this one.
            movementTime = time;
            priorityMoveActive = true;
            timeSinceLast = 0;
            lastMoveType = move;
            move = m;
            storedType = lastMoveType;
        }
    }
}
