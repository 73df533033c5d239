/*
 * Asks PreyEnvironmentManager to check depletions once, then destroys its own object.
 */
using UnityEngine;

public class CheckHGDepletions : MonoBehaviour {
	void Start () {
		PreyEnvironmentManager.Instance.CheckDepletions(string.Empty);
		Destroy(this.gameObject);
	}
}
