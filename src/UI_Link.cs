/*
 * Drives one property of this object from another each frame: a source value (a transform
 * position, rotation or scale, a colour channel, or a component's enabled flag) is normalised
 * through fromRange, shaped by controlCurve and mapped into toRange, then written to a target
 * property. Start checks each pair once and disables those whose required renderer, behaviour or
 * collider is missing. Update then runs GetControlValue and SetLinkedValue for each enabled pair
 * in list order. Colour reads and writes use the components cached in Start, so Start must run
 * before either method is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_Link : MonoBehaviour {

	public enum LinkOption {LocalXPosition,LocalYPosition,LocalZPosition,WorldXPosition,WorldYPosition,WorldZPosition,LocalXRotation,LocalYRotation,LocalZRotation,WorldXRotation,WorldYRotation,WorldZRotation,XScale,YScale,ZScale,ColorR,ColorG,ColorB,Alpha,BehaviourEnabled,ColliderEnabled};
	[System.Serializable]
	public class LinkPair {
		public LinkOption from;
		public LinkOption to;
		/// <summary>
		/// A source value at fromRange.x maps to 0 and one at fromRange.y maps to 1, with values
		/// outside clamped; a reversed range such as (1,0) inverts the mapping.
		/// </summary>
		public Vector2 fromRange = new Vector2(0f,1f);
		public Vector2 toRange = new Vector2(0f,1f);
		/// <summary>
		/// Evaluated on the normalised 0..1 value; its output is the interpolation factor into
		/// toRange.
		/// </summary>
		public AnimationCurve controlCurve;
		/// <summary>
		/// Start overwrites this with true for every pair, so only Start's own checks or changes
		/// made after Start decide whether the pair runs.
		/// </summary>
		public bool pairEnabled = true;
		public Behaviour toBehaviour;
		public Behaviour fromBehaviour;
		public Collider toCollider;
		public Collider fromCollider;
	}
	public List<LinkPair> links;
	Renderer ren;
	SpriteRenderer sp;
	TMPro.TextMeshPro tmPro;
	/// <summary>
	/// When false, Update skips all pairs, but GetControlValue and SetLinkedValue can still be
	/// called directly.
	/// </summary>
	public bool isEnabled = true;
	// Use this for initialization
	void Start () {
		sp = this.GetComponent<SpriteRenderer> ();
		tmPro = this.GetComponent<TMPro.TextMeshPro> ();
		ren = this.GetComponent<Renderer> ();
		// Each pair is re-enabled here and then disabled by any check it fails, so one pair can
		// log more than one warning.
		foreach (LinkPair pair in links) {
			pair.pairEnabled = true;
			// SpriteRenderer derives from Renderer, so a sprite object passes this check; only an
			// object with no Renderer at all loses its colour pairs.
			if (ren == null) {
				if (pair.from == LinkOption.ColorR || pair.from == LinkOption.ColorG || pair.from == LinkOption.ColorB || pair.from == LinkOption.Alpha || pair.to == LinkOption.ColorR || pair.to == LinkOption.ColorG || pair.to == LinkOption.ColorB || pair.to == LinkOption.Alpha) {
					pair.pairEnabled = false;
					Debug.LogWarning ("Attempting to link renderer values on a UI_Link with no renderers. Object name: " + this.gameObject.name);
				}
			}
			if (pair.toBehaviour == null && pair.to == LinkOption.BehaviourEnabled) {
				pair.pairEnabled = false;
				Debug.LogWarning ("Attempting to link to a component's enabled state without a specified compoenent");
			}
			if (pair.fromBehaviour == null && pair.from == LinkOption.BehaviourEnabled) {
				pair.pairEnabled = false;
				Debug.LogWarning ("Attempting to link to a component's enabled state without a specified compoenent");
			}
			if (pair.toCollider == null && pair.to == LinkOption.ColliderEnabled) {
				pair.pairEnabled = false;
				Debug.LogWarning ("Attempting to link to a component's enabled state without a specified compoenent");
			}
			if (pair.fromCollider == null && pair.from == LinkOption.ColliderEnabled) {
				pair.pairEnabled = false;
				Debug.LogWarning ("Attempting to link to a component's enabled state without a specified compoenent");
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Pairs run in list order, so a later pair writing the same target overrides an earlier
		// one this frame, and a pair reading a property already written this frame sees the new
		// value.
		if (isEnabled) {
			foreach (LinkPair pair in links) {
				if (pair.pairEnabled) {
					SetLinkedValue (pair, GetControlValue (pair));
				}
			}
		}
	}

	/// <summary>
	/// Reads the source property and normalises it to 0..1 with InverseLerp over fromRange.
	/// Example: fromRange (0,2) and a local X position of 1 give 0.5, while a position of 3 gives 1
	/// because InverseLerp clamps.
	/// </summary>
	public float GetControlValue(LinkPair pair) {
		float val = 0f;
		switch (pair.from) {
		case LinkOption.LocalXPosition:
			val = this.transform.localPosition.x;
			break;
		case LinkOption.LocalYPosition:
			val = this.transform.localPosition.y;
			break;
		case LinkOption.LocalZPosition:
			val = this.transform.localPosition.z;
			break;
		// Euler angles read back in 0..360, so with fromRange (0,360) a rotation of -30 degrees
		// reads as 330 and normalises to about 0.92.
		case LinkOption.LocalXRotation:
			val = this.transform.localRotation.eulerAngles.x;
			break;
		case LinkOption.LocalYRotation:
			val = this.transform.localRotation.eulerAngles.y;
			break;
		case LinkOption.LocalZRotation:
			val = this.transform.localRotation.eulerAngles.z;
			break;
		case LinkOption.WorldXPosition:
			val = this.transform.position.x;
			break;
		case LinkOption.WorldYPosition:
			val = this.transform.position.y;
			break;
		case LinkOption.WorldZPosition:
			val = this.transform.position.z;
			break;
		case LinkOption.WorldXRotation:
			val = this.transform.rotation.eulerAngles.x;
			break;
		case LinkOption.WorldYRotation:
			val = this.transform.rotation.eulerAngles.y;
			break;
		case LinkOption.WorldZRotation:
			val = this.transform.rotation.eulerAngles.z;
			break;
		case LinkOption.XScale:
			val = this.transform.localScale.x;
			break;
		case LinkOption.YScale:
			val = this.transform.localScale.y;
			break;
		case LinkOption.ZScale:
			val = this.transform.localScale.z;
			break;
		// TextMeshPro is checked before SpriteRenderer, and the material colour is used only when
		// neither is present.
		case LinkOption.Alpha:
			if (tmPro) {
				val = tmPro.color.a;
			}else if(sp) {
				val = sp.color.a;
			} else {
				val = ren.material.color.a;
			}
			break;
		case LinkOption.ColorR:
			if (tmPro) {
				val = tmPro.color.r;
			}else if(sp) {
				val = sp.color.r;
			} else {
				val = ren.material.color.r;
			}
			break;
		case LinkOption.ColorG:
			if (tmPro) {
				val = tmPro.color.g;
			}else if(sp) {
				val = sp.color.g;
			} else {
				val = ren.material.color.g;
			}
			break;
		case LinkOption.ColorB:
			if (tmPro) {
				val = tmPro.color.b;
			}else if(sp) {
				val = sp.color.b;
			} else {
				val = ren.material.color.b;
			}
			break;
		case LinkOption.BehaviourEnabled:
			// An enabled flag reads as 1 or 0, so with the default fromRange (0,1) the control
			// value is exactly 1 or 0.
			val = pair.fromBehaviour.enabled?1:0;
			break;
		case LinkOption.ColliderEnabled:
			val = pair.fromCollider.enabled?1:0;
			break;
		default:
			return -1;
		}
		return Mathf.InverseLerp (pair.fromRange.x, pair.fromRange.y, val);
	}

	/// <summary>
	/// Maps a 0..1 control value to the target: clamp it, evaluate controlCurve, Lerp between
	/// toRange.x and toRange.y, then write only the chosen component. Example: perc 0.5 with a
	/// linear curve and toRange (10,20) writes 15.
	/// </summary>
	public void SetLinkedValue(LinkPair pair, float perc) {
		// GetControlValue already returns 0..1, so this clamp matters mainly for direct callers;
		// its -1 default result also lands at 0 here.
		perc = Mathf.Clamp (perc, 0f, 1f);
		// Mathf.Lerp clamps its factor, so a curve that leaves 0..1 still yields a value inside
		// toRange.
		float linked = Mathf.Lerp (pair.toRange.x, pair.toRange.y,pair.controlCurve.Evaluate(perc));
		switch (pair.to) {
		case LinkOption.LocalXPosition:
			// The position, scale and colour setters rebuild the whole value from the current
			// components, so only the linked component changes.
			this.transform.localPosition = new Vector3 (linked, this.transform.localPosition.y, this.transform.localPosition.z);
			break;
		case LinkOption.LocalYPosition:
			this.transform.localPosition = new Vector3 (this.transform.localPosition.x,linked , this.transform.localPosition.z);
			break;
		case LinkOption.LocalZPosition:
			this.transform.localPosition = new Vector3 (this.transform.localPosition.x, this.transform.localPosition.y, linked);
			break;
		case LinkOption.LocalXRotation:
			// The other two arguments are the current Euler angles, so the
			// untouched axes are kept as the same angles.
			this.transform.localRotation = Quaternion.Euler (linked, this.transform.localRotation.eulerAngles.y, this.transform.localRotation.eulerAngles.z);
			break;
		case LinkOption.LocalYRotation:
			this.transform.localRotation = Quaternion.Euler (this.transform.localRotation.eulerAngles.x, linked, this.transform.localRotation.eulerAngles.z);
			break;
		case LinkOption.LocalZRotation:
			this.transform.localRotation = Quaternion.Euler (this.transform.localRotation.eulerAngles.x, this.transform.localRotation.eulerAngles.y, linked);
			break;
		case LinkOption.WorldXPosition:
			this.transform.position = new Vector3 (linked , this.transform.position.y, this.transform.position.z);
			break;
		case LinkOption.WorldYPosition:
			this.transform.position = new Vector3 (this.transform.position.x, linked, this.transform.position.z);
			break;
		case LinkOption.WorldZPosition:
			this.transform.position = new Vector3 (this.transform.position.x, this.transform.position.y, linked);
			break;
		case LinkOption.WorldXRotation:
			this.transform.rotation = Quaternion.Euler (linked, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);
			break;
		case LinkOption.WorldYRotation:
			this.transform.rotation = Quaternion.Euler (this.transform.rotation.eulerAngles.x, linked, this.transform.rotation.eulerAngles.z);
			break;
		case LinkOption.WorldZRotation:
			this.transform.rotation = Quaternion.Euler (this.transform.rotation.eulerAngles.x, this.transform.rotation.eulerAngles.y, linked);
			break;
		case LinkOption.XScale:
			this.transform.localScale = new Vector3 (linked, this.transform.localScale.y, this.transform.localScale.z);
			break;
		case LinkOption.YScale:
			this.transform.localScale = new Vector3 (this.transform.localScale.x, linked, this.transform.localScale.z);
			break;
		case LinkOption.ZScale:
			this.transform.localScale = new Vector3 (this.transform.localScale.x, this.transform.localScale.y, linked);
			break;
		case LinkOption.Alpha:
			if (tmPro) {
				tmPro.color = new Color (tmPro.color.r, tmPro.color.g, tmPro.color.b, linked);
			}else if(sp) {
				sp.color = new Color (sp.color.r, sp.color.g, sp.color.b, linked);
			} else {
				ren.material.color = new Color (ren.material.color.r, ren.material.color.g, ren.material.color.b, linked);
			}
			break;
		case LinkOption.ColorR:
			if (tmPro) {
				tmPro.color = new Color (linked, tmPro.color.g, tmPro.color.b, tmPro.color.a);
			}else if(sp) {
				sp.color = new Color (linked, sp.color.g, sp.color.b, sp.color.a);
			} else {
				ren.material.color = new Color (linked, ren.material.color.g, ren.material.color.b, ren.material.color.a);
			}
			break;
		case LinkOption.ColorG:
			if (tmPro) {
				tmPro.color = new Color (tmPro.color.r, linked, tmPro.color.b, tmPro.color.a);
			}else if(sp) {
				sp.color = new Color (sp.color.r, linked, sp.color.b, sp.color.a);
			} else {
				ren.material.color = new Color (ren.material.color.r, linked, ren.material.color.b, ren.material.color.a);
			}
			break;
		case LinkOption.ColorB:
			if (tmPro) {
				tmPro.color = new Color (tmPro.color.r, tmPro.color.g, linked, tmPro.color.a);
			}else if(sp) {
				sp.color = new Color (sp.color.r, sp.color.g, linked, sp.color.a);
			} else {
				ren.material.color = new Color (ren.material.color.r, ren.material.color.g, linked, ren.material.color.a);
			}
			break;
		case LinkOption.BehaviourEnabled:
			// The target is enabled only when the mapped value reaches 1. With toRange (0,1) and a
			// linear curve that needs a normalised input of 1, so an input of 0.99 disables it.
			pair.toBehaviour.enabled = linked>=1f;
			break;
		case LinkOption.ColliderEnabled:
			pair.toCollider.enabled = linked>=1f;
			break;
		default:
			break;
		}
	}
}
