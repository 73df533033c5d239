/*
 * Wraps a TextMeshPro's text in bold tags or restores it, storing the unstyled text the first time
 * text is read so it can be toggled back and forth.
 */
using UnityEngine;
using TMPro;

public class BoldText : MonoBehaviour {

    private TextMeshPro textMeshPro;
    private string text = string.Empty;

    public void SetBold(bool bold)
    {
        if(textMeshPro == null)
        {
            textMeshPro = GetComponent<TextMeshPro>();
        }

        if(textMeshPro == null)
        {
            // Without a TextMeshPro there is nothing to style, so the component removes itself.
            Destroy(this);
            return;
        }

        if(text == string.Empty)
        {
            text = textMeshPro.text;
        }

        if (bold)
        {
            textMeshPro.text = "<b>" + text + "</b>";
        }
        else
        {
            textMeshPro.text = text;
        }
    }

}
