// Stand-in for the SunShafts camera image effect of Unity's Standard Assets (namespace
// UnityStandardAssets.ImageEffects), written for this project: src only switches it on and off
// (Behaviour.enabled), and it draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects {

    public class SunShafts : MonoBehaviour {
    }
}
