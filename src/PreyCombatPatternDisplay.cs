/*
 * Turns an attack pattern of element names into a rich-text string of colored glyphs, one per
 * entry, optionally wrapped into lines.
 */
using UnityEngine;

public class PreyCombatPatternDisplay : MonoBehaviour
{

    public static string GenerateAttackPattern(string[] attackPattern, int circlesPerLine = 0, bool staggerLines = false)
    {
        

        string display = "<font Dreambats>";
        int counter = 0;
        bool addLine = true;
        foreach (string str in attackPattern)
        {
            
            // With staggerLines, every other new line starts the counter at 1 and so holds one
            // fewer glyph; 3 per line gives lines of 3, 2, 3, 2.
            if (circlesPerLine != 0 && counter >= circlesPerLine)
            {
                display += "\n";
                if (staggerLines && addLine)
                {
                    counter = 1;
                }
                else
                {
                    counter = 0;
                }
                addLine = !addLine;
            }
            counter++;

            if (str == "WATER")
            {
                display += "<force_color 6DB7DCFF>";
            } else if (str == "AIR")
            {
                display += "<force_color D3D8E1FF>";
            }
            else if (str == "FIRE")
            {
                display += "<force_color DA1010FF>";
            }
            else //Earth
            {
                // Any name other than WATER, AIR or FIRE gets green.
                display += "<force_color 20AA19FF>";
            }
            display += "Q</force_color>";
        }
        display += "</font>";
        return display;
    }
}
