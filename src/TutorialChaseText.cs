/*
 * Shows only the phaseHolders entry whose index equals the current phase and hides the rest. Start
 * sets phase to -1 so that its SetPhase() call, which defaults to phase 0, is not skipped as a
 * repeat.
 */
using UnityEngine;

public class TutorialChaseText : MonoBehaviour
{
    public int phase;
    public GameObject[] phaseHolders;
    // Start is called before the first frame update
    void Start()
    {
        phase = -1;
        SetPhase();
    }

    public int SetPhase(int setTo = 0)
    {
        if (phase == setTo)
        {
            return phase;
        }

        phase = setTo;

        for (int i = 0; i < phaseHolders.Length; i++)
        {
            if (i == phase)
            {
                phaseHolders[i].SetActive(true);
            }
            else
            {
                phaseHolders[i].SetActive(false);
            }
        }

        return phase;

    }
}
