/*
 * Holds a block of text, edited in a multi-line Inspector box.
 */
using UnityEngine;


public class TextData : MonoBehaviour
{
    [TextArea]
    public string text;
}
