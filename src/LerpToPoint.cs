/*
 * Moves this transform's local position from where it stood at Start to position over duration
 * seconds, shaped by movementCurve, then invokes onComplete and removes this component, leaving
 * the GameObject in place.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class LerpToPoint : MonoBehaviour
{
	private void Start()
	{
		// A zero duration falls back to 35 seconds.
		if (this.duration == 0f)
		{
			this.duration = this.default_duration;
		}
		this.start_location = base.transform.localPosition;
		this.start_time = 0f;
	}

	private void Update()
	{
		base.transform.localPosition = Vector3.Lerp(this.start_location, this.position, this.movementCurve.Evaluate(this.start_time / this.duration));
		this.start_time += Time.deltaTime;
		if (this.start_time > this.duration)
		{
			this.onComplete.Invoke();
			UnityEngine.Object.Destroy(this);
		}
	}

	public void SetDuration(float duration)
	{
		// Elapsed time is rescaled to keep the same fraction done: 5 of 10 seconds becomes 10 of
		// 20 when duration changes to 20.
		float progress = this.start_time / this.duration;
		this.duration = duration;
		this.start_time = progress * duration;
	}

	public void ChangeSpeed(float change)
	{
		this.SetDuration(this.duration + change);
	}

	public Vector3 position;

	public float duration;

	public float speed;

	public UnityEvent onComplete;

	public AnimationCurve movementCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

	private bool useSpeed;

	private Vector3 start_location;

	private float start_time;

	private float default_duration = 35f;
}
