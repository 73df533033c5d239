/*
 * Turns raw text into what a TextMeshPro displays. Parse first swaps typographic quotes, ellipses
 * and dashes for plain ASCII. ParseCurlyBraces then substitutes player attribute values and
 * evaluates conditional text in braces. Last, ParseAngleBrackets strips angle-bracket tags and
 * hands their character ranges to a TextAnimator. Start parses the component's current text only
 * if Parse has not already run, so text sent through Parse before Start is not processed twice.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TextParser : MonoBehaviour
{
    /// <summary>
    /// Set by ParseAngleBrackets, the last step of Parse.
    /// </summary>
    private bool already_set = false;


    private void Start()
    {
        if (!already_set)
        {
            Parse(GetComponent<TextMeshPro>().text);
        }
    }

    public void Parse(string input)
    {
        input = input.Replace("“", "\"").Replace("”", "\"")
            .Replace("‘", "'").Replace("’", "'").Replace("…", "...").Replace("—", "-");

        // Braces run before angle brackets, so attribute values and kept conditional text may
        // themselves contain effect tags.
        ParseCurlyBraces(ref input);

        ParseAngleBrackets(input);
    }

    /// <summary>
    /// Works on the string in place. Each pass finds the next "{" at or after pos, finds its
    /// matching "}", replaces the whole span, and moves pos so the next pass resumes at the right
    /// place. At most 100 spans are handled.
    /// </summary>
    public static void ParseCurlyBraces(ref string input)
    {
        if (input == null || input == string.Empty)
        {
            return;
        }

        int pos = 0;

        

        int timeout = 0;
        int timeout2;
        // Remove information within brackets
        while (timeout++ < 100)
        {
            int in_brace = input.IndexOf("{", pos);

            if (in_brace == -1)
            {
                break;
            }

            // Only a first guess; the nesting walk below replaces it with the match once the depth
            // reaches zero.
            int out_brace = input.IndexOf("}", pos);
            int brace_index = in_brace;


            int open_count = in_brace > -1 ? 1: 0;

            timeout2 = 0;
            // Walks from brace to brace counting depth; e.g. in "a{b{c}d}e" the count goes 1, 2,
            // 1, 0 and stops at index 7, the outer closing brace.
            while (timeout2++ < 1000 && open_count >= 1 && brace_index < input.Length)
            {
                

                // Found a new opening brace before the next closing brace
                if (input.IndexOf("{", brace_index + 1) == -1 || input.IndexOf("}", brace_index + 1) <
                    input.IndexOf("{", brace_index + 1))
                {
                    if (input.IndexOf("}", brace_index + 1) > -1)
                    {
                        open_count--;
                        brace_index = input.IndexOf("}", brace_index + 1);
                        continue;
                    }
                }

                // Found a new closing brace before the next opening brace

                if (input.IndexOf("}", brace_index + 1) == -1 || input.IndexOf("{", brace_index + 1) <
                    input.IndexOf("}", brace_index + 1))
                {
                    if (input.IndexOf("{", brace_index + 1) > -1)
                    {
                        open_count++;
                        brace_index = input.IndexOf("{", brace_index + 1);
                        continue;
                    }
                }

                // Reached the end of the string without finding the closing brace, print a warning and add a closing brace
                Debug.LogWarning("Warning: Couldn't find end bracket '}' when parsing: \"" + input +
                                 "\". Adding to end of string.");
                // With no brace of either kind left, a "}" is appended, and the next step closes
                // on it.
                input += "}";
            }

            if (open_count == 0)
            {
                out_brace = brace_index;
            }

            // e.g. "a{b{c}d}e" gives the inner body "b{c}d".
            string inner_body = input.Substring(in_brace + 1, out_brace - in_brace - 1);

            // Check if if statement
            bool check = true;

            // A leading "!" inverts the test, so the body is kept when the condition is false.
            if (inner_body.Substring(0, 1) == "!")
            {
                check = false;
                inner_body = inner_body.Substring(1);
            }

            // The first word is the condition or attribute name; anything after the first space is
            // the text to keep.
            string param = inner_body.Split(' ')[0];

            string a;



            // A space marks a conditional. Without one, the braces are a plain attribute lookup,
            // handled at the end of the loop.
            if (inner_body.Contains(" "))
            {
                // Compare the attribute with a number or another attribute
                bool result = false;
                float score = 0;
                
                // Operators are tried in this order so two-character forms win: "a>=3" must not be
                // read as ">" with "=3" on the right, and "==" and "!=" are tested before the lone
                // "=".
                if (param.Contains(">="))
                {
                    a = PlayerAttributes.Instance.GetAttribute(param.Substring(0, param.IndexOf(">="))).ToString();

                    // The right side is a number when it parses as one; otherwise it names a
                    // second attribute. e.g. "gold>=5" compares with 5, and "gold>=cost" compares
                    // with the cost attribute.
                    if (float.TryParse(param.Substring(param.IndexOf(">=") + 2), out score))
                    {
                        result = float.Parse(a) >= score;
                    }
                    else
                    {
                        result = float.Parse(a) >=
                                 PlayerAttributes.Instance.GetAttribute(param.Substring(param.IndexOf(">=") + 2));
                    }
                }
                else if (param.Contains("<="))
                {
                    a = PlayerAttributes.Instance.GetAttribute(param.Substring(0, param.IndexOf("<="))).ToString();


                    if (float.TryParse(param.Substring(param.IndexOf("<=") + 2), out score))
                    {
                        result = float.Parse(a) <= score;
                    }
                    else
                    {
                        result = float.Parse(a) <=
                                 PlayerAttributes.Instance.GetAttribute(param.Substring(param.IndexOf("<=") + 2));
                    }
                }
                else if (param.Contains(">"))
                {
                    a = PlayerAttributes.Instance.GetAttribute(param.Substring(0, param.IndexOf(">"))).ToString();


                    if (float.TryParse(param.Substring(param.IndexOf(">") + 1), out score))
                    {
                        result = float.Parse(a) > score;
                    }
                    else
                    {
                        result = float.Parse(a) >
                                 PlayerAttributes.Instance.GetAttribute(param.Substring(param.IndexOf(">") + 1));
                    }
                }
                else if (param.Contains("<"))
                {
                    a = PlayerAttributes.Instance.GetAttribute(param.Substring(0, param.IndexOf("<"))).ToString();

                    
                    if (float.TryParse(param.Substring(param.IndexOf("<") + 1), out score))
                    {
                        result = float.Parse(a) < score;
                    }
                    else
                    {
                        result = float.Parse(a) <
                                 PlayerAttributes.Instance.GetAttribute(param.Substring(param.IndexOf("<") + 1));
                    }
                }
                else if (param.Contains("=="))
                {
                    a = PlayerAttributes.Instance.GetAttribute(param.Substring(0, param.IndexOf("=="))).ToString();

                    
                    if (float.TryParse(param.Substring(param.IndexOf("==") + 2), out score))
                    {
                        result = float.Parse(a) == score;
                    }
                    else
                    {
                        result = float.Parse(a) ==
                                 PlayerAttributes.Instance.GetAttribute(param.Substring(param.IndexOf("==") + 2));
                    }
                }
                else if (param.Contains("!="))
                {
                    a = PlayerAttributes.Instance.GetAttribute(param.Substring(0, param.IndexOf("!="))).ToString();


                    if (float.TryParse(param.Substring(param.IndexOf("!=") + 2), out score))
                    {
                        result = float.Parse(a) != score;
                    }
                    else
                    {
                        result = float.Parse(a) !=
                                 PlayerAttributes.Instance.GetAttribute(param.Substring(param.IndexOf("!=") + 2));
                    }
                }
                else if (param.Contains("="))
                {
                    a = PlayerAttributes.Instance.GetAttribute(param.Substring(0, param.IndexOf("="))).ToString();
                    
                    if (float.TryParse(param.Substring(param.IndexOf("=") + 1), out score))
                    {
                        result = float.Parse(a) == score;
                    }
                    else
                    {
                        result = float.Parse(a) ==
                                 PlayerAttributes.Instance.GetAttribute(param.Substring(param.IndexOf("=") + 1));
                    }
                }

                // Check if attribute is true
                else
                {
                    // With no operator, the attribute counts as true when nonzero.
                    a = PlayerAttributes.Instance.GetAttribute(param).ToString();

                    result = float.Parse(a) != 0;

                }

                if (result == check)
                {
                    // e.g. with gold at 7, "{gold>=5 Rich}" becomes "Rich" and "{!gold>=5 Poor}"
                    // vanishes.
                    string to_add =
                        inner_body.Substring(inner_body.Split(' ')[0].Length +
                                             1); // keep the text after the condition
                    input = input.Substring(0, in_brace) + to_add + input.Substring(out_brace + 1);

                    // pos stays at the start so braces inside the kept text are parsed on the next
                    // pass.
                    pos = in_brace;
                }
                else
                {
                    input = input.Substring(0, in_brace) + input.Substring(out_brace + 1);
                    pos = in_brace;
                }

                continue;
            }

            // With no space, the braces are replaced by the attribute's string value. pos jumps
            // past it so the inserted text is not parsed again.
            a = PlayerAttributes.Instance.GetAttributeString(param);


            input = input.Substring(0, in_brace) +
                    a +
                    input.Substring(out_brace + 1);
            pos = in_brace + a.Length;
        }
    }

    /// <summary>
    /// One effect tag: its name, the character range it covers in the stripped text, and the words
    /// after the name. end_index stays -1 until a closing tag is seen.
    /// </summary>
    public struct TagItem
    {
        public string type;
        public int start_index;
        public int end_index;
        public string[] parameters;

        public TagItem(string type, int start_index, int end_index, string[] parameters)
        {
            this.type = type;
            this.start_index = start_index;
            this.end_index = end_index;

            // A tag with no words after its name splits into a single empty string, which becomes
            // an empty array so callers see no parameters.
            if (parameters.Length == 1 && parameters[0] == string.Empty)
            {
                parameters = new string[0];
            }

            this.parameters = parameters;
        }
    }

    // angle brackets are for cutscene animation
    public void ParseAngleBrackets(string input)
    {
        // Marks the text as handled so Start does not parse it again.
        already_set = true;
        int pos = 0;

        List<TagItem> animation_list = new List<TagItem>();


        int timeout = 0;
        while (timeout++ < 100)
        {
            
            int first_bracket = -1;
            int last_bracket = -1;

            // Every "<" starts a tag, so TextMeshPro rich-text tags written in the input are also
            // removed here and recorded like any other tag.
            first_bracket = input.IndexOf("<", pos);

            if (first_bracket == -1)
            {
                break;
            }

            pos = first_bracket;
            last_bracket = input.IndexOf(">", pos);

            if (last_bracket == -1)
            {
                Debug.LogWarning("Warning: Couldn't find end bracket '>' when parsing: \"" + input +
                                 "\". Adding to end of string.");
                input += ">";
                last_bracket = input.IndexOf(">", pos);
            }

            // substring the enitre item inside the angle brackets
            string inner_body = input.Substring(first_bracket + 1, last_bracket - first_bracket - 1);

            // get animation type
            string animation_type = inner_body.Split(' ')[0];

            // get params
            string[] param_list = System.Text.RegularExpressions.Regex
                .Replace(inner_body.Substring(animation_type.Length).Trim(), @"\s+", " ").Split(' ');

            // check if it is an ending tag
            if (animation_type.StartsWith("/"))
            {
                // "</wave>" closes the most recent still-open "wave" tag, so tags of the same name
                // can nest.
                animation_type = animation_type.Substring(1);

                // find the latest open tag
                for (int i = animation_list.Count - 1; i >= 0; i--)
                {
                    if (animation_list[i].type == animation_type)
                    {
                        if (animation_list[i].end_index == -1)
                        {
                            // The closing tag's own position becomes the end. Earlier tags were
                            // already cut out, so both indices refer to the final displayed text;
                            // e.g. "<wave>hi</wave>!" yields "hi!" with wave covering 0 to 2.
                            animation_list[i] = new TagItem(animation_list[i].type, animation_list[i].start_index, first_bracket,
                                animation_list[i].parameters);

                            break;
                        }
                    }
                }
            }
            else
            {
                animation_list.Add(new TagItem(animation_type, first_bracket, -1, param_list));
            }


            // remove inner body
            input = input.Substring(0, first_bracket) + input.Substring(last_bracket + 1);
            // Resuming at the tag's old position checks the text that slid into its place.
            pos = first_bracket;
        }

        GetComponent<TextMeshPro>().text = input;
        // The mesh is rebuilt so textInfo describes the new text before effects are applied to its
        // characters.
        GetComponent<TextMeshPro>().ForceMeshUpdate();
        GetComponent<TextMeshPro>().textInfo.characterInfo.Initialize();
        
        foreach (TagItem animation in animation_list)
        {
            if (GetComponent<TextAnimator>() != null)
            {
                // Unclosed tags run to the end of the text. Without a TextAnimator, the tags are
                // dropped after being stripped.
                GetComponent<TextAnimator>().ApplyEffect(animation.type, animation.start_index,
                    animation.end_index == -1 ? input.Length : animation.end_index, animation.parameters);
            }
        }
    }
}
