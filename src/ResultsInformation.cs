/*
 * On start, destroys every object tagged "Prey", then writes a results summary built from
 * temporary player attributes into the TextMeshPro on the object tagged "Results Text".
 */
using UnityEngine;

public class ResultsInformation : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        foreach (GameObject g in GameObject.FindGameObjectsWithTag("Prey"))
            Destroy(g);

        UpdateResultsTitle();
        UpdateResultsText();
    }


    public void UpdateResultsTitle()
    {
       
    }


    public void UpdateResultsText()
    {
        string fin = string.Empty;


        //How did your energy change go
        float energy_disp = PlayerAttributes.Instance.GetAttribute("TEMP_ENERGY_CHANGE");
        // The checks run in order: -20 gives "a lot", -5 gives "some" lost, 5 gives "some" gained,
        // and 50 gives "a lot". A value of 100 or more adds no energy line.
        if (energy_disp < -10)
            fin += "You lost a lot of energy\n";
        else if (energy_disp < 0)
            fin += "You lost some energy\n";
        else if (energy_disp == 0)
            fin += "You broke even on energy\n";
        else if (energy_disp < 10)
            fin += "You gained some energy\n";
        else if (energy_disp < 100)
            fin += "You gained a lot of energy\n";




        //What about treasure?
        float treasure_disp = PlayerAttributes.Instance.GetAttribute("TEMP_TREASURES_ADDED");
        // The plural "s" is dropped only for exactly 1, so 2 reads "2 treasures".
        if (treasure_disp > 0)
            fin += "You acquired " + treasure_disp + " treasure" + (treasure_disp != 1 ? "s" : string.Empty) + ".\n";

        GameObject.FindGameObjectWithTag("Results Text").GetComponent<TMPro.TextMeshPro>().text = fin;
    }
}
