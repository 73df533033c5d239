/*
 * Writes a status text for one element: its mastery grade from the RAW_ attribute, followed by its
 * active effect texts. It then resizes the message box to fit.
 */
using System.Collections.Generic;
using UnityEngine;

public class GemMenuUpdater : MonoBehaviour
{
    public TMPro.TextMeshPro textBox;
    public MessageResizer messageResizer;
    public string[] numericDescriptors = new string[] { "no", "first", "second", "third", "fourth", "fifth", "sixth", "seventh", "eighth", "ninth", "tenth"};
    public string stat;
    // Start is called before the first frame update
    void Start()
    {
        // Start replaces inspector-assigned references with components on this object.
        messageResizer = GetComponent<MessageResizer>();
        textBox = GetComponent<TMPro.TextMeshPro>();
    }

    public void UpdateStatusText()
    {
        string statusTextToBe = "";
        // Grades come in tens: a raw value of 37 gives level 3 and "third".
        int level = Mathf.FloorToInt(PlayerAttributes.Instance.GetAttribute("RAW_"+stat) / 10);
        if (level == 0)
        {
            statusTextToBe += "You have not yet reached any grade of mastery in the " + stat.ToLower() + " element.\n\n";
        }
        else if (level < numericDescriptors.Length)
        {
            statusTextToBe += "You have achieved the " + numericDescriptors[level] + " grade of mastery in the " + stat.ToLower() + " element.\n\n";
        }
        else
        {
            // Level 11 or more (a raw value of 110 and above) runs past numericDescriptors, so no
            // grade line is written, only this warning.
            Debug.LogWarning("Error, element " + stat + " too high. The current grade is " + level);
            statusTextToBe += "";
        }

        List<string> teffects = PlayerAttributes.Instance.statusEffects.GetActiveEffectTexts(stat);
        if (teffects.Count == 0)
        {
            // Each effect text is followed by a blank line; when there are no effects, this
            // placeholder is written instead.
            statusTextToBe += "Nothing is currently affecting this element.\n\n";
        }
        foreach(string s in teffects)
        {
            statusTextToBe += s + "\n\n";
        }
        textBox.GetComponent<TextParser>().Parse(statusTextToBe);
        messageResizer.UpdateMessageSize();
    }
}
