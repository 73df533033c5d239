// Stand-in for Anima2D's SpriteMeshInstance (namespace Anima2D), written for this project: it keeps
// its colour and material and draws nothing.
using UnityEngine;

namespace Anima2D {

    public class SpriteMeshInstance : MonoBehaviour {
        public Color color = Color.white;
        public Material sharedMaterial;
    }
}
