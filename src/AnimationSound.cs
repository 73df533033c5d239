/*
 * Gives animation events a PlaySound(string) method, whose empty body does nothing.
 */
using UnityEngine;
using FMODUnity;

public class AnimationSound : MonoBehaviour
{


    public void PlaySound(string sound)
    {
    }
}
