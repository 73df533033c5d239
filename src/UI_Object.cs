/*
 * Drives one object's fade in and out from the active flag of the nearest UI_Element on it or its
 * parents, with that element's open_speed as the rate. Update moves a shared fade value between 0
 * and 1. It fires the Unity events when the state changes and when either end is reached, and
 * while fully open it advances a looping ping-pong timer. The fade value then goes through each
 * feature's own curve into ColorToColor, MoveTo, Rotate, Scale and MaterialFloatUpdate, and
 * ShouldUpdate gates each one by its FadeBehaviour. Start must find the element, and Initialize
 * must capture the original transform, before any of this runs, because every animation
 * interpolates from those captured values.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using Anima2D;
using TMPro;

public class UI_Object : MonoBehaviour
{
	[HideInInspector]
	public UI_Element element;

	/// <summary>
	/// When true, colours are written to SpriteRenderer.color; when false, to the sprite's material
	/// colour.
	/// </summary>
	public bool useRendererColor = true;
	public AnimationCurve colorCurve = AnimationCurve.Linear(0, 0, 1, 1);
	public Color fromColor = new Color(1, 1, 1, 0);
	public Color toColor = new Color(1, 1, 1, 1);
	public string matColorID = "_Color";
	/// <summary>
	/// Keeps the current RGB and animates only alpha; see LerpColor.
	/// </summary>
	public bool alphaOnly;
	public FadeBehaviour colorBehaviour;

	/// <summary>
	/// Multiplied into toColor while fading; it is sampled at a time taken from pingPong through
	/// pingPongTimeCurve.
	/// </summary>
	public Gradient pingPongColor = new Gradient();
	public AnimationCurve pingPongTimeCurve = AnimationCurve.Linear(0, 0, 1, 1);
	/// <summary>
	/// Scaled by open_speed in Update, so with open_speed 2 and a rate of 0.5, pingPong sweeps from
	/// 0 to 1 in one second.
	/// </summary>
	public float pingPongRate;
	/// <summary>
	/// Starting point of pingPong, copied in Start.
	/// </summary>
	public float pingPongOffsetPercent;
	public bool doPingButNotPong;

	public AnimationCurve moveCurve = AnimationCurve.Linear(0, 0, 1, 1);
	public float positonOffsetX;
	public float positonOffsetY;
	public float positonOffsetZ;
	public bool useWorldPosition;
	public GameObject target;
	public FadeBehaviour moveBehaviour;

	public AnimationCurve rotationCurve = AnimationCurve.Linear(0, 0, 1, 1);
	public float rotationZ;
	public FadeBehaviour rotationBehaviour;

	public AnimationCurve scaleCurve = AnimationCurve.Linear(0, 0, 1, 1);
	public float scaleX = 1;
	public float scaleY = 1;
	public float scaleZ = 1;
	public AnimationCurve pingPongScaleCurve = AnimationCurve.Linear(0, 0, 1, 1);
	/// <summary>
	/// Scale multiplier at the peak of the ping-pong; Scale lerps from Vector3.one toward it.
	/// </summary>
	public Vector3 pingPongScaleValue;
	public FadeBehaviour scaleBehaviour;

	public MaterialFloat[] materialFloats;
	private Material material;

	public UnityEvent onActivate;
	public UnityEvent onDeactivate;
	public bool triggerEventOnInit;
	public UnityEvent onFadeInStart;
	public UnityEvent onFadeOutStart;

	/// <summary>
	/// 0 when fully closed and 1 when fully open; Update clamps it to that range, and every curve
	/// is evaluated at it.
	/// </summary>
	private float fade;

	private float faderate = 2;

	/// <summary>
	/// Position in the current half-cycle, kept below 1 by wrapping; pong flips at each wrap so the
	/// curves can run backwards.
	/// </summary>
	private float pingPong;
	private bool pong;



	/// <summary>
	/// Makes onActivate and onDeactivate fire once per full open or full close, rather than on
	/// every frame spent at an end.
	/// </summary>
	private bool opened;

	private DistortionInitialize dist;
	private bool isDist;

	public bool affectDistortionShader = true;

	private SpriteRenderer mat;
	private SpriteMeshInstance mesh;
	private TextMeshPro tmp;

	public bool affectCollider = true;
	private Collider thisCollider;
	private Collider2D thisCollider2D;

	/// <summary>
	/// Captured in Initialize; every move, rotate and scale lerp starts from these, so while those
	/// animations run they overwrite transform changes made elsewhere.
	/// </summary>
	private Vector3 ogPosition;
	private Vector3 ogWorldPosition;
	private Quaternion ogRotation;
	private Vector3 ogScale;

	public string objectName;
	/// <summary>
	/// Last seen value of element.isActive; a change fires onFadeInStart or onFadeOutStart once.
	/// </summary>
	private bool wasActive;

	private void Start()
	{
		// With no UI_Element in the parent chain nothing is initialised, and Update returns early
		// every frame.
		element = GetComponentInParent<UI_Element>();
		pingPong = pingPongOffsetPercent;
		if (element != null)
			Initialize();
	}

	private void Initialize()
	{
		faderate = element.open_speed;

		if (affectDistortionShader)
			dist = GetComponent<DistortionInitialize>();

		ogPosition = transform.localPosition;
		ogWorldPosition = transform.position;
		ogRotation = transform.localRotation;
		ogScale = transform.localScale;

		if (dist != null)
			isDist = true;

		// Only the first matching kind of component is cached, checked in this order; ColorToColor
		// tests mat, mesh and tmp in the same order.
		if (GetComponent<SpriteRenderer>() != null)
		{
			mat = GetComponent<SpriteRenderer>();
			if(colorBehaviour != FadeBehaviour.Ignore)
			{
				if (useRendererColor)
				{
					
					// Sets the colour to where the curve starts, so the object shows its closed
					// look before the first fade.
					mat.color = LerpColor(mat.color, fromColor, toColor, colorCurve.Evaluate(0));
				}
				else
				{
					
					mat.material.color = LerpColor(mat.material.color, fromColor, toColor, colorCurve.Evaluate(0));
				}
			}

			// Reading Renderer.material creates a per-object material instance, so the floats set
			// later affect only this object.
			if (materialFloats.Length > 0)
			{
				material = GetComponent<Renderer>().material;
			}
		}
		else if (GetComponent<SpriteMeshInstance>() != null)
		{
			mesh = GetComponent<SpriteMeshInstance>();
			if (colorBehaviour != FadeBehaviour.Ignore)
			{
				mesh.color = LerpColor(mesh.color, fromColor, toColor, colorCurve.Evaluate(0));	
			}

			if (materialFloats.Length > 0)
			{
				material = GetComponent<Renderer>().material;		
			}
		}
		else if (GetComponent<TextMeshPro>() != null)
		{
			if (colorBehaviour != FadeBehaviour.Ignore)
			{
				// tmp stays null when colour is ignored.
				tmp = GetComponent<TextMeshPro>();
				tmp.faceColor = LerpColor(tmp.faceColor, fromColor, toColor, colorCurve.Evaluate(0));
				tmp.color = LerpColor(tmp.color, fromColor, toColor, colorCurve.Evaluate(0));
			}

			if (materialFloats.Length > 0)
			{
				material = GetComponent<Renderer>().material;
			}
		}
		else if (GetComponent<Renderer>() != null)
		{
			if (materialFloats.Length > 0)
			{
				material = GetComponent<Renderer>().material;
			}
		}

		// Colliders start disabled, and Update enables them only while fade is exactly 1, so the
		// object cannot be hit mid-fade.
		if(affectCollider)
		{
			thisCollider = GetComponent<Collider>();
			thisCollider2D = GetComponent<Collider2D>();
			if (thisCollider != null)
				thisCollider.enabled = false;
			if (thisCollider2D != null)
				thisCollider2D.enabled = false;
		}

		fade = 0;

		if (element.isActive)
			onFadeInStart.Invoke();
		// Lets listeners match the element's starting state without waiting for a full fade.
		if(triggerEventOnInit)
		{
			
			if(element.isActive)
				onActivate.Invoke();
			else
				onDeactivate.Invoke();
		}
	}

	private void Update()
	{
		if (element == null)
			return;
		// The exact comparison with 1 works because Update clamps fade to exactly 1 once it is
		// fully open.
		if(affectCollider)
		{
			if (thisCollider != null)
				thisCollider.enabled = (fade == 1);
			if (thisCollider2D != null)
				thisCollider2D.enabled = (fade == 1);
		}

		if(wasActive != element.isActive)
		{
			wasActive = element.isActive;

			if (wasActive)
				onFadeInStart.Invoke();
			else
				onFadeOutStart.Invoke();
		}

		// Re-read every frame so a speed change takes effect mid-fade; for example, open_speed 2
		// opens fully in 0.5 s.
		faderate = element.open_speed;

		if (element.isActive)
		{
			fade += faderate * Time.deltaTime;
			if(fade >= 1)
			{
				fade = 1;
				if(!opened)
				{
					onActivate.Invoke();
					opened = true;
				}
				
				// The ping-pong timers only advance while the object is fully open.
				pingPong += faderate * pingPongRate * Time.deltaTime;

				if(pingPong >= 1)
				{
					// The modulo keeps the overshoot: 1.1 becomes 0.1 and pong flips, so the next
					// half-cycle starts in the other direction.
					pingPong = pingPong % 1;
					pong = !pong;
				}
				foreach(MaterialFloat matFloat in materialFloats)
				{
					// Only floats that animate while open and actually change get a moving
					// ping-pong timer.
					if(matFloat.floatBehavior != FadeBehaviour.Ignore && matFloat.floatBehavior != FadeBehaviour.OnFadeOut && matFloat.fromFloat != matFloat.toFloat)
					{
						matFloat.pingPongTime += faderate * matFloat.pingPongRate * Time.deltaTime;
						if(matFloat.pingPongTime >= 1)
						{
							matFloat.pingPongTime = matFloat.pingPongTime % 1;
							matFloat.pong = !matFloat.pong;
						}
					}
				}
			}
		}
		else
		{
			fade -= faderate * Time.deltaTime;
			if(fade <= 0)
			{	
				fade = 0;
				if (opened)
				{
					onDeactivate.Invoke();
					opened = false;
				}
				// On a full close, the shared and per-float ping-pong states reset to 0, so the
				// next open starts its cycle at 0 rather than at pingPongOffsetPercent.
				if(pingPong != 0 || pong)
				{
					pong = false;
					pingPong = 0;
				}

				foreach(MaterialFloat matFloat in materialFloats)
				{
					if(matFloat.pingPongTime != 0 || matFloat.pong)
					{
						matFloat.pingPongTime = 0;
						matFloat.pong = false;
					}
				}
				
			}
		}

		// Drives the distortion fade edge directly from fade; a MaterialFloat named _FadeMax,
		// updated later in this frame, overwrites it.
		if(isDist)
		{
			dist.fadeRange.y = fade;
		}

		// Each feature is skipped when its settings would leave the object unchanged; for example,
		// a rotationZ of 720 is a whole number of turns and is skipped.
		if (ShouldUpdate(colorBehaviour) && fromColor != toColor)
		{
			ColorToColor();
		}

		if (ShouldUpdate(moveBehaviour) && (positonOffsetX != 0 || positonOffsetY != 0 || positonOffsetZ != 0 || target != null))
		{
			MoveTo();
		}

		if (ShouldUpdate(rotationBehaviour) && rotationZ % 360 != 0)
		{
			Rotate();
		}

		if (ShouldUpdate(scaleBehaviour) && (scaleX != 1 || scaleY !=1 || scaleZ != 1))
		{
			Scale();
		}

		foreach(MaterialFloat matFloat in materialFloats)
		{
			if(ShouldUpdate(matFloat.floatBehavior) && matFloat.fromFloat != matFloat.toFloat)
			{
				MaterialFloatUpdate(matFloat);
			}
		}
	}

	/// <summary>
	/// Both animates in either direction, OnFadeIn only while the element is active, OnFadeOut only
	/// while it is inactive, and Ignore never.
	/// </summary>
	private bool ShouldUpdate(FadeBehaviour behaviour)
	{
		if (behaviour == FadeBehaviour.Ignore)
			return false;
		if(behaviour == FadeBehaviour.OnFadeIn && !element.isActive)
			return false;
		if(behaviour == FadeBehaviour.OnFadeOut && element.isActive)
			return false;
		
		return true;
	}

	private void ColorToColor()
	{
		float lerp = colorCurve.Evaluate(fade);
		Color pingPongColorResult = new Color();
		// With doPingButNotPong the gradient is swept once per cycle and then jumps back.
		// Otherwise 1 - |2p - 1| makes a triangle wave: pingPong 0.25 gives 0.5, 0.5 gives 1 and
		// 0.75 gives 0.5, so the gradient goes out and back.
		if(doPingButNotPong)
			pingPongColorResult = pingPongColor.Evaluate(pingPongTimeCurve.Evaluate(pingPong));
		else
			pingPongColorResult = pingPongColor.Evaluate(pingPongTimeCurve.Evaluate(1 - Mathf.Abs((pingPong * 2) - 1)));

		if (mat != null)
		{
			if(objectName == "DEBUG")
				Debug.Log("This is a material");
			if (useRendererColor)
			{
				// The gradient tints only the open colour, so its effect grows with lerp and is
				// absent at a curve value of 0.
				mat.color = LerpColor(mat.color, fromColor,  toColor * pingPongColorResult, lerp);
			}
			else
			{
				if(isDist)
				{
					// The distortion component gets the same colour as the material.
					dist.color = LerpColor(dist.color, fromColor,  toColor * pingPongColorResult, lerp);
				}
				mat.material.SetColor(matColorID, LerpColor(mat.material.GetColor(matColorID), fromColor, toColor * pingPongColorResult, lerp));
			}
		}
		else if (mesh != null)
		{
			mesh.color = LerpColor(mesh.color, fromColor,  toColor * pingPongColorResult, lerp);
		}
		else if (tmp != null)
		{
			if(objectName == "DEBUG")
				Debug.Log("This is a textmesh");
			tmp.color = LerpColor(tmp.color, fromColor, toColor * pingPongColorResult, lerp);
			tmp.faceColor = LerpColor(tmp.faceColor, fromColor, toColor * pingPongColorResult, lerp);
		}
		else if (GetComponent<Renderer>())
		{
			GetComponent<Renderer>().material.SetColor(matColorID, LerpColor(GetComponent<Renderer>().material.GetColor(matColorID), fromColor, toColor * pingPongColorResult, lerp));
		}
	}

	/// <summary>
	/// With alphaOnly, only alpha moves from fromColor.a to toColor.a and the passed colour's RGB
	/// is kept; otherwise the whole colour blends from fromColor to toColor and the passed colour
	/// is ignored.
	/// </summary>
	private Color LerpColor(Color color, Color fromColor, Color toColor, float i)
	{
		if(alphaOnly)
		{
			return new Color(color.r, color.g, color.b, Mathf.Lerp(fromColor.a, toColor.a, i));
		}
		else
		{
			return Color.Lerp(fromColor, toColor, i);
		}
	}

	/// <summary>
	/// With a target, the object travels toward the target's position plus the offset; without one,
	/// toward its original position plus the offset. useWorldPosition chooses world or parent-local
	/// space for both the start and the end point.
	/// </summary>
	private void MoveTo()
	{
		float lerp = moveCurve.Evaluate(fade);
		Vector3 targetPosition = Vector3.zero;

		if(target != null)
		{
			if(useWorldPosition)
			{
				targetPosition = target.transform.position;
				Vector3 inputPosition = new Vector3(positonOffsetX, positonOffsetY, positonOffsetZ);

				transform.position = Vector3.Lerp(ogWorldPosition, targetPosition + inputPosition, lerp);
			}
			else
			{
				// Converts the target's world position into the parent's space, the space of
				// localPosition, before the lerp.
				targetPosition = transform.parent != null ? transform.parent.InverseTransformPoint(target.transform.position) : target.transform.position;
				Vector3 inputPosition = new Vector3(positonOffsetX, positonOffsetY, positonOffsetZ);

				transform.localPosition = Vector3.Lerp(ogPosition, targetPosition + inputPosition, lerp);
			}
		}
		else
		{
			if(useWorldPosition)
			{
				Vector3 newWorldPosition = ogWorldPosition + new Vector3(positonOffsetX, positonOffsetY, positonOffsetZ);
				transform.position = Vector3.Lerp(ogWorldPosition, newWorldPosition + targetPosition, lerp);
			}
			else
			{
				Vector3 newPosition = ogPosition + new Vector3(positonOffsetX, positonOffsetY, positonOffsetZ);
				transform.localPosition = Vector3.Lerp(ogPosition, newPosition + targetPosition, lerp);
			}
		}
	}

	private void Rotate()
	{
		float lerp = rotationCurve.Evaluate(fade);
		// Composing with ogRotation turns the object about its own local Z axis.
		Quaternion newRotation = ogRotation * Quaternion.Euler((Vector3.forward * rotationZ));
		transform.localRotation = Quaternion.Lerp(ogRotation, newRotation , lerp);
	}

	private void Scale()
	{
		Vector3 pingPongScaleResult = new Vector3();
		// pong mirrors the curve input, so the scale pulse runs forward on one half-cycle and
		// backward on the next.
		if (!pong)
			pingPongScaleResult = Vector3.Lerp(Vector3.one, pingPongScaleValue, pingPongScaleCurve.Evaluate(pingPong));
		else
			pingPongScaleResult = Vector3.Lerp(Vector3.one, pingPongScaleValue, pingPongScaleCurve.Evaluate(1 - pingPong));
		float lerp = scaleCurve.Evaluate(fade);
		// For example, an ogScale of (2,2,2) with scaleX 1.5 gives a target x of 3, which the
		// ping-pong factor then multiplies per axis.
		Vector3 newScale = new Vector3(ogScale.x * scaleX, ogScale.y * scaleY, ogScale.z * scaleZ);
		newScale = Vector3.Scale(newScale, pingPongScaleResult);
		transform.localScale = Vector3.Lerp(ogScale, newScale, lerp);
	}

	/// <summary>
	/// The curve output picks a value between fromFloat and toFloat, and the ping-pong curve
	/// multiplies it when it has at least two keys. Names that match a distortion field go to the
	/// DistortionInitialize component; all others go to the material instance captured in
	/// Initialize.
	/// </summary>
	private void MaterialFloatUpdate(MaterialFloat thisFloat)
	{
		float lerp = thisFloat.floatCurve.Evaluate(fade);
		float floatResult = Mathf.Lerp(thisFloat.fromFloat, thisFloat.toFloat, lerp);
		
		float pingPongFloatResult;
		if(thisFloat.pingPongCurve != null && thisFloat.pingPongCurve.keys.Length > 1)
		{
			// doPingButNotPong turns off the reversed half, so the curve restarts from time 0
			// after each wrap.
			if(!thisFloat.doPingButNotPong && thisFloat.pong)
				pingPongFloatResult = thisFloat.pingPongCurve.Evaluate(1 - thisFloat.pingPongTime);
			else
				pingPongFloatResult = thisFloat.pingPongCurve.Evaluate(thisFloat.pingPongTime);
		}
		else
		{
			pingPongFloatResult = 1;
		}

		if(dist != null)
		{
			floatResult *= pingPongFloatResult;
			switch(thisFloat.floatName)
			{
				case "_Magnitude":
					dist.magnitude = floatResult;
					break;
				case "_RateX":
					dist.distortionRate.x = floatResult;
					break;
				case "_RateY":
					dist.distortionRate.y = floatResult;
					break;
				case "_FadeX":
					dist.fadeRate.x = floatResult;
					break;
				case "_FadeY":
					dist.fadeRate.y = floatResult;
					break;
				case "_FadeMin":
					dist.fadeRange.x = floatResult;
					break;
				case "_FadeMax":
					dist.fadeRange.y = floatResult;
					break;
				case "_SampleSize":
					dist.sampleSize = floatResult;
					break;
				case "_SampleSizeFade":
					dist.sampleSizeFade = floatResult;
					break;										
				default:
					material.SetFloat(thisFloat.floatName, floatResult * pingPongFloatResult);
					break;
			}
		}
		else
		{
			material.SetFloat(thisFloat.floatName, floatResult * pingPongFloatResult);
		}
	}

	/// <summary>
	/// Restarts the shared cycle at 0, not at pingPongOffsetPercent.
	/// </summary>
	public void ResetPingPong()
	{
		pong = false;
		pingPong = 0;
	}

	/// <summary>
	/// Copies another object's shared ping-pong phase so both pulse in step from now on; per-float
	/// timers are not copied.
	/// </summary>
	public void SnycPingPong(UI_Object otherObject)
	{
		pong = otherObject.pong;
		pingPong = otherObject.pingPong;
	}

	/// <summary>
	/// Runs Update at once so the new fade shows this frame; that Update still adds or removes one
	/// frame's step and clamps at the ends.
	/// </summary>
	public void SetFadeState(float newFadeState)
	{
		fade = newFadeState;
		Update();
	}

	/// <summary>
	/// Selects the fade direction in which a feature animates; see ShouldUpdate.
	/// </summary>
	public enum FadeBehaviour
	{
		Both,
		OnFadeIn,
		OnFadeOut,
		Ignore
	}

	/// <summary>
	/// One animated shader float with its own curve, range and ping-pong state; UI_Object.Update
	/// advances and resets the ping-pong fields.
	/// </summary>
	[Serializable]
	public class MaterialFloat
	{
		public FadeBehaviour floatBehavior;
		public AnimationCurve floatCurve;
		public string floatName;
		public float fromFloat;
		public float toFloat;
		public AnimationCurve pingPongCurve;
		public float pingPongRate;
		public float pingPongTime;
		public bool doPingButNotPong;
		public bool pong;

		public MaterialFloat()
		{
			floatBehavior = FadeBehaviour.Both;
			floatCurve = AnimationCurve.Linear(0, 0, 1, 1);
			floatName = string.Empty;
			fromFloat = 0;
			toFloat = 1;
			pingPongCurve = AnimationCurve.Linear(1, 1, 1, 1);
			pingPongRate = 0;
			pingPongTime = 0;
			doPingButNotPong = false;
			pong = false;
		}

		/// <summary>
		/// Compares exactly against the material's current value of floatName.
		/// </summary>
		public bool Equals(Material mat, float check)
		{
			var floatCheck = mat.GetFloat(floatName);

			if(check == floatCheck)
				return true;
			else
				return false;
		}
	}
}
