/*
 * Keeps a stack of FoliageScreen layers in step with a player attribute. When the rounded
 * attribute changes, a positive value rebuilds the stack with one layer more than the value, and
 * zero or below clears it.
 */
using UnityEngine;

public class FoliageScreenEffect : MonoBehaviour {
	public GameObject[] loadedFoliage;
	public string attributeName;
	public GameObject stalkingFoliage;

	public int currentLevel;
	
	private void Start(){
		currentLevel = 0;
	}
	
	private void Update(){
		// An attribute of 1.6 rounds to 2 and builds 3 layers.
		int value = Mathf.RoundToInt(PlayerAttributes.Instance.GetAttribute(attributeName));
		if (value < 0){value = 0;}
		if (currentLevel != value){
			currentLevel = value;

			if (currentLevel > 0){
				InstantiateFoliage(currentLevel+1);
			}else{
				ClearFoliage();
			}
		}
	}
	
	public void InstantiateFoliage(int layers = 0, bool clear = true){
		if (stalkingFoliage != null){
			// With clear left true, the stack is always rebuilt; with false, only when the layer
			// count changes.
			if (loadedFoliage.Length != layers || clear){
				if (loadedFoliage.Length > 0){
					ClearFoliage();
				}
				if (layers > 0){
					loadedFoliage = new GameObject[layers];
					for (int i = 0; i < loadedFoliage.Length; i++){
						loadedFoliage[i] = Instantiate(stalkingFoliage);
						// foliageLevels is set before Populate, which divides by it to get each
						// layer's depth.
						loadedFoliage[i].GetComponent<FoliageScreen>().foliageLevels = loadedFoliage.Length;
						loadedFoliage[i].GetComponent<FoliageScreen>().Populate(i);
					}
				}
			}
		}
	}

	public void ClearFoliage(){
		for (int i = 0; i < loadedFoliage.Length; i++){
			// Each layer fades out and destroys itself, while the array is emptied at once.
			loadedFoliage[i].GetComponent<FoliageScreen>().RemoveScreen();
		}

		loadedFoliage = new GameObject[0];
	}

	private void OnDestroy(){
		ClearFoliage();
	}

}
