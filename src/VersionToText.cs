/*
 * Writes the game version into this TextMeshPro at Start, prefixed with "v" when putV is set.
 */
using UnityEngine;
using TMPro;

public class VersionToText : MonoBehaviour
{
    public bool putV = true;

    void Start()
    {
        TextMeshPro text = GetComponent<TextMeshPro>();
        text.text = (putV ? "v" : string.Empty) + GameVersion.VERSION;
    }
}
