/*
 * Plays a fly-in for a prey's mastery sprite. Initialize sizes the sprite and places this object
 * above the matching Prey-tagged object, or above the origin. Update then moves, scales and tints
 * it toward target along curves over animationTime seconds. Update does nothing until Initialize
 * has run. Initialize destroys this object when there is no prey data, no sprite name or a zero
 * animation time. The target is detached in Initialize and destroyed along with this object.
 */
using System;
using UnityEngine;

public class MasteryGainAnimator : MonoBehaviour
{
	private void Awake()
	{
		this.initialized = false;
		this.particlesOn = false;
	}

	public void Initialize(string preyID)
	{
		this.target.transform.parent = null;
		GameObject preyObject = GameObject.FindGameObjectWithTag("Prey");
		if (preyObject != null)
		{
			PreyInformation preyInfo = preyObject.GetComponent<PreyInformation>();
			if (preyInfo != null)
			{
				// The scene's prey is used as the start point only when its load_from_id matches
				// preyID ignoring case.
				if (preyInfo.load_from_id.ToLower() != preyID.ToLower())
				{
					preyObject = null;
				}
			}
			else
			{
				preyObject = null;
			}
		}
		this.prey = PreyDataHolder.Instance.GetPreyData(preyID);
		this.percent = 0f;
		if (this.prey == null || this.animationTime == 0f || this.prey.mastery_sprite == string.Empty)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		Sprite masterySprite = Resources.Load<Sprite>(this.prey.mastery_sprite);
		if (preyObject != null)
		{
			this.startingLocation = preyObject.transform.position;
		}
		else
		{
			this.startingLocation = Vector3.zero;
		}
		this.sprite.sprite = masterySprite;
		this.sprite.drawMode = SpriteDrawMode.Sliced;
		Vector2 size = masterySprite.bounds.size;
		float shrinkFactor;
		// The longer side is scaled to maxSideSize: a 4 by 2 sprite with maxSideSize 1 gives a
		// factor of 4 and a 1 by 0.5 size.
		if (size.x > size.y)
		{
			shrinkFactor = size.x / this.maxSideSize;
		}
		else
		{
			shrinkFactor = size.y / this.maxSideSize;
		}
		this.sprite.size = size / shrinkFactor;
		Vector2 extents = this.sprite.bounds.extents;
		this.sprite.gameObject.transform.position += new Vector3(-extents.x, extents.y);
		this.sprite.gameObject.transform.localScale = Vector3.one;
		// The start is raised by the vertical gap to the target: prey at y -2 and target at y 3
		// put the start at y 3.
		float heightToTarget = Mathf.Abs(this.startingLocation.y - this.target.transform.position.y);
		this.startingLocation += new Vector3(0f, heightToTarget);
		base.transform.localScale = new Vector3(0f, 0f, 0f);
		base.transform.position = this.startingLocation;
		this.targetPosition = this.target.transform.position;
		this.initialized = true;
	}

	private void Update()
	{
		if (!this.initialized)
		{
			return;
		}
		if (!this.audioFired)
		{
			// Played once through FXManager, so the prefab comes from the Effects/Audio folder
			// under Resources.
			FXManager.Instance.StartEffect("Audio/" + this.audioEffectName, string.Empty, string.Empty);
			this.audioFired = true;
		}
		if (this.percent < 1f)
		{
			// Particles start once, after a tenth of the animation.
			if (this.percent > 0.1 && !this.particlesOn)
			{
				this.particlesOn = true;
				ParticleSystem[] componentsInChildren = this.particles.GetComponentsInChildren<ParticleSystem>();
				for (int i = 0; i < componentsInChildren.Length; i++)
				{
					componentsInChildren[i].Play();
				}
			}
			base.transform.position = new Vector3(Mathf.Lerp(this.startingLocation.x, this.targetPosition.x, this.movementX.Evaluate(this.percent)), Mathf.Lerp(this.startingLocation.y, this.targetPosition.y, this.movementY.Evaluate(this.percent)), 0f);
			base.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, this.scale.Evaluate(this.percent));
			this.sprite.color = this.color.Evaluate(this.percent);
			// percent grows by frame time over animationTime, so an animationTime of 1 finishes in
			// about one second.
			this.percent += Time.deltaTime / this.animationTime;
			return;
		}
		if (this.percent > 1f && this.percent < 2f)
		{
			UnityEngine.Object.Destroy(base.gameObject, 2f);
			// Setting percent to 2 makes the delayed destroy get scheduled only once.
			this.percent = 2f;
		}
	}

	private void OnDestroy()
	{
		// target has no parent after Initialize, so it is removed here explicitly.
		UnityEngine.Object.Destroy(this.target);
	}

	public PreyDataHolder.PreyData prey;

	public GameObject target;

	public Vector3 startingLocation;

	public Vector3 targetPosition;

	public AnimationCurve scale;

	public AnimationCurve movementX;

	public AnimationCurve movementY;

	public Gradient color;

	public SpriteRenderer sprite;

	public GameObject particles;

	private float percent;

	public float animationTime = 1f;

	public string audioEffectName = "MasteryGain";

	public float maxSideSize;

	private bool audioFired;

	private bool initialized;

	private bool particlesOn;
}
