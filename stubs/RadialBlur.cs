// Stand-in for the RadialBlur camera image effect (global namespace), written for this project: it
// keeps the blur values it is given and draws nothing.
using UnityEngine;

public class RadialBlur : MonoBehaviour {
    public static RadialBlur instance;

    public float blurStrength;
    public float blurWidth;

    void Awake() {
        instance = this;
    }

    public void Set(float strength, float width) {
        blurStrength = strength;
        blurWidth = width;
    }

    public void SetOff() {
        blurStrength = 0f;
        blurWidth = 0f;
    }
}
