/*
 * Lets a TextMeshPro label take named effects over a range of visible characters, with the end
 * index exclusive. ApplyEffect checks the range and dispatches by name. Static styles are written
 * as rich-text tags spliced into the label's text, using GetEffectiveIndex to turn
 * visible-character positions into raw string positions past existing tags. Animated styles start
 * coroutines that rewrite mesh vertex positions or vertex colors each frame, and a few names
 * change player attributes or queue FXManager effects instead. Macro names, GradientText and the
 * rainbow color all expand back into further ApplyEffect calls on the same or smaller ranges.
 * Awake must run first, since it caches the text component and fills the color name table that
 * ColorText reads.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using TMPro;

public class TextAnimator : MonoBehaviour
{
    private static Dictionary<string, int> jp;

    public TextMeshPro text_component;
    public Dictionary<string, string> macros;

    private void Awake()
    {
        // Replaces whatever was assigned to the public field with the TextMeshPro on this same
        // GameObject; every effect reads and writes the label through this reference.
        text_component = GetComponent<TextMeshPro>();
        // Color names that ColorText swaps for six-digit hex strings before parsing; grey and gray
        // share one value. Names not in this table reach the HTML color parser unchanged.
        macros = new Dictionary<string, string>();
        macros.Add("red", "da1010");
        macros.Add("blue", "0d74ff");
        macros.Add("green", "20aa19");
        macros.Add("yellow", "e4ac0a");
        macros.Add("cyan", "2dcfcf");
        macros.Add("magenta", "e084e0");
        macros.Add("grey", "d3d8e1");
        macros.Add("gray", "d3d8e1");
        macros.Add("lightred", "e55c55");
        macros.Add("lightblue", "6db7dc");
        macros.Add("lightgreen", "6bdd72");
        macros.Add("brown", "b87333");
    }

    /// <summary>
    /// Indices count visible characters with tags ignored, and end is exclusive, so (0, 3) covers
    /// the first three letters shown. Each guard below logs two warnings and returns before
    /// anything changes. Numeric arguments are parsed per case; one that fails float.TryParse
    /// becomes 0, not the default written before it, since TryParse always writes its out
    /// parameter.
    /// </summary>
    public void ApplyEffect(string type, int start_index, int end_index, string[] arguments = null)
    {
        string loaded_text = text_component.text;
        if(start_index < 0)
        {
            Debug.LogWarning("Failed applying effect type " + type + " to text on " + this.gameObject.name + " with text " + text_component.text);
            Debug.LogWarning(start_index + " is not a valid starting index, exiting ApplyEffect()\nIndex must not be negative");
            return;
        }
        // The bound is the raw text length, which includes tag characters, not the visible count
        // the indices use.
        if(end_index > loaded_text.Length)
        {
            Debug.LogWarning("Failed applying effect type " + type + " to text on " + this.gameObject.name + " with text " + text_component.text);
            Debug.LogWarning("Invalid end index for effect, exiting ApplyEffect. End index (" + end_index + ") must not exceed text length (" + loaded_text.Length + ")");
            return;
        }
        // Equal indices would select no character, so a range such as (4, 4) is rejected here.
        if(start_index >= end_index)
        {
            Debug.LogWarning("Failed applying effect type " + type + " to text on " + this.gameObject.name + " with text " + text_component.text);
            Debug.LogWarning("Cannot apply an effect to less than one character (range " + start_index + " - " + end_index + "), exiting ApplyEffect().");
            return;
        }
        if(type == null)
        {
            Debug.LogWarning("Failed applying effect type " + type + " to text on " + this.gameObject.name + " with text " + text_component.text);
            Debug.LogWarning("ApplyEffect called with type == null, exiting ApplyEffect().");
            return;
        }
        switch (type)
        {
            case ("set"):
                {
                    string attribute = string.Empty;
                    float val = 0f;
                    // Both an attribute name and a value are needed, otherwise this case does
                    // nothing; an unparsable value sets the attribute to 0.
                    if (arguments != null && arguments.Length > 1 && arguments[0] != null && arguments[1] != null)
                    {
                        attribute = arguments[0];
                        float.TryParse(arguments[1], out val);
                        PlayerAttributes.Instance.SetAttribute(attribute, val);
                    }
                }
                break;
            case ("add"):
                {
                    string attribute = string.Empty;
                    float val = 0f;
                    if (arguments != null && arguments.Length > 1 && arguments[0] != null && arguments[1] != null)
                    {
                        attribute = arguments[0];
                        float.TryParse(arguments[1], out val);
                        // Read-modify-write through PlayerAttributes: the parsed amount is added
                        // to the current value, so a negative number lowers it.
                        PlayerAttributes.Instance.SetAttribute(attribute, PlayerAttributes.Instance.GetAttribute(attribute) + val);
                    }
                }
                break;
            case ("effect"):
                {
                    string effect_name = string.Empty;
                    float effect_duration = 0f;
                    float effect_multiplier = 0f;
                    string effect_override = string.Empty;
                    // Only the name is required. A missing duration stays 0 and a missing third
                    // argument leaves the override empty; the effect is queued on FXManager with
                    // the last flag false.
                    if(arguments != null && arguments.Length > 0 && arguments[0] != null)
                    {
                        effect_name = arguments[0];
                        if(arguments.Length > 1 && arguments[1] != null)
                        {
                            float.TryParse(arguments[1], out effect_duration);
                        }
                        if (arguments.Length > 2 && arguments[2] != null)
                        {
                            effect_override = arguments[2];
                        }
                        FXManager.Instance.effect_queue.Add(new FXEffect(effect_name, effect_duration, effect_override, false));
                    }
                }
                break;
            case ("deleteeffect"):
                {
                    string effect_name = string.Empty;
                    float effect_duration = 0f;
                    if (arguments != null && arguments.Length > 0 && arguments[0] != null)
                    {
                        effect_name = arguments[0];
                        if (arguments.Length > 1 && arguments[1] != null)
                        {
                            float.TryParse(arguments[1], out effect_duration);
                        }
                        // Queues an FXEffect with the name repeated in the override slot and the
                        // last flag true, unlike the effect case.
                        FXManager.Instance.effect_queue.Add(new FXEffect(effect_name, effect_duration, effect_name, true));
                    }
                }
                break;
            case ("rainbow"):
                {
                    float one = 0.1f;
                    float two = 0.1f;
                    // Hands off to the gradient case with six short hex colors, which gives five
                    // blended segments over the range.
                    ApplyEffect("gradient", start_index, end_index, new string[] { "f00", "ff0", "0f0", "0ff", "00f", "f0f" });
                }
                break;
            case ("fade"):
                {
                    // Defaults: 5 seconds for one letter to fade in, each later letter delayed by
                    // 0.05 of that span, and no noise. FadeText shows how the three combine.
                    float one = 5f;
                    float two = 0.05f;
                    float three = 0f;

                    if (arguments != null)
                    {
                        if (arguments.Length > 0 && arguments[0] != null)
                        {
                            float.TryParse(arguments[0], out one);
                        }
                        if (arguments.Length > 1 && arguments[1] != null)
                        {
                            float.TryParse(arguments[1], out two);
                        }
                        if (arguments.Length > 2 && arguments[2] != null)
                        {
                            float.TryParse(arguments[2], out three);
                        }
                    }

                    StartCoroutine(FadeText(start_index, end_index, one, two, three));
                }
                break;
            case ("shimmer"):
                {
                    // Defaults: noise scroll speed 1, alpha dip up to 0.7, and character spread 1
                    // along the noise field.
                    float one = 1f;
                    float two = 0.7f;
                    float three = 1f;

                    if (arguments != null)
                    {
                        if (arguments.Length > 0 && arguments[0] != null)
                        {
                            float.TryParse(arguments[0], out one);
                        }
                        if (arguments.Length > 1 && arguments[1] != null)
                        {
                            float.TryParse(arguments[1], out two);
                        }
                        if (arguments.Length > 2 && arguments[2] != null)
                        {
                            float.TryParse(arguments[2], out three);
                        }
                    }

                    StartCoroutine(Shimmer(start_index, end_index, one, two, three));
                }
                break;
            case ("colorshift"):
                {
                    // This case passes a character count, end minus start, rather than an end
                    // index. The two colors are eight-digit RGBA hex strings without '#', and they
                    // are taken even when null.
                    float one = 1f;
                    float three = 1f;
                    string four = "ffffffff";
                    string five = "00000000";

                    if (arguments != null)
                    {
                        if (arguments.Length > 0 && arguments[0] != null)
                        {
                            float.TryParse(arguments[0], out one);
                        }
                        if (arguments.Length > 1 && arguments[1] != null)
                        {
                            float.TryParse(arguments[1], out three);
                        }
                        if (arguments.Length > 2)
                        {
                            four = arguments[2];
                        }
                        if (arguments.Length > 3)
                        {
                            five = arguments[3];
                        }
                    }

                    StartCoroutine(Colorshift(start_index, end_index - start_index, one, three, four, five));
                }
                break;
            case ("shift"):
                {
                    // Defaults: rate 1 and a jitter of up to 0.1 units on each axis.
                    float one = 1f;
                    float two = 0.1f;
                    if (arguments != null)
                    {
                        if (arguments.Length > 0 && arguments[0] != null)
                        {
                            float.TryParse(arguments[0], out one);
                        }
                        if (arguments.Length > 1 && arguments[1] != null)
                        {
                            float.TryParse(arguments[1], out two);
                        }
                    }
                    StartCoroutine(ShiftText(start_index, end_index, one, two));
                }
                break;
            case ("wave"):
                {
                    // Defaults: rate 1, height 0.1, a phase period of 20 characters, and mode '.'.
                    // Any mode other than '%' uses the repeating period.
                    float one = 1f;
                    float two = 0.1f;
                    float three = 20f;
                    string four = ".";
                    if (arguments != null)
                    {
                        if (arguments.Length > 0 && arguments[0] != null)
                        {
                            float.TryParse(arguments[0], out one);
                        }
                        if (arguments.Length > 1 && arguments[1] != null)
                        {
                            float.TryParse(arguments[1], out two);
                        }
                        if (arguments.Length > 2 && arguments[2] != null)
                        {
                            float.TryParse(arguments[2], out three);
                        }
                        if(arguments.Length > 3 && arguments[3] != null)
                        {
                            four = arguments[3];
                        }
                    }
                    StartCoroutine(WaveText(start_index, end_index, one, two, three, four));
                } 
                break;
            case ("bold"):
                BoldText(start_index, end_index);
                break;
            // Single-letter names are aliases for the full names above them.
            case ("b"):
                BoldText(start_index, end_index);
                break;
            case ("italic"):
                ItalicizeText(start_index, end_index);
                break;
            case ("i"):
                ItalicizeText(start_index, end_index);
                break;
            case ("underline"):
                UnderlineText(start_index, end_index);
                break;
            case ("u"):
                UnderlineText(start_index, end_index);
                break;
            case ("center"):
                CenterText(start_index, end_index);
                break;
            case ("mspace"):
                {
                    // Exactly one argument is required; an unparsable one writes a width of 0em.
                    if (arguments.Length != 1)
                    {
                        Debug.LogWarning("Invalid Number of Arguments, exiting ApplyEffect()\nExpected 1, Received " + arguments.Length);
                        return;
                    }
                    float size = 1f;
                    if (arguments != null && arguments.Length > 0 && arguments[0] != null)
                    {
                        float.TryParse(arguments[0], out size);
                    }
                    MonoSpaceText(start_index, end_index, size);
                }
                break;
            case ("color"):
                {
                    if (arguments.Length != 1)
                    {
                        Debug.LogWarning("Invalid Number of Arguments, exiting ApplyEffect()\nExpected 1, Received " + arguments.Length);
                        return;
                    }
                    // Color names, hex with or without '#', and 'rainbow' are all accepted by
                    // ColorText.
                    ColorText(start_index, end_index, arguments[0]);
                }
                break;
            case ("force_color"):
                {
                    if(arguments.Length != 1)
                    {
                        Debug.LogWarning("Invalid Number of Arguments, exiting ApplyEffect()\nExpected 1, Received " + arguments.Length);
                        return;
                    }
                    // Same as color, but skips the WHITE_TEXT blend toward white in ColorText.
                    ColorText(start_index, end_index, arguments[0], true);
                }
                break;
            case ("gradient"):
                {
                    // At least two colors are needed, one per segment boundary; any larger count
                    // is accepted.
                    if(arguments.Length < 2)
                    {
                        Debug.LogWarning("Invalid number of Arguments, exiting ApplyEffect/nExpected 2, Received " + arguments.Length);
                        return;
                    }
                    GradientText(start_index, end_index, arguments);
                }
                break;
            case ("font"):
                {
                    if(arguments.Length != 1)
                    {
                        Debug.LogWarning("Invalid Number of Arguments, exiting ApplyEffect()\nExpected 1, Received " + arguments.Length);
                        return;
                    }
                    FonticizeText(start_index, end_index, arguments[0]);
                }
                break;
            case ("size"):
                {
                    if(arguments.Length != 1)
                    {
                        Debug.LogWarning("Invalid Number of Arguments, exiting ApplyEffect()\nExpected 1, Received " + arguments.Length);
                        return;
                    }
                    // An integer percentage; an unparsable argument writes '<size=0%>'.
                    int size = 1;
                    if (arguments != null && arguments.Length > 0 && arguments[0] != null)
                    {
                        int.TryParse(arguments[0], out size);
                    }
                    ResizeText(start_index, end_index, size);
                }
                break;
            case ("scramble"):
                {
                    // Strength is fixed at 0.05 and the scramble happens once, not continuously.
                    StartCoroutine(ScrambleText(start_index, end_index, 0.05f));
                }
                break;
            case ("highlight"):
                {
                    if(arguments.Length != 1)
                    {
                        Debug.LogWarning("Invalid Number of Arguments, exiting ApplyEffect()\nExpected 1, Received " + arguments.Length);
                        return;
                    }
                    // The argument is placed after '#' in a mark tag, so it must be a hex color
                    // without its own '#'.
                    HighlightText(start_index, end_index, arguments[0]);
                }
                break;
            case ("gibberish"):
                {
                    // The first argument is the set of replacement characters and the second is
                    // the seconds for one full pass over the range.
                    if(arguments.Length != 2)
                    {
                        Debug.LogWarning("Invalid Number of Arguments, exiting ApplyEffect()\nExpected 2, Received " + arguments.Length);
                        return;
                    }
                    float one = 1f;
                    if (arguments != null && arguments.Length > 1 && arguments[1] != null)
                    {
                        float.TryParse(arguments[1], out one);
                    }
                    StartCoroutine(Gibberish(start_index, end_index, arguments[0], one));
                }
                break;
            // MACROS
            case ("player"):
                ApplyEffect("italic", start_index, end_index, null);
                break;
            case ("greenflame"):
                // Each macro stacks several effects on the same range. Because GetEffectiveIndex
                // skips tags at both positions, each later opening tag lands after the earlier
                // opening tags, and each later closing tag lands after the earlier closing tags.
                ApplyEffect("font", start_index, end_index, new string[] { "dumble" });
                ApplyEffect("color", start_index, end_index, new string[] {"ffc100" });
                ApplyEffect("size", start_index, end_index, new string[] { "130" });
                break;
            case ("darktooth"):
                ApplyEffect("font", start_index, end_index, new string[] { "FoglihtenNo07" });
                ApplyEffect("color", start_index, end_index, new string[] { "6868cc" });
                ApplyEffect("bold", start_index, end_index, null);
                break;
            case ("heron"):
                ApplyEffect("font", start_index, end_index, new string[] { "euphorigenic" });
                ApplyEffect("color", start_index, end_index, new string[] { "aaaabb" });
                ApplyEffect("size", start_index, end_index, new string[] { "120" });
                break;
            case ("salamander"):
                ApplyEffect("font", start_index, end_index, new string[] { "flamethrower" });
                ApplyEffect("color", start_index, end_index, new string[] { "FF600A" });
                ApplyEffect("size", start_index, end_index, new string[] { "125" });
                // Animated parts start their own coroutine, which indexes characterInfo by visible
                // character, the same counting the tag calls before it use.
                ApplyEffect("shimmer", start_index, end_index, new string[] { ".5", ".6", ".7" });
                break;
            case ("neverever"):
                ApplyEffect("font", start_index, end_index, new string[] { "fluox" });
                ApplyEffect("color", start_index, end_index, new string[] { "c814ff" });
                ApplyEffect("shift", start_index, end_index, new string[] { "20", ".005" });
                break;
            case ("spider"):
                ApplyEffect("font", start_index, end_index, new string[] { "Kakoulookiam" });
                ApplyEffect("size", start_index, end_index, new string[] { "115" });
                break;
            case ("fireflies"):
                ApplyEffect("font", start_index, end_index, new string[] { "Acidic" });
                ApplyEffect("size", start_index, end_index, new string[] { "120" });
                ApplyEffect("shimmer", start_index, end_index, new string[] { "1", ".7", ".9" });
                break;
            case ("ox_boi"):
                ApplyEffect("font", start_index, end_index, new string[] { "FuturaHand" });
                ApplyEffect("size", start_index, end_index, new string[] { "120" });
                break;
            case ("magpie"):
                ApplyEffect("font", start_index, end_index, new string[] { "Litos" });
                ApplyEffect("size", start_index, end_index, new string[] { "130" });
                break;
            case ("wolf"):
                ApplyEffect("font", start_index, end_index, new string[] { "Berry_Rotunda" });
                ApplyEffect("size", start_index, end_index, new string[] { "100" });
                break;
            case ("water_spirit"):
                ApplyEffect("font", start_index, end_index, new string[] { "Modeschrift" });
                ApplyEffect("color", start_index, end_index, new string[] { "00c8ff" });
                ApplyEffect("size", start_index, end_index, new string[] { "130" });
                break;
            case ("valhalla_badger"):
                ApplyEffect("font", start_index, end_index, new string[] { "Augusta" });
                ApplyEffect("size", start_index, end_index, new string[] { "120" });
                break;
            case ("cat_queen"):
                ApplyEffect("font", start_index, end_index, new string[] { "Selfish" });
                ApplyEffect("size", start_index, end_index, new string[] { "155" });
                break;
            case ("blue_fungus"):
                ApplyEffect("font", start_index, end_index, new string[] { "VCR_OSD" });
                ApplyEffect("color", start_index, end_index, new string[] { "66ffff" });
                break;
            case ("gg_spirit"):
                ApplyEffect("font", start_index, end_index, new string[] { "FoglihtenNo07" });
                break;
            case ("om"):
                ApplyEffect("font", start_index, end_index, new string[] { "Modeschrift" });
                ApplyEffect("size", start_index, end_index, new string[] { "130" });
                break;
            case ("twist"):
                ApplyEffect("font", start_index, end_index, new string[] { "RomanAntique" });
                // 'brown' is resolved through the macros table inside ColorText.
                ApplyEffect("color", start_index, end_index, new string[] { "brown" });
                ApplyEffect("size", start_index, end_index, new string[] { "120" });
                break;
            case ("ant_queen"):
                ApplyEffect("color", start_index, end_index, new string[] { "brown" });
                break;
            default:
                // Unknown names only log and change nothing.
                Debug.Log("Effect '" + type + "' not available.");
                break;
        }
    }

    public void StopEffects(string type)
    {
        // Halts every coroutine on this component whatever type is given, so all running waves,
        // shifts, fades, shimmers, color shifts and gibberish end together.
        StopAllCoroutines();
    }

    /// <summary>
    /// Bobs each character in the range up and down on a sine wave, every frame until stopped.
    /// </summary>
    IEnumerator WaveText(int start, int end, float rate, float strength, float size, string mode)
    {
        // Waiting until the end of the frame and forcing a mesh update lets tags added in the same
        // frame be laid out before the quad corners are read.
        yield return new WaitForEndOfFrame();
        text_component.ForceMeshUpdate();
        TMP_TextInfo textInfo = text_component.textInfo;
        int currentCharacter = start;
        int length = end - start;
        int loopCount = 0;
        // Four corners per character, cached once. Every frame adds a fresh offset to these
        // originals, so offsets never build up.
        Vector2[] cached_locations = new Vector2[length * 4];
        for (int i = 0; i < length; i++)
        {
            int materialIndex = textInfo.characterInfo[i + start].materialReferenceIndex;
            int vertexIndex = textInfo.characterInfo[i + start].vertexIndex;
            cached_locations[i * 4] = textInfo.meshInfo[materialIndex].vertices[vertexIndex];
            cached_locations[i * 4 + 1] = textInfo.meshInfo[materialIndex].vertices[vertexIndex + 1];
            cached_locations[i * 4 + 2] = textInfo.meshInfo[materialIndex].vertices[vertexIndex + 2];
            cached_locations[i * 4 + 3] = textInfo.meshInfo[materialIndex].vertices[vertexIndex + 3];
        }
        float current_time = 0f;
        // Seconds per radian of phase. Rate 1 over 10 characters gives 1/(1*10/10) = 1, and rate 2
        // gives 0.5, twice as fast; 20 characters at rate 1 also give 0.5. A rate of 0 makes this
        // infinite, so the phase stays still.
        float speed = 1 / (rate * (length) / 10f);
        float usedStrength = 0f;
        while (true)
        {
            // Waits in quarter-second steps while the label has no laid-out characters.
            while (textInfo.characterCount == 0)
            {
                yield return new WaitForSeconds(.25f);
            }
            // Eases in: the height closes 10% of the remaining gap to strength each frame, giving
            // 0.1, 0.19 and 0.271 for strength 1.
            usedStrength = Mathf.Lerp(usedStrength, strength, .1f);
            for (int i = 0; i < length; i++)
            {
                currentCharacter = start + i;
                // Phase as a fraction of a turn. With '%' it is i/(length*size), so size 1 spreads
                // one wave over the whole range. Otherwise it is (i % size)/size, repeating every
                // size characters; with size 20, character 5 starts a quarter turn, π/2, ahead.
                float initial_offset = mode == "%" ? (i / (length *size)) : (i % size) / size;
                initial_offset *= (Mathf.PI * 2);
                Vector2 offset = new Vector2(0f, Mathf.Sin(initial_offset + current_time / speed) * usedStrength);

                int materialIndex = textInfo.characterInfo[currentCharacter].materialReferenceIndex;
                int vertexIndex = textInfo.characterInfo[currentCharacter].vertexIndex;
                textInfo.meshInfo[materialIndex].vertices[vertexIndex] = cached_locations[i * 4] + offset;
                textInfo.meshInfo[materialIndex].vertices[vertexIndex + 1] = cached_locations[i * 4 + 1] + offset;
                textInfo.meshInfo[materialIndex].vertices[vertexIndex + 2] = cached_locations[i * 4 + 2] + offset;
                textInfo.meshInfo[materialIndex].vertices[vertexIndex + 3] = cached_locations[i * 4 + 3] + offset;
            }
            current_time += Time.deltaTime;
            // Copies each sub-mesh's edited vertex array back to its mesh and uploads it.
            // Characters using other materials live in other sub-meshes, which is why
            // materialReferenceIndex picks the array above.
            for (int i = 0; i < textInfo.meshInfo.Length; i++)
            {
                textInfo.meshInfo[i].mesh.vertices = textInfo.meshInfo[i].vertices;
                text_component.UpdateGeometry(textInfo.meshInfo[i].mesh, i);
            }
            loopCount++;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Jitters randomly chosen characters around their cached positions, every frame until stopped.
    /// </summary>
    IEnumerator ShiftText(int start, int end, float rate, float strength)
    {
        // Same layout wait as WaveText, so the cached corners reflect tags added this frame.
        yield return new WaitForEndOfFrame();
        text_component.ForceMeshUpdate();
        TMP_TextInfo textInfo = text_component.textInfo;
        int currentCharacter = start;
        int length = end - start;
        int loopCount = 0;
        Vector2[] cached_locations = new Vector2[length * 4];
        for (int i = 0; i < length; i++)
        {
            int materialIndex = textInfo.characterInfo[i + start].materialReferenceIndex;
            int vertexIndex = textInfo.characterInfo[i + start].vertexIndex;
            cached_locations[i * 4] = textInfo.meshInfo[materialIndex].vertices[vertexIndex];
            cached_locations[i * 4 + 1] = textInfo.meshInfo[materialIndex].vertices[vertexIndex + 1];
            cached_locations[i * 4 + 2] = textInfo.meshInfo[materialIndex].vertices[vertexIndex + 2];
            cached_locations[i * 4 + 3] = textInfo.meshInfo[materialIndex].vertices[vertexIndex + 3];
        }

        float current_time = 0f;
        // Seconds between jitters. Rate 1 over 10 characters gives one per second; rate 20 over 5
        // characters gives 1/(20*5/10) = 0.1 s.
        float speed = 1 / (rate * (length) / 10f);

        while (true)
        {
            while (textInfo.characterCount == 0)
            {
                yield return new WaitForSeconds(.25f);
            }
            // Spends the accumulated time in speed-sized steps, so a long frame yields several
            // jitters and a short one may yield none. Each jitter moves one character by up to
            // ±strength on both axes from its original spot, replacing its previous offset.
            while (current_time > speed)
            {
                int character_index = Random.Range(0, length);
                currentCharacter = start + character_index;
                Vector2 offset = new Vector2(Random.Range(-strength, strength), Random.Range(-strength, strength));

                int materialIndex = textInfo.characterInfo[currentCharacter].materialReferenceIndex;
                int vertexIndex = textInfo.characterInfo[currentCharacter].vertexIndex;
                textInfo.meshInfo[materialIndex].vertices[vertexIndex] = cached_locations[character_index * 4] + offset;
                textInfo.meshInfo[materialIndex].vertices[vertexIndex + 1] = cached_locations[character_index * 4 + 1] + offset;
                textInfo.meshInfo[materialIndex].vertices[vertexIndex + 2] = cached_locations[character_index * 4 + 2] + offset;
                textInfo.meshInfo[materialIndex].vertices[vertexIndex + 3] = cached_locations[character_index * 4 + 3] + offset;

                current_time -= speed;
            }
            current_time += Time.deltaTime;
            for (int i = 0; i < textInfo.meshInfo.Length; i++)
            {
                textInfo.meshInfo[i].mesh.vertices = textInfo.meshInfo[i].vertices;
                text_component.UpdateGeometry(textInfo.meshInfo[i].mesh, i);
            }
            loopCount++;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Recolors one character at a time, walking the range and wrapping around, one step every
    /// letter_speed seconds until stopped.
    /// </summary>
    IEnumerator RainbowText(int start, int length, float time, float letter_speed)
    {
        TMP_TextInfo textInfo = text_component.textInfo;
        int currentCharacter = start;
        Color32 c0 = text_component.color;

        while (true)
        {
            int materialIndex = textInfo.characterInfo[currentCharacter].materialReferenceIndex;
            Color32[] newVertexColors = textInfo.meshInfo[materialIndex].colors32;
            int vertexIndex = textInfo.characterInfo[currentCharacter].vertexIndex;

            if (textInfo.characterInfo[currentCharacter].isVisible)
            {
                // The color swings between green and magenta by PingPong(Time.time, time).
                // Color.Lerp clamps its factor to 0..1, so for time above 1 the color holds at
                // magenta while the ping-pong is above 1.
                c0 = Color.Lerp(Color.green, Color.magenta, Mathf.PingPong(Time.time, time));
                // Keeps the vertex's current alpha, so a fade on the same characters is not
                // overwritten.
                c0 = new Color32(c0.r, c0.g, c0.b, newVertexColors[vertexIndex].a);

                newVertexColors[vertexIndex] = c0;
                newVertexColors[vertexIndex + 1] = c0;
                newVertexColors[vertexIndex + 2] = c0;
                newVertexColors[vertexIndex + 3] = c0;

                text_component.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
            }

            // Advances relative to start and wraps: with start 3 and length 4 the order is 3, 4,
            // 5, 6, 3.
            currentCharacter = (currentCharacter - start + 1) % length + start;
            yield return new WaitForSeconds(letter_speed);
        }
    }

    /// <summary>
    /// Fades characters in from transparent, staggered left to right, and ends once every character
    /// is fully opaque.
    /// </summary>
    IEnumerator FadeText(int start, int end, float fade_time, float letter_time, float grittiness)
    {
        TMP_TextInfo textInfo = text_component.textInfo;
        float elapsed = 0f;
        float length = end - start;
        int done_offset = 0;
        while (true)
        {
            // per char
            for (int i = done_offset; i < length; i++)
            {
                int currentCharacter = start + i;

                // Ends this pass if the range runs past the laid-out characters.
                if (textInfo.characterInfo.Length <= currentCharacter)
                {
                    break;
                }
        
                int materialIndex = textInfo.characterInfo[currentCharacter].materialReferenceIndex;
                Color32[] newVertexColors = textInfo.meshInfo[materialIndex].colors32;
                int vertexIndex = textInfo.characterInfo[currentCharacter].vertexIndex;
                // Alpha rises by 1/fade_time per second, starts i*letter_time lower for the i-th
                // character, and is raised by up to grittiness of Perlin noise fixed per
                // character. With 5 and 0.05 and no noise, character 0 is opaque after 5 s and
                // character 10 after (1 + 0.5) * 5 = 7.5 s.
                float alpha = (elapsed / fade_time - i * letter_time) + Mathf.PerlinNoise(0f, i / 2f) * grittiness;
                
                if (textInfo.characterInfo[currentCharacter].isVisible)
                {
                    Color32 c0 = new Color32(newVertexColors[vertexIndex].r, newVertexColors[vertexIndex].g,
                                            newVertexColors[vertexIndex].b, (byte)(Mathf.Clamp(alpha, 0, 1) * 255));

                    newVertexColors[vertexIndex] = c0;
                    newVertexColors[vertexIndex + 1] = c0;
                    newVertexColors[vertexIndex + 2] = c0;
                    newVertexColors[vertexIndex + 3] = c0;
                }

                // done_offset moves past each leading character once it is opaque, so later frames
                // skip it. Because i advances with it, several can be passed in one frame, and
                // invisible characters such as spaces count too.
                if(i == done_offset && alpha >= 1f)
                {
                    done_offset++;
                }
            }

            text_component.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
            // Ends the coroutine once the counter equals the range length, that is, when every
            // character has reached full alpha.
            if (done_offset == length)
            {
                break;
            }
            elapsed += Time.deltaTime;
            yield return new WaitForEndOfFrame();

        }
        yield return null;
    }

    /// <summary>
    /// Flickers each character's alpha with Perlin noise every frame until stopped, leaving its RGB
    /// as it was.
    /// </summary>
    IEnumerator Shimmer(int start, int end, float speed, float amount, float grittiness)
    {
        TMP_TextInfo textInfo = text_component.textInfo;
        float elapsed = 0f;
        float length = end - start;
        while (true)
        {
            // per char
            for (int i = 0; i < length; i++)
            {
                int currentCharacter = start + i;

                if (textInfo.characterInfo.Length <= currentCharacter)
                {
                    break;
                }
                int materialIndex = textInfo.characterInfo[currentCharacter].materialReferenceIndex;
                Color32[] newVertexColors = textInfo.meshInfo[materialIndex].colors32;
                int vertexIndex = textInfo.characterInfo[currentCharacter].vertexIndex;
                // Noise scrolls along x at elapsed*speed and is spread across characters along y
                // by grittiness. With amount 0.7, alpha stays roughly between 0.3 and 1; the clamp
                // keeps the byte within 0..255.
                float alpha = (1 - Mathf.PerlinNoise(elapsed * speed, i * 0.5f * grittiness) * amount);
              
                if (textInfo.characterInfo[currentCharacter].isVisible)
                {
                    Color32 c0 = new Color32(newVertexColors[vertexIndex].r, newVertexColors[vertexIndex].g,
                                            newVertexColors[vertexIndex].b, (byte)(Mathf.Clamp(alpha, 0, 1) * 255));

                    newVertexColors[vertexIndex] = c0;
                    newVertexColors[vertexIndex + 1] = c0;
                    newVertexColors[vertexIndex + 2] = c0;
                    newVertexColors[vertexIndex + 3] = c0;
                }
            }

            text_component.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
            elapsed += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Blends each character between two fixed colors by scrolling Perlin noise, every frame until
    /// stopped. The second parameter is a character count, not an end index.
    /// </summary>
    IEnumerator Colorshift(int start, int length, float speed, float grittiness, string color1, string color2)
    {
        TMP_TextInfo textInfo = text_component.textInfo;
        float elapsed = 0f;
        // Both colors are parsed once. An unparsable or null argument gives opaque white through
        // textToColor.
        Color c1 = textToColor("#" + color1);
        Color c2 = textToColor("#" + color2);
        while (true)
        {
            // per char
            for (int i = 0; i < length; i++)
            {
                int currentCharacter = start + i;

                if (textInfo.characterInfo.Length <= currentCharacter)
                {
                    break;
                }

                int materialIndex = textInfo.characterInfo[currentCharacter].materialReferenceIndex;
                Color32[] newVertexColors = textInfo.meshInfo[materialIndex].colors32;
                int vertexIndex = textInfo.characterInfo[currentCharacter].vertexIndex;
                // Same noise layout as Shimmer: a blend of 0 shows color1 and a blend of 1 shows
                // color2.
                float blend = (1 - Mathf.PerlinNoise(elapsed * speed, i * 0.5f * grittiness));

                if (textInfo.characterInfo[currentCharacter].isVisible)
                {
                    Color32 c0 = Color.Lerp(c1, c2, Mathf.Clamp(blend, 0, 1));

                    newVertexColors[vertexIndex] = c0;
                    newVertexColors[vertexIndex + 1] = c0;
                    newVertexColors[vertexIndex + 2] = c0;
                    newVertexColors[vertexIndex + 3] = c0;
                }
            }

            text_component.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
            elapsed += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Offsets each character once by a random amount within ±strength on both axes, pushes the
    /// mesh, then waits one frame and ends.
    /// </summary>
    IEnumerator ScrambleText(int start, int end, float strength)
    {
        int currentCharacter = start;
        int length = end - start;
        int loopCount = 0;

        // Same layout wait as WaveText, so positions are read after tags from this frame are
        // applied.
        yield return new WaitForEndOfFrame();
        text_component.ForceMeshUpdate();
        TMP_TextInfo textInfo = text_component.textInfo;

        Vector2[] cached_locations = new Vector2[length * 4];
        float current_time = 0f;

        while (textInfo.characterCount == 0)
        {
            yield return new WaitForSeconds(.25f);
        }
        for (int i = 0; i < length; i++)
        {
            int materialIndex = textInfo.characterInfo[i + start].materialReferenceIndex;
            int vertexIndex = textInfo.characterInfo[i + start].vertexIndex;
            cached_locations[i * 4] = textInfo.meshInfo[materialIndex].vertices[vertexIndex];
            cached_locations[i * 4 + 1] = textInfo.meshInfo[materialIndex].vertices[vertexIndex + 1];
            cached_locations[i * 4 + 2] = textInfo.meshInfo[materialIndex].vertices[vertexIndex + 2];
            cached_locations[i * 4 + 3] = textInfo.meshInfo[materialIndex].vertices[vertexIndex + 3];
        }
        for (int i = 0; i < length; i++)
        {
            currentCharacter = start + i;
            Vector2 offset = new Vector2(Random.Range(-strength, strength), Random.Range(-strength, strength));

            int materialIndex = textInfo.characterInfo[currentCharacter].materialReferenceIndex;
            int vertexIndex = textInfo.characterInfo[currentCharacter].vertexIndex;
            textInfo.meshInfo[materialIndex].vertices[vertexIndex] = cached_locations[i * 4] + offset;
            textInfo.meshInfo[materialIndex].vertices[vertexIndex + 1] = cached_locations[i * 4 + 1] + offset;
            textInfo.meshInfo[materialIndex].vertices[vertexIndex + 2] = cached_locations[i * 4 + 2] + offset;
            textInfo.meshInfo[materialIndex].vertices[vertexIndex + 3] = cached_locations[i * 4 + 3] + offset;
        }
        current_time += Time.deltaTime;
        for (int i = 0; i < textInfo.meshInfo.Length; i++)
        {
            textInfo.meshInfo[i].mesh.vertices = textInfo.meshInfo[i].vertices;
            text_component.UpdateGeometry(textInfo.meshInfo[i].mesh, i);
        }
        loopCount++;
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Replaces characters of the range one at a time, in order, with random picks from values,
    /// until stopped. The text is reread each frame so tags added by other effects are kept.
    /// </summary>
    IEnumerator Gibberish(int start, int end, string values, float time)
    {
        string textmeshpro_text = text_component.text;
        int length = end - start;
        char[] character_set = values.ToCharArray();
        int currentCharacter = 0;
        
        float current_time = 0f;
        // Seconds per replacement. Example: time 1 over 10 letters replaces one letter every 0.1
        // s. A time of 0 or less, which an unparsable argument gives, replaces nothing.
        float rate = time / length;

        while (true)
        {
            textmeshpro_text = text_component.text;
            while (rate > 0f && current_time > rate) // Is cycle complete?
            {
                // The index advances before the first replacement, so the walk starts at the
                // range's second character and wraps at length.
                currentCharacter++;
                currentCharacter %= length;
                int newCharacter = Random.Range(0, character_set.Length);
                // Both index calls run on the string as it was before removal. Removing one
                // character at that raw position leaves the prefix unchanged, so the same index
                // serves for the insert.
                textmeshpro_text = textmeshpro_text.Remove(GetEffectiveIndex(textmeshpro_text, currentCharacter + start), 1).
                    Insert(GetEffectiveIndex(textmeshpro_text, currentCharacter + start), new string(character_set[newCharacter], 1));
                current_time -= rate;
            }
            current_time += Time.deltaTime;
            text_component.text = textmeshpro_text;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Splits the range into colors.Length - 1 segments and colors each character by lerping
    /// between the two colors that bound its segment. Every character gets its own tag through
    /// ApplyEffect, so the WHITE_TEXT blend in ColorText applies to each one.
    /// </summary>
    void GradientText(int start, int end, string[] colors)
    {
        int num_colors = colors.Length - 1;
        int start_change = start;
        int end_change = end;
        int full_length = (end - start);
        // Integer division: 10 characters and 3 colors give 2 segments of 5.
        int length_per_color = (end - start) / num_colors;
        for(int i = 0; i < colors.Length - 1; i++)
        {
            // A '#' is added only when missing, and each entry must be non-empty for Substring(0,
            // 1).
            Color fromColor = textToColor((colors[i].Substring(0, 1) == "#" ? string.Empty : "#") + colors[i]);
            Color toColor = textToColor((colors[i + 1].Substring(0, 1) == "#" ? string.Empty : "#") + colors[i + 1]);

            start_change = start + (i * length_per_color);
            // Each segment reaches one character into the next, and the last is stretched to end
            // to take the remainder. For 0..10 with 3 colors, segment 0 covers 0..5 and ends at
            // rate 5/6, and segment 1 covers 5..9 from rate 0. Character 5 is therefore tagged
            // twice, the later tag nested inside the earlier one.
            end_change = start + ((i + 1) * length_per_color) + 1;
            if(i == colors.Length - 2)
            {
                end_change = end;
            }
            int segmentLength = end_change - start_change;
            for (int j = 0; j < segmentLength; j++)
            {
                float rate = j / (float)segmentLength;
                Color letterColor = Color.Lerp(fromColor, toColor, rate);
                string letterColorText = colorToText(letterColor);
                ApplyEffect("color", start_change + j, start_change + j + 1, new string[] { letterColorText });
            }
        }
    }
    /// <summary>
    /// Wraps the range in a '&lt;#RRGGBBAA&gt;' tag. Unless force is set or SettingsManager has no
    /// instance, the color is first blended toward white by the WHITE_TEXT preference: 0.5 moves it
    /// halfway to white, and 0 leaves it unchanged.
    /// </summary>
    void ColorText(int start, int end, string color, bool force = false)
    {
        float percent;
        if(SettingsManager.Instance && !force)
        {
            percent = SettingsManager.Instance.GetUserPref("WHITE_TEXT");
        } else
        {
            percent = 0f;
        }

        // Table names resolve to hex; other strings, including hex and HTML color names, pass on
        // as given.
        if (macros.ContainsKey(color))
        {
            color = macros[color];
        }
        // Special colors
        if(color == "rainbow")
        {
            // 'rainbow' becomes a gradient, which calls back here once per character with force
            // false.
            ApplyEffect("gradient", start, end, new string[] { "ff0000", "ffff00", "00ff00", "00ffff", "0000ff", "ff00ff"});
            return;
        }
        if(color.Substring(0, 1) == "#")
        {
            // trim start
            color = color.Substring(1);
        }

        // Parses with a '#' prefix, blends, and re-encodes as eight RGBA hex digits without '#',
        // which the tag below supplies. Unparsable input becomes white.
        color = colorToText(Color.Lerp(textToColor((color.Substring(0, 1) == "#" ? string.Empty : "#") + color), Color.white, percent));

        // Changes the text by inputting the new text into where it needs to go
        string loaded_text = text_component.text;
        // The closing position is computed on the updated string, so the new opening tag is
        // skipped and end still counts visible characters.
        loaded_text = loaded_text.Insert(GetEffectiveIndex(loaded_text, start), "<#" + color + ">");
        loaded_text = loaded_text.Insert(GetEffectiveIndex(loaded_text, end), "</color>");
        text_component.text = loaded_text;
    }

    /// <summary>
    /// Wraps the range in a font tag holding the given name verbatim. This and the helpers below
    /// use the same two-insert pattern as ColorText.
    /// </summary>
    void FonticizeText(int start, int end, string fontname)
    {
        // Changes the text by inputting the new text into where it needs to go
        string loaded_text = text_component.text;
        loaded_text = loaded_text.Insert(GetEffectiveIndex(loaded_text, start), "<font=" + fontname + ">");
        loaded_text = loaded_text.Insert(GetEffectiveIndex(loaded_text, end), "</font>");
        text_component.text = loaded_text;
    }

    void ItalicizeText(int start, int end)
    {
        string loaded_text = text_component.text;
        loaded_text = loaded_text.Insert(GetEffectiveIndex(loaded_text, start), "<i>");
        loaded_text = loaded_text.Insert(GetEffectiveIndex(loaded_text, end), "</i>");
        text_component.text = loaded_text;
    }

    void BoldText(int start, int end)
    {
        string loaded_text = text_component.text;
        loaded_text = loaded_text.Insert(GetEffectiveIndex(loaded_text, start), "<b>");
        loaded_text = loaded_text.Insert(GetEffectiveIndex(loaded_text, end), "</b>");
        text_component.text = loaded_text;
    }

    void UnderlineText(int start, int end)
    {
        string loaded_text = text_component.text;
        loaded_text = loaded_text.Insert(GetEffectiveIndex(loaded_text, start), "<u>");
        loaded_text = loaded_text.Insert(GetEffectiveIndex(loaded_text, end), "</u>");
        text_component.text = loaded_text;
    }

    /// <summary>
    /// Writes color after '#' inside a mark tag, so the caller passes hex without '#'.
    /// </summary>
    void HighlightText(int start, int end, string color)
    {
        string loaded_text = text_component.text;
        loaded_text = loaded_text.Insert(GetEffectiveIndex(loaded_text, start), "<mark=#" + color + ">");
        loaded_text = loaded_text.Insert(GetEffectiveIndex(loaded_text, end), "</mark>");
        text_component.text = loaded_text;
    }

    /// <summary>
    /// Size is written as a percentage of the current size, so 130 gives '&lt;size=130%&gt;'.
    /// </summary>
    void ResizeText(int start, int end, int size)
    {
        string loaded_text = text_component.text;
        loaded_text = loaded_text.Insert(GetEffectiveIndex(loaded_text, start), "<size=" + size + "%>");
        loaded_text = loaded_text.Insert(GetEffectiveIndex(loaded_text, end), "</size>");
        text_component.text = loaded_text;
    }
    /// <summary>
    /// Width is written in em units, so 1 gives '&lt;mspace=1em&gt;'.
    /// </summary>
    void MonoSpaceText(int start, int end, float size)
    {
        string loaded_text = text_component.text;
        loaded_text = loaded_text.Insert(GetEffectiveIndex(loaded_text, start), "<mspace=" + size + "em>");
        loaded_text = loaded_text.Insert(GetEffectiveIndex(loaded_text, end), "</mspace>");
        text_component.text = loaded_text;
    }

    /// <summary>
    /// Wraps the range in a center alignment tag.
    /// </summary>
    void CenterText(int start, int end)
    {
        string loaded_text = text_component.text;
        loaded_text = loaded_text.Insert(GetEffectiveIndex(loaded_text, start), "<align=\"center\">");
        loaded_text = loaded_text.Insert(GetEffectiveIndex(loaded_text, end), "</align>");
        text_component.text = loaded_text;
    }

    void ScrambleText(int start, int end)
    {
    }

    /// <summary>
    /// Maps a count of visible characters to a raw index in text that may hold tags. Every
    /// character inside a '&lt;'…'&gt;' run extends the scan without being counted. In
    /// '&lt;b&gt;ab&lt;/b&gt;c', location 1 counts 3 tag characters and returns 4, the raw index of
    /// 'b'.
    /// </summary>
    int GetEffectiveIndex(string text, int location)
    {
        bool shortTag = false;
        int currentOffset = 0;
        // The bound grows as tag characters are found, so the loop ends only after location
        // characters outside tags have been passed.
        for (int i = 0; i < location + currentOffset; i++)
        {
            // Any '<' opens a tag, and only a '>' inside one closes it; a '>' outside a tag counts
            // as visible text.
            if(text[i] == '<')
            {
                shortTag = true;
                currentOffset++;
            } else if(text[i] == '>' && shortTag)
            {
                shortTag = false;
                currentOffset++;
            } else if(shortTag)
            {
                currentOffset++;
            }
        }

        // Skip over any tags that start right at the index
        int effective_index = location + currentOffset;
        // Each '<' here is run to its '>', and the outer step moves past it, repeatedly. In
        // '<b>ab</b>c', location 2 lands on '</b>' at 5 and returns 9, so a closing tag inserted
        // there goes after it. A '<' with no '>' runs the index to text.Length.
        for (; effective_index < text.Length && text[effective_index] == '<'; effective_index++)
        {
            for (; effective_index < text.Length && text[effective_index] != '>'; effective_index++)
            {
            }
        }

        return effective_index;
    }

    /// <summary>
    /// Wraps ColorUtility.TryParseHtmlString, so hex input needs its '#'. Returns opaque white when
    /// parsing fails.
    /// </summary>
    public static Color textToColor(string c)
    {
        Color return_color;
        if (ColorUtility.TryParseHtmlString(c, out return_color))
        {
            return return_color;
        }
        else return new Color(1, 1, 1, 1);
    }

    /// <summary>
    /// Eight hex digits for red, green, blue and alpha, with no '#'.
    /// </summary>
    public static string colorToText(Color c)
    {
        return ColorUtility.ToHtmlStringRGBA(c);
    }
}
