public class EnableMaskOnLoad : UnityEngine.MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // The renderer is switched on only once the scene starts.
        GetComponent<UnityEngine.MeshRenderer>().enabled = true;
    }
}
