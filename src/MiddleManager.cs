/*
 * Keeps one selected child of a treasure, knowledge or ability panel and shows its details in a
 * FocusFiller found under the parent. Awake caches whichever of the three managers share the
 * GameObject. Display moves the selection marker to the chosen child and passes its objectName to
 * each cached manager. It then pushes this component's image, name, description and button data to
 * the filler, or hides filler and marker when there is nothing to show. Initialize, ReDisplay and
 * DisplayByID all go through Display.
 */
using UnityEngine;
using TMPro;

public class MiddleManager : MonoBehaviour {

	public GameObject activeObject;
	public GameObject selection;

	/// <summary>
	/// Used by Display only when image is null.
	/// </summary>
	public string imagePath;
	public Sprite image;
	public float imageSilhouette;
	public Sprite additionalSprite;
	public string description;
	public string itemName;
	public bool hasButton;
	/// <summary>
	/// Set only by Display; with no manager attached it keeps its last value, which starts as
	/// false.
	/// </summary>
	private bool noFiller = false;
	public FocusFiller.ActivateFunction onActivate;

	public TreasureUIManager managerTreasure;
	public KnowledgeManager managerKnowledge;
	public AbilityUIManager managerAbility;

	/// <summary>
	/// Looked up on the first Display that needs it and kept afterwards.
	/// </summary>
	public FocusFiller fillerReference;

	void Awake () {

		// Cleared on waking, before a manager's OnEnable asks for a page; it is passed on only when hasButton is set.
		onActivate = null;

		if(GetComponent<TreasureUIManager>()!=null) {
			managerTreasure = GetComponent<TreasureUIManager>();
		}

		if(GetComponent<KnowledgeManager>()!=null) {
			managerKnowledge = GetComponent<KnowledgeManager>();
		}

		if(GetComponent<AbilityUIManager>()!=null) {
			managerAbility = GetComponent<AbilityUIManager>();
		}
		
	}

	/// <summary>
	/// Falls back to the second child when no object is set, so the transform needs at least two
	/// children.
	/// </summary>
	public void Initialize() {

		if(activeObject==null)
			activeObject = transform.GetChild(1).gameObject;
		
		Display(activeObject);
	}
	
	public void ReDisplay() {

		Display(activeObject);

	}

	/// <summary>
	/// Includes inactive children; names match ignoring case. Returns false and changes nothing
	/// when no name matches.
	/// </summary>
	public bool DisplayByID(string name) {

		// The first match in GetComponentsInChildren order wins, and that order includes this
		// object's own UI_Object.
		foreach(UI_Object child in GetComponentsInChildren<UI_Object>(true)) {
			if(child.objectName.ToUpper()==name.ToUpper()) {
				Display(child.gameObject);
				return true;
			}
		}

		return false;
	}

	public void Display(GameObject nextObject) {

		activeObject=nextObject;
		
		// The marker takes the target's local position, offset by one unit in z.
		selection.transform.localPosition = nextObject.transform.localPosition+new Vector3(0,0,1);

		// Each manager present repeats the same check, so with more than one, the last sets
		// noFiller. A missing UI_Object or an inactive target means nothing is sent and the filler
		// is hidden.
		if(managerTreasure!=null) {
			UI_Object child = activeObject.GetComponent<UI_Object>();

			if(child==null || !activeObject.activeSelf) {
				noFiller=true;
			} else {
				noFiller =false;
				managerTreasure.SendToMiddleManager(activeObject.GetComponent<UI_Object>().objectName);
			}
		}

		if(managerKnowledge!=null) {
			UI_Object child = activeObject.GetComponent<UI_Object>();
			
			if(child==null || !activeObject.activeSelf) {
				noFiller=true;
			} else {
				noFiller =false;
				managerKnowledge.SendToMiddleManager(activeObject.GetComponent<UI_Object>().objectName);
			}
		}

		if(managerAbility!=null) {
			UI_Object child = activeObject.GetComponent<UI_Object>();
			
			if(child==null || !activeObject.activeSelf) {
				noFiller=true;
			} else {
				noFiller =false;
				managerAbility.SendToMiddleManager(activeObject.GetComponent<UI_Object>().objectName);
			}
		}
		
		// With no filler found, Display returns after the managers are notified, leaving filler
		// and marker visibility unchanged.
		if(fillerReference ==null) {
			fillerReference = transform.parent.GetComponentInChildren<FocusFiller>();

			if(fillerReference==null) {
				return;
			}
		}

		if(noFiller) {
			fillerReference.gameObject.SetActive(false);
			selection.SetActive(false);
			return;
		} else {
			fillerReference.gameObject.SetActive(true);
			selection.SetActive(true);
		}
		

		// The fields sent are whatever is in place after the SendToMiddleManager calls above; a
		// set image sprite takes precedence over imagePath.
		if(image!=null) {
			fillerReference.UpdateInformation(image, itemName, description, hasButton, hasButton ? onActivate : null, imageSilhouette, additionalSprite);
		} else { 
			fillerReference.UpdateInformation(imagePath, itemName, description, hasButton, hasButton ? onActivate : null, imageSilhouette, additionalSprite);
		}

		
	}

}
