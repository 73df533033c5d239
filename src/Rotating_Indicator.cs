/*
 * Moves a spinning marker to a level-dependent spot whenever a watched player attribute changes.
 * Start and Update read that attribute as an int level. A change calls UpdatePosition, which uses
 * fixed positions, or UpdatePositionFind, which finds scene objects by name, and then fires
 * onMove. Level 0 parks the marker off-screen, level n uses entry n-1, and a level past the
 * array's end destroys the marker. A nonzero delay parks it at level 0 until the countdown ends,
 * so the real level is then picked up as a change.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class Rotating_Indicator : MonoBehaviour
{
	public float speed;
	public Vector3[] positions;
	public GameObject[] assignedObjects;
	public string[] targets;
	public bool useFind;
	public GameObject[] childObjects;
	/// <summary>
	/// Object the marker follows each frame; null while parked or when the name lookup finds
	/// nothing.
	/// </summary>
	private GameObject target;
	public UnityEvent onMove;

	public int cached_tutorial_level;
	public string watchVariable;
	public float delay;

	// Use this for initialization
	void Start()
	{
		if (delay == 0)
		{
			cached_tutorial_level = (int)PlayerAttributes.Instance.GetAttribute(watchVariable);
			if (useFind)
				UpdatePositionFind();
			else
				UpdatePosition();

		}
		else
		{
			cached_tutorial_level = 0;
			gameObject.transform.position = new Vector3(-40, -40, 50);
		}
	}

	// Loops
	void Update()
	{
		if (delay == 0)
		{
			if (cached_tutorial_level != (int)PlayerAttributes.Instance.GetAttribute(watchVariable))
			{
				cached_tutorial_level = (int)PlayerAttributes.Instance.GetAttribute(watchVariable);
				if (useFind)
					UpdatePositionFind();
				else
					UpdatePosition();

				onMove.Invoke();
			}
			if (target != null)
			{
				transform.position = target.transform.position;
			}

			transform.Rotate(Vector3.forward * speed * Time.deltaTime);
		}
		else
		{
			delay -= Time.deltaTime;
			// Clamping to 0 switches the next frame to the tracking branch, where the live level
			// differs from the cached 0 and triggers a move.
			if (delay < 0) delay = 0;
		}
	}

	// Updates the position from the list of positions
	public void UpdatePosition()
	{
		if ((cached_tutorial_level - 1) >= positions.Length)
		{
			Destroy(this.gameObject);
			return;
		}
		if (cached_tutorial_level == 0)
		{
			gameObject.transform.position = new Vector3(-40, -40, gameObject.transform.position.z);
		}
		else
		{
			if (GetComponentInChildren<ParticleSystem>() != null)
			{
				if (gameObject.transform.position.z > 10)
				{
					GetComponentInChildren<ParticleSystem>().Stop();
				}
				else
				{
					GetComponentInChildren<ParticleSystem>().Play();
				}
			}
			// Level 3 maps to positions[2].
			gameObject.transform.position = positions[(cached_tutorial_level - 1)];
		}
	}

	[ContextMenu("Print Out Attribute")]
	public void PrintAttribute()
	{
		Debug.Log(PlayerAttributes.Instance.GetAttribute(watchVariable));
	}

	// Updates the position by using Find
	public void UpdatePositionFind()
	{
		if ((cached_tutorial_level - 1) >= targets.Length)
		{
			Destroy(this.gameObject);
			return;
		}
		if (cached_tutorial_level == 0)
		{
			target = null;
			gameObject.transform.position = new Vector3(-40, -40, 50);
		}
		else
		{
			GameObject descendantAccording = GameObject.Find(targets[(cached_tutorial_level - 1)]);
			// When both arrays are set, only the child equal to assignedObjects[level-1] stays
			// active, so assignedObjects must cover every level used.
			if (assignedObjects.Length != 0 && childObjects.Length != 0)
			{
				GameObject specific = assignedObjects[(cached_tutorial_level - 1)];
				for (int i = 0; i < childObjects.Length; i++)
				{
					if (childObjects[i].Equals(specific))
					{
						childObjects[i].SetActive(true);
					}
					else
					{
						childObjects[i].SetActive(false);
					}
				}
			}
			if (descendantAccording == null)
			{
				target = null;
				// A missing target parks the marker at z 50, which the particle check below treats
				// as over 10 and stops; a found target sits at z -3 and plays them.
				gameObject.transform.position = Vector3.zero + Vector3.forward * 50;
			}
			else
			{
				target = descendantAccording;
				gameObject.transform.position = new Vector3(descendantAccording.transform.position.x, descendantAccording.transform.position.y, -3);
			}

			if (GetComponentInChildren<ParticleSystem>() != null)
			{
				if (gameObject.transform.position.z > 10)
				{
					GetComponentInChildren<ParticleSystem>().Stop();
				}
				else
				{
					GetComponentInChildren<ParticleSystem>().Play();
				}
			}

		}
	}

	private void OnDestroy()
	{
	}
}
