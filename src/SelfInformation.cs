using UnityEngine;

public class SelfInformation : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Cleared first, then filled with the ENERGY attribute as a float.
        GetComponent<TMPro.TextMeshPro>().text = string.Empty;
        string fin = string.Empty;

        fin += ("You have " + PlayerAttributes.Instance.GetAttribute("ENERGY") + " energy\n");


        GetComponent<TMPro.TextMeshPro>().text = fin;
    }
}
