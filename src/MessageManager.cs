/*
 * Runs a scrolling message log panel. AddMessage turns each MessageType (plain text, image, input
 * field or clickable option, parsed from text and macros in the MessageType constructor) into a
 * Message child stacked downward at -total_height. Update eases the panel's local y toward a
 * scroll position driven by the mouse wheel, dragging, auto-scroll and a stick-to-bottom target,
 * then redraws the scrollbar. Continue prompts gate output: while one is pending, new messages
 * wait in hidden_message_queue, and DoContinue releases them up to the next continue. total_height
 * tracks all_messages, so each add and removal shifts it by that message's height plus padding.
 */
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
/*
 * Publically accessible methods                    What they do
 * ---------------------------------------------------------------------------------------------------------------
 * AddMessage(string, start_colors)                 Instantiate message prefabs and control them
 * AddContinue(UnityAction)                         Add a "view more" option
 * DoContinue()                                     Run copntinue logic
 * RemoveAllContinues()                             Remove continues or stop current continues
 * HasContinue()                                    Check whether there's a curernt continue
 * ExportMessageState()/ImportMessageState(List)    Record messages to later recreate them in scene 2 (relic checker)
 *
 * Messages use some old code that differs from how it is used by EventChanger
 */
public class MessageManager : MonoBehaviour {
    public GameObject scrollbar_instance;
    public GameObject scrollbar_bubble_instance;
    public GameObject there_is_more_instance;
    public GameObject mask_top;
    public GameObject mask_bottom;
    public GameObject continue_button;
    public GameObject continue_button_2;
    public GameObject UI_message;
    public GameObject UI_input;

    /// <summary>
    /// Action run by DoContinue; set when a continue message reaches AddMessage, so it belongs to
    /// the continue currently on screen.
    /// </summary>
    private UnityAction event_on_continue;

    private List<Message> all_messages = new List<Message>();
    private List<Message> option_messages = new List<Message>();

    /// <summary>
    /// Count of continues added and not yet consumed; while above zero, AddMessage diverts ordinary
    /// messages into hidden_message_queue.
    /// </summary>
    private int continues = 0;

    public float panel_width;
    public float panel_height;
    /// <summary>
    /// Distance from this object's origin down to the bottom edge of the top mask, computed in
    /// RecalculateMessageSize; scroll limits and click bands are measured from it.
    /// </summary>
    private float padding_below_panel_separator;

    public float padding_between_messages = 0.05f;
    public float padding_between_options = 0.01f;

    /// <summary>
    /// Sum of every shown message's height plus its padding; dampened_total_height follows it
    /// gradually in Update so scroll limits and the scrollbar grow smoothly.
    /// </summary>
    public float total_height;
    public float dampened_total_height;

    /// <summary>
    /// While true, Update glides the panel toward where_to_stick; any manual scroll or ScrollTo
    /// clears it.
    /// </summary>
    bool stick_to_bottom = false;
    float where_to_stick = 0f;
    float dampened_where_to_stick = 0f;

    /// <summary>
    /// Reset to true every frame in Update, so only the first message added in a frame records
    /// where_to_stick, and a burst of messages scrolls to the top of the burst.
    /// </summary>
    bool is_first_new_message = true;

    /// <summary>
    /// Extra appear delay handed to each message added within one frame; it grows by 0.2 per
    /// message and returns to zero every frame, so messages from a single frame fade in staggered.
    /// </summary>
    float delay_time_accumulation = 0f;

    float scrolled_position = 0;

    bool is_hidden = false;

    public GameObject maskTop;
    public GameObject maskBottom;
    public float auto_scroll_amount = 0.2f;
    bool movedPreviously = false;
    private bool autoScroll = false;

    public List<string> upSounds;
    public string upDefault = "UI_Click";
    public List<string> downSounds;

    /// <summary>
    /// Messages and continues waiting behind a pending continue, in the order they were added;
    /// DoContinue drains it from the front.
    /// </summary>
    private List<MessageType> hidden_message_queue = new List<MessageType>();

    /// <summary>
    /// Set in Awake, so the last MessageManager to awake is the one other code reaches.
    /// </summary>
    public static MessageManager Instance;

    [Serializable]
    public struct  MessageType {
        public bool is_continue;
        public bool is_image;
        public bool is_input;
        public string text;
        public string o_text;
        public string image_path;
        public string highlight_path;
        public List<string> input_answers;
        public string input_attribute;
        public float preferred_x;
        public float preferred_y;
        public float delay;
        public Color? background_color;
        public bool is_option;
        public UnityAction onClick;
        public UnityAction onHoverEnter;
        public UnityAction onHoverExit;
        public Color? tint_color;
        public EventOption event_option_reference;

        /// <summary>
        /// Builds a message from text: a text macro key is swapped for its value first, then a
        /// whole-string "&lt;name:part:part&gt;" macro can turn the message into an image or an
        /// input field. An empty string becomes a continue marker rather than a visible message.
        /// </summary>
        public MessageType(string text, float delay = 0f, Color? background_color = null, bool is_option = false, UnityAction onClick = null, UnityAction onHoverEnter = null, UnityAction onHoverExit = null, Color? tint_color = null, EventOption event_option = null) {
            //Check if text requested is a text macro
            if (EventChanger.Instance != null && EventChanger.Instance.textMacros.ContainsKey(text)) {
                text = EventChanger.Instance.textMacros[text];
            }
            //By default don't assume any special options
            is_image = is_input = is_continue = false;
            highlight_path = string.Empty;
            image_path = string.Empty;
            preferred_x = 0;
            preferred_y = 0;

            this.text = text;
            this.o_text = text;
            input_answers = new List<string>();
            input_attribute = string.Empty;

            this.event_option_reference = event_option;

            //Check if the text has a macro (e.g. a special work)
            Match match = (new Regex(@"^(?:<\s*[^\s>:]+(?:\s*:\s*[^>:]+)+\s*>)$")).Match(text);
            if (match.Success) {
                //Special message
                text = text.Replace("<", string.Empty).Replace(">", string.Empty);
                // Splits on colons with any surrounding spaces; ExplicitCapture turns the
                // parenthesised separator group non-capturing, so the separators are left out of
                // the result. Example: "img:Icons/a : 2:1.5" gives ["img", "Icons/a", "2", "1.5"].
                string[] split = Regex.Split(text, @"(\s*:\s*)", RegexOptions.ExplicitCapture);
                switch (split[0]) {
                    case "img":
                        this.text = string.Empty;
                        this.is_image = true;
                        this.image_path = split[1];
                        // An img macro needs path, width and height parts; fewer parts make the
                        // indexing or float.Parse throw. A fifth part, if present, is the
                        // highlight sprite path.
                        this.preferred_x = float.Parse(split[2]);
                        this.preferred_y = float.Parse(split[3]);

                        if (split.Length >= 5) {
                            this.highlight_path = split[4];
                        }
                        break;
                    case "input":
                        this.text = string.Empty;
                        this.is_input = true;
                        this.input_attribute = split[1];
                        if (split.Length >= 3) {
                            // Answers are the third part split on commas, e.g.
                            // "<input:name:yes,no>" gives attribute "name" and answers ["yes",
                            // "no"]; with no third part the list stays empty.
                            this.input_answers = (new List<string>(split[2].Split(',')));
                        }
                        break;
                    default:
                        // Other macro names fall through to plain-text handling. this.text keeps
                        // the original bracketed string unless the message is an option, in which
                        // case the bracket-stripped text is centred.
                        if (text == string.Empty) {
                            this.is_continue = true;
                        }
                        if (is_option) {
                            this.text = "<center>" + text + "</center>";
                        }
                        break;
                }
            } else {
                if (text == string.Empty) {
                    this.is_continue = true;
                }
                if (is_option) {
                    this.text = "<center>" + text + "</center>";
                }
            }
            this.is_option = is_option;
            this.onClick = onClick;
            this.onHoverEnter = onHoverEnter;
            this.onHoverExit = onHoverExit;

            this.background_color = background_color;
            this.delay = delay;
            // A missing tint defaults to white, so tint_color is never null once constructed.
            tint_color = tint_color == null ? Color.white : tint_color;
            this.tint_color = tint_color;
        }
        /// <summary>
        /// Builds an image message directly from sprite paths and a preferred size, skipping text
        /// parsing; an empty image path marks it as a continue instead.
        /// </summary>
        public MessageType(string imagePath, string highlightPath, float preferred_x, float preferred_y, float delay = 0f, Color? background_color = null, bool is_option = false, UnityAction onClick = null, UnityAction onHoverEnter = null, UnityAction onHoverExit = null, Color? tint_color = null) {
            is_continue = false;
            is_image = true;
            is_input = false;
            if (imagePath == string.Empty) {
                is_continue = true;
            }
            text = string.Empty;
            o_text = string.Empty;
            this.delay = delay;
            this.background_color = background_color;
            this.is_option = is_option;
            input_answers = new List<string>();
            input_attribute = string.Empty;
            event_option_reference = null;
            this.onClick = onClick;
            this.onHoverEnter = onHoverEnter;
            this.onHoverExit = onHoverExit;

            tint_color = tint_color == null ? Color.white : tint_color;
            this.tint_color = tint_color;
            // This constructor stores the given preferred_x and preferred_y sizes.
            this.preferred_x = preferred_x;
            this.preferred_y = preferred_y;
            this.image_path = imagePath;
            this.highlight_path = highlightPath;
        }
    }

    [Serializable]
    public struct MessageState {
        public string text;
        public string tint_color;
        public string background_color;
    }

    private void Awake() {
        Instance = this;
    }

    void Start() {
        // Sizes must be measured from the masks before anything is added, since AddMessage and
        // Update rely on panel_height and padding_below_panel_separator.
        RecalculateMessageSize();

        // Hides both continue buttons instantly at start-up; AddMessage brings them back when a
        // continue arrives.
        continue_button.GetComponent<AnimationQueue>().ForceExit(0f);
        continue_button_2.GetComponent<AnimationQueue>().ForceExit(0f);
    }

    [ContextMenu("Recalculate Message Size")]
    public void RecalculateMessageSize() {
        // The panel's visible band lies between the lower edge of mask_top and the upper edge of
        // mask_bottom. Example: mask_top at y 0.5 with scale 1 gives padding 0 (edge at 0), and
        // mask_bottom at y -5 with scale 2 has its upper edge at -4, so panel_height is 4.
        padding_below_panel_separator = -mask_top.transform.localPosition.y + mask_top.transform.localScale.y * 0.5f;
        panel_height = Mathf.Abs(mask_top.transform.localPosition.y - mask_top.transform.localScale.y * 0.5f - (mask_bottom.transform.localPosition.y + mask_bottom.transform.localScale.y * 0.5f));
        // The box collider spans the visible band, hanging down from this object's origin, and
        // gives the wheel and drag input their hit area.
        GetComponent<BoxCollider>().size = new Vector3(panel_width, panel_height, 0f);
        GetComponent<BoxCollider>().center = new Vector3(0f, -panel_height / 2f, 0.1f);
        // The "there is more" indicator sits 0.5 below the upper edge of mask_bottom.
        there_is_more_instance.transform.localPosition = new Vector3(there_is_more_instance.transform.localPosition.x, mask_bottom.transform.localPosition.y + mask_bottom.transform.localScale.y * 0.5f - 0.5f, there_is_more_instance.transform.localPosition.z);
    }

    /// <summary>
    /// Adds a message by one of three routes. A continue shows both continue buttons and stores its
    /// onClick for DoContinue. A normal message arriving while a continue is pending is queued,
    /// unless it comes from the queue or ignore_continues is set. Otherwise the message is
    /// instantiated, wired to click and hover handlers, stacked under the previous ones and faded
    /// in.
    /// </summary>
    public void AddMessage(MessageType message_type, bool from_hidden_queue = false, bool ignore_placement = false, bool ignore_continues = false) {

        // Any new message re-arms auto-scroll; wheel, drag or reaching the bottom turns it off
        // again.
        autoScroll = true;

        if (message_type.is_continue) {
            //Show the continue buttons and remember what to do on continue
            if (!continue_button.GetComponent<AnimationQueue>().isEntered) {
                continue_button.GetComponent<AnimationQueue>().ForceEnter(1f);
            }
            if (!continue_button_2.GetComponent<AnimationQueue>().isEntered) {
                continue_button_2.GetComponent<AnimationQueue>().ForceEnter(1f);
            }
            if (continue_button.GetComponentInChildren<BoxCollider2D>(true)) { 
                continue_button.GetComponentInChildren<BoxCollider2D>(true).enabled = true;
            }
            if (continue_button_2.GetComponentInChildren<BoxCollider2D>(true)) { 
                continue_button_2.GetComponentInChildren<BoxCollider2D>(true).enabled = true;
            }
            this.event_on_continue = message_type.onClick;
        } else if (continues > 0 && !from_hidden_queue && !ignore_continues) {
            hidden_message_queue.Add(message_type);
        } else {
            //It's a normal message
            GameObject message_generated_obj = Instantiate(message_type.is_input ? UI_input : UI_message, Vector3.zero, Quaternion.identity);
            Message message = message_generated_obj.GetComponent<Message>();
            message.SetOriginalText(message_type.o_text);
            message.SetColors(message_type.background_color, message_type.tint_color);
            message.transform.parent = this.transform;
            message.transform.localPosition = new Vector3(0f, -total_height, -0.1f);
            float font_size;
            if (message_type.is_input) {
                // Input fields use a fixed font size of 6; other text follows the player's font
                // size setting.
                font_size = 6f;
            } else {
                font_size = SettingsManager.Instance.fontSize;
            }
            // The background sprite is shown only for input fields.
            message.background_object.GetComponent<SpriteRenderer>().enabled = message_type.is_input;
            message.event_option = message_type.event_option_reference;
            message.messageType = message_type;
            if (message_type.is_image) {
                message.image_object.GetComponent<SpriteRenderer>().enabled = true;
                Sprite sprite = Resources.Load<Sprite>(message_type.image_path);
                Sprite highlight = Resources.Load<Sprite>(message_type.highlight_path);
                // Image messages carry no text; the sprite is applied only if Resources finds it,
                // so a wrong path leaves an empty message that still takes up its height.
                message.SetText(string.Empty, -1f);
                if (sprite != null) {
                    message.SetImage(sprite, highlight, message_type.preferred_x, message_type.preferred_y);
                }
            } else {
                message.SetText(message_type.text, font_size);
            }

            message.visuals_container_object.GetComponent<UIMessageFade>().SetColor(message_type.background_color);
            message.visuals_container_object.GetComponent<UIMessageFade>().SetTextColor(message_type.tint_color);

            if (message_type.is_input) {
                message.GetComponent<UI_Button>().OnClick.AddListener(() => {
                });
            } else {
                message.GetComponent<UI_Button>().OnDown.AddListener(() => {
                    // The press sound plays only for messages that have a click action, so plain
                    // log lines stay silent.
                    if ((message_type.onClick != null) && downSounds.Count > 0) {
                        foreach (string s in downSounds) {
                            FXManager.Instance.StartEffect("Audio/" + s, s,string.Empty);
                        }
                    }
                });

                message.GetComponent<UI_Button>().OnClick.AddListener(() => {
                    // Clicks are ignored unless the pointer is inside the visible band below the
                    // top mask and above the bottom mask. This stops messages scrolled behind a
                    // mask from reacting.
                    float oy = Camera.main.ScreenToWorldPoint(Input.mousePosition).y;
                    if (oy > transform.parent.position.y - padding_below_panel_separator) {
                        return;
                    } else if (oy < transform.parent.position.y - padding_below_panel_separator - panel_height) {
                        return;
                    }
                    
                    if (message_type.onClick != null) {
                        // Plays every configured release sound, or upDefault with a warning if the
                        // list is empty, before running the click action.
                        if (upSounds.Count > 0) {
                            foreach (string s in upSounds) {
                                FXManager.Instance.StartEffect("Audio/" + s, s,string.Empty);
                            }
                        } else {
                            Debug.LogWarning("upSounds not set in MessageManager, defaulting to " + upDefault);
                            FXManager.Instance.StartEffect("Audio/" + upDefault, upDefault,string.Empty);
                        }
                        message_type.onClick.Invoke();
                    }
                });
            }

            // Hover highlighting applies only to options: it needs the pointer inside the visible
            // band and the message not mid-animation. The highlight shows only when the option has
            // a hover or click action.
            message.GetComponent<UI_Button>().OnHoverEnter.AddListener(() => {
                float oy = Camera.main.ScreenToWorldPoint(Input.mousePosition).y;
                if (oy > transform.parent.position.y - padding_below_panel_separator) {
                    return;
                } else if (oy < transform.parent.position.y - padding_below_panel_separator - panel_height) {
                    return;
                }
                
                if (!message_type.is_option) {
                    return;
                }
                if (message.GetComponentInChildren<AnimationQueue>().isMoving) {
                    return;
                }
                if (message_type.onHoverEnter != null) {
                    message_type.onHoverEnter.Invoke();
                }
                if (message_type.onHoverEnter != null || message_type.onClick != null) {
                    message.HoverEnter();
                }
            });

            // Unlike hover enter, exit does not check the pointer's position, so a highlight is
            // always cleared when the pointer leaves an option.
            message.GetComponent<UI_Button>().OnHoverExit.AddListener(() => {
                if (!message_type.is_option) {
                    return;
                }
                if (message_type.onHoverExit != null) {
                    message_type.onHoverExit.Invoke();
                }
                if (message_type.onHoverExit != null || message_type.onClick != null) {
                    message.HoverExit();
                }
            });

            //This will make the message panel stick to the bottom so that new messages are visible
            stick_to_bottom = true;

            // where_to_stick takes the stack height before the first message of this frame, so the
            // panel scrolls to show the top of the new batch. ignore_placement leaves the target
            // alone.
            if (is_first_new_message && !ignore_placement) {
                where_to_stick = total_height;
                is_first_new_message = false;
            }

            if (message_type.is_option) {
                // Options are packed tighter than messages. Example: a 0.3-high option adds 0.31
                // to total_height, while a 0.3-high message adds 0.35.
                total_height += message.height + padding_between_options;
            } else {
                total_height += message.height + padding_between_messages;
            }

            // Fades in the indicator once the new content below the stick target is taller than
            // the band plus a 0.37 margin.
            if (total_height - where_to_stick > panel_height + 0.37f) {
                there_is_more_instance.GetComponent<AdditionalTextIndicatorEffect>().FadeIn();
            }

            // Every message starts invisible. It is entered only while the panel is shown, after
            // its own delay plus the frame's stagger; hidden panels leave it for ShowMessages.
            message.visuals_container_object.GetComponent<AnimationQueue>().ForceExit(0f);

            if (!is_hidden) {
                message.visuals_container_object.GetComponent<AnimationQueue>().Delay(message_type.delay + delay_time_accumulation);
                message.visuals_container_object.GetComponent<AnimationQueue>().ForceEnter(0.5f);
            }

            // Example: three messages added in one frame with zero delay enter after 0, 0.2 and
            // 0.4 seconds.
            delay_time_accumulation += 0.2f;

            all_messages.Add(message);
            if (message_type.is_option) {
                option_messages.Add(message);
            }

            // Colliders are refreshed straight away so the new message's hit area matches the
            // visible band before the next frame.
            UpdateColliders();
        }
    }

    /// <summary>
    /// Re-staggers only messages still waiting to appear, clearing their queued delays and starting
    /// again from zero in 0.2 steps. Messages already shown or animating are left alone, and
    /// nothing happens while the panel is hidden.
    /// </summary>
    public void RemoveDelay() {
        if (is_hidden) {
            return;
        }
        delay_time_accumulation = 0f;
        AnimationQueue queue;
        foreach (Message message in all_messages) {
            queue = message.visuals_container_object.GetComponent<AnimationQueue>();
            if (!queue.isMoving && !queue.isEnteredVisually) {
                queue.ClearQueue();
                queue.Delay(delay_time_accumulation);
                queue.Enter(0.5f);
                delay_time_accumulation += 0.2f;
            }
        }
    }

    /// <summary>
    /// Removes all messages, or only options. Removed options fade out and destroy themselves when
    /// their exit animation ends, while a full clear destroys messages immediately. In both cases
    /// total_height is reduced by each message's height plus the padding it was added with.
    /// </summary>
    public void RemoveMessages(bool only_remove_options = false) {
        if (only_remove_options) {
            // The update step leaves i at 0, so each pass takes the current first option and
            // removes it, repeating until the list is empty.
            for(int i = 0; i < option_messages.Count; i--, i++) {
                Message message = option_messages[i];
                total_height -= message.height + padding_between_options;
                all_messages.Remove(message);
                option_messages.RemoveAt(i);
                // Destruction waits for the exit animation, and the click listeners go at once so
                // a fading option cannot be chosen.
                message.visuals_container_object.GetComponent<AnimationQueue>().on_exit.AddListener(()=>{Destroy(message.gameObject);});
                message.visuals_container_object.GetComponent<AnimationQueue>().ForceExit(0.5f);
                message.GetComponent<UI_Button>().OnClick.RemoveAllListeners();
            }
        } else {
            // Same idiom: i stays 0 and each pass removes the head of all_messages until it is
            // empty.
            for(int i = 0; i < all_messages.Count; i--, i++) {
                Message message = all_messages[i];
                if (option_messages.Contains(message)) {
                    total_height -= message.height + padding_between_options;
                } else {
                    total_height -= message.height + padding_between_messages;
                }
                all_messages.RemoveAt(i);
                option_messages.Remove(message);
                Destroy(message.gameObject);
            }
        }
    }
    
    /// <summary>
    /// Fades out and destroys the newest message and takes its height back off total_height. The
    /// list must not be empty, or index -1 throws.
    /// </summary>
    public void RemoveLastMessage() {
        int i = all_messages.Count - 1;
        Message message = all_messages[i];
        if (option_messages.Contains(message)) {
            total_height -= message.height + padding_between_options;
        } else {
            total_height -= message.height + padding_between_messages;
        }
        all_messages.RemoveAt(i);
        option_messages.Remove(message);
        message.visuals_container_object.GetComponent<AnimationQueue>().on_exit.AddListener(()=>{Destroy(message.gameObject);});
        message.visuals_container_object.GetComponent<AnimationQueue>().ForceExit(0.5f);
        message.GetComponent<UI_Button>().OnClick.RemoveAllListeners();
    }

    /// <summary>
    /// Registers a continue. The first one shows the buttons at once; later ones are queued behind
    /// any messages already waiting, so each is reached in order by successive DoContinue calls.
    /// </summary>
    public void AddContinue(UnityAction on_continue = null) {
        if (continues == 0) {
            AddMessage(new MessageType(string.Empty, 0, null, false, on_continue), false, false,false);
        } else {
            hidden_message_queue.Add(new MessageType(string.Empty, 0, null, false, on_continue));
        }
        continues++;
    }

    /// <summary>
    /// Runs the current continue action, then releases queued items until it reaches the next
    /// continue. Example: AddContinue(a), AddMessage(x), AddContinue(b), AddMessage(y) leaves the
    /// queue as [x, continue b, y]. The first DoContinue runs a, shows x, sets b as the action and
    /// stops. The second runs b, shows y and, finding the queue empty, hides the buttons.
    /// </summary>
    public void DoContinue() {
        if (event_on_continue != null) {
            event_on_continue.Invoke();
        }
        continues--;
        // The update step keeps i at 0, so each pass handles the queue head and removes it with
        // RemoveAt(0). A queued continue is shown through AddMessage with from_hidden_queue set,
        // and it ends the pass early.
        for (int i = 0; i < hidden_message_queue.Count; ++i, i--) {
            AddMessage(hidden_message_queue[i], true, false, false);
            if (hidden_message_queue[i].is_continue) {
                hidden_message_queue.RemoveAt(0);
                if (!continue_button.GetComponent<AnimationQueue>().isEntered) {
                    continue_button.GetComponent<AnimationQueue>().ForceEnter(1f);
                }
                if (!continue_button_2.GetComponent<AnimationQueue>().isEntered) {
                    continue_button_2.GetComponent<AnimationQueue>().ForceEnter(1f);
                }
                if (continue_button.GetComponentInChildren<BoxCollider2D>(true)) {
                    continue_button.GetComponentInChildren<BoxCollider2D>(true).enabled = true;
                }
                if (continue_button_2.GetComponentInChildren<BoxCollider2D>(true)) {
                    continue_button_2.GetComponentInChildren<BoxCollider2D>(true).enabled = true;
                }
                // Returning here skips the ActivateOption call and leaves the buttons on screen
                // for the continue just shown.
                return;
            } else {
                hidden_message_queue.RemoveAt(0);
            }
        }
        // Reached only once the queue is empty; the EventChanger "Continue" option is switched off
        // and the buttons hide when no continues remain.
        EventChanger.Instance.ActivateOption("Continue", false);
        if (continues <= 0) {
            if (continue_button.GetComponent<AnimationQueue>().isEntered) {
                continue_button.GetComponent<AnimationQueue>().ForceExit(1f);
            }
            if (continue_button_2.GetComponent<AnimationQueue>().isEntered) {
                continue_button_2.GetComponent<AnimationQueue>().ForceExit(1f);
            }
            if (continue_button.GetComponentInChildren<BoxCollider2D>(true)) {
                continue_button.GetComponentInChildren<BoxCollider2D>(true).enabled = false;
            }
            if (continue_button_2.GetComponentInChildren<BoxCollider2D>(true)) {
                continue_button_2.GetComponentInChildren<BoxCollider2D>(true).enabled = false;
            }
        }
    }

    public bool HasContinue() {
        return continues > 0;
    }

    /// <summary>
    /// Drops every queued message and continue, resets the count and hides both buttons, so later
    /// messages go straight to AddMessage's normal path.
    /// </summary>
    public void RemoveAllContinues() {
        hidden_message_queue = new List<MessageType>();
        continues = 0;
        if (continue_button.GetComponent<AnimationQueue>().isEntered) {
            continue_button.GetComponent<AnimationQueue>().ForceExit(1f);
        }
        if (continue_button_2.GetComponent<AnimationQueue>().isEntered) {
            continue_button_2.GetComponent<AnimationQueue>().ForceExit(1f);
        }
        if (continue_button.GetComponentInChildren<BoxCollider2D>(true)) {
            continue_button.GetComponentInChildren<BoxCollider2D>(true).enabled = false;
        }
        if (continue_button_2.GetComponentInChildren<BoxCollider2D>(true)) {
            continue_button_2.GetComponentInChildren<BoxCollider2D>(true).enabled = false;
        }
    }

    /// <summary>
    /// Sets the scroll position from a drag. Past either limit the result is pulled 90% of the way
    /// back, giving a slight overshoot. Example: with upper limit m = 2, a request of 3 becomes 3 +
    /// (2 - 3) * 0.9 = 2.1. It also ends auto-scroll and stick-to-bottom.
    /// </summary>
    public void ScrollTo(float y) {
        autoScroll = false;
        scrolled_position = y;

        //The minimum and the maximum values that you can scroll the window to
        float m = -padding_below_panel_separator + dampened_total_height - panel_height;
        float b = -padding_below_panel_separator;

        if (total_height > panel_height) {
            //However if the messages don't fit in the screen, limit movement within a range
            if (scrolled_position > m) {
                scrolled_position += (- padding_below_panel_separator + dampened_total_height - panel_height - scrolled_position) * 0.9f;
            }
            if (scrolled_position < b) {
                scrolled_position += (- padding_below_panel_separator - scrolled_position) * 0.9f;
            }
        } else {
            //Snap the positioning of the window to the top because the scroll window is too small
            scrolled_position += (- padding_below_panel_separator - scrolled_position) * 0.9f;
        }
        stick_to_bottom = false;
    }

    void Update() {

        // Eases toward total_height by a twentieth of the gap each frame. Example: total 10 from 0
        // gives 0.5, then 0.975, and so on.
        dampened_total_height += (total_height - dampened_total_height) / 20f;

        //The minimum and the maximum values that you can scroll the window to
        float m = -padding_below_panel_separator + dampened_total_height - panel_height;
        float b = -padding_below_panel_separator;

        Bounds bounds = GetComponent<BoxCollider>().bounds;
        // Only x and y of the pointer are tested; z is taken from the collider's own centre so
        // depth never excludes it.
        if (bounds.Contains(new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y, GetComponent<BoxCollider>().bounds.center.z))) {

            //First off, if the cursor isn't over the messages, don't scroll it with the mouse wheel
            //Scroll logic
            float mouse_wheel = Input.GetAxis("Mouse ScrollWheel");
            if (Mathf.Abs(mouse_wheel) > 0.01f) {
                // A wheel step moves the content by 1.4 times the axis value, hard-clamped between
                // the top limit b and the bottom limit m. Example: axis 0.1 lowers
                // scrolled_position by 0.14.
                scrolled_position = Mathf.Max(b, Mathf.Min(m, scrolled_position - mouse_wheel * 1.4f));
                stick_to_bottom = false;
                autoScroll = false;
            }
        }

        if (autoScroll) {
            if (!startcountdown) {
                // Auto-scroll waits until the stick glide has settled within 0.009 of its target,
                // then counts down one second before creeping.
                if (stick_to_bottom && Mathf.Abs(scrolled_position + padding_below_panel_separator - where_to_stick) < 0.009f) {
                    this.startcountdown = true;
                    scrollcountdown = 1f;
                }
            } 
            
            if (startcountdown) {
                if (scrollcountdown <= 0) { 
                    // After the countdown the content creeps by auto_scroll_amount world units per
                    // second, which also ends stick-to-bottom.
                    scrolled_position += auto_scroll_amount * Time.deltaTime;
                    stick_to_bottom = false;
                } else {
                    scrollcountdown -= Time.deltaTime;
                }
            }
        } else {
            // Without auto-scroll, the countdown is disarmed so it starts fresh the next time a
            // message arrives.
            startcountdown = false;
            scrollcountdown = 0f;
        }
        //Main scroll logic

        if (total_height > panel_height || stick_to_bottom) {
            if (stick_to_bottom) {
                // The stick target is approached a twentieth of the way each frame. When not
                // sticking, the eased value is synced to the current position so the next glide
                // starts from where the user left it.
                dampened_where_to_stick += (where_to_stick - dampened_where_to_stick) / 20f;
                scrolled_position = -padding_below_panel_separator + dampened_where_to_stick;
            } else {
                dampened_where_to_stick = scrolled_position;
            }

            if (scrolled_position > m) {
                // Soft limits: each frame a position past either end is pulled a tenth of the way
                // back.
                scrolled_position += (- padding_below_panel_separator + dampened_total_height - panel_height - scrolled_position) * 0.1f;
            }
            if (scrolled_position < b) {
                scrolled_position += (- padding_below_panel_separator - scrolled_position) * 0.1f;
            }

            if (stick_to_bottom) {
                // While sticking, the position is hard-clamped so the glide never overshoots the
                // eased content height.
                scrolled_position = Mathf.Max(-padding_below_panel_separator, Mathf.Min(-padding_below_panel_separator + dampened_total_height - panel_height, scrolled_position));
            }
        } else {
            //Snap the positioning of the window to the top because the scroll window is too small
            scrolled_position += (- padding_below_panel_separator - scrolled_position) * 0.1f;
        }

        //Actually move the window
        Vector3 oldPos = transform.localPosition;
        // Only local y moves; x and z keep the values set in the scene.
        transform.localPosition = new Vector3(transform.localPosition.x, scrolled_position, transform.localPosition.z);

        UpdateColliders();

        //No point in doing this twice
        is_first_new_message = true;
        // Together with the flag above, this closes the frame's batch: messages added next frame
        // start a new stick target and stagger from zero.
        delay_time_accumulation = 0f;

        ResetScrollBar();

        //Remove "there is more" indicator
        if (scrolled_position > -padding_below_panel_separator + total_height - panel_height - 0.05f) {
            there_is_more_instance.GetComponent<AdditionalTextIndicatorEffect>().FadeOut();
            autoScroll = false;
        }
    }

    /// <summary>
    /// World-space edges of the visible band, refreshed by UpdateColliders before each message's
    /// updateIntersectedCollider runs.
    /// </summary>
    public float y_top;
    public float y_bottom;

    void UpdateColliders() {
        //Things outside this range don't need their collider to work
        y_top = mask_top.transform.position.y - mask_top.transform.localScale.y / 2f;
        y_bottom = mask_bottom.transform.position.y + mask_bottom.transform.localScale.y / 2f;
        foreach (Message message in all_messages) {
            message.updateIntersectedCollider();
        }
    }

    [ContextMenu("Hide messages")]
    public void HideMessages() {
        if (is_hidden) {
            return;
        }
        this.is_hidden = true;
        for (int i = 0; i < this.all_messages.Count; ++i) {
            all_messages[i].GetComponent<Message>().visuals_container_object.GetComponent<AnimationQueue>().ForceExit(0.7f);
            all_messages[i].GetComponent<BoxCollider2D>().enabled = false;
        }
        scrollbar_instance.GetComponent<UI_Element>().Activate(false);
        UpdateColliders();
    }

    [ContextMenu("Show messages")]
    public void ShowMessages() {
        if (!is_hidden) {
            return;
        }
        this.is_hidden = false;
        for (int i = 0; i < all_messages.Count; ++i) {
            all_messages[i].GetComponent<Message>().visuals_container_object.GetComponent<AnimationQueue>().ForceEnter(0.7f);
            all_messages[i].GetComponent<BoxCollider2D>().enabled = true;
        }
        scrollbar_instance.GetComponent<UI_Element>().Activate(true);
        UpdateColliders();
    }

    float position_offset;
    float mouse_offset;
    bool is_dragging = false;

    //Handled by BoxCollider only
    public void OnMouseDown() {
        float mouse_y = Camera.main.ScreenToWorldPoint(Input.mousePosition).y;
        mouse_offset = mouse_y;
        position_offset = transform.localPosition.y;
        is_dragging = false;
    }

    //Handled by BoxCollider only
    public void OnMouseDrag() {
        // A drag must move more than 0.1 world units before it scrolls, so small movements during
        // a click do not move the panel. After that, the panel follows the pointer: press-time y
        // plus pointer travel.
        if (is_hidden) {
            return;
        }
        float mouse_y = Camera.main.ScreenToWorldPoint(Input.mousePosition).y;
        if (Mathf.Abs(mouse_offset - mouse_y) > 0.1f || is_dragging) {
            this.ScrollTo(position_offset + (mouse_y - mouse_offset));
            is_dragging = true;
            autoScroll = false;
        }
    }

    private bool startcountdown = false;
    private float scrollcountdown = 0f;

    /// <summary>
    /// Sizes and places the scrollbar bubble, and returns early while dampened_total_height is 0,
    /// since it would be a divisor. Example: sprite height 4, panel 3, content 6 gives bubble
    /// height 4 * 0.5 = 2. A scroll fraction of 0.5 places it at -(4 - 2) * 0.5 = -1.
    /// </summary>
    void ResetScrollBar() {
        if (dampened_total_height == 0) {
            return;
        }
        // Dividing by the local scale gives the sprite's height before scaling, matching the local
        // units used for the bubble.
        float real_height = scrollbar_instance.GetComponent<SpriteRenderer>().bounds.size.y / scrollbar_instance.transform.localScale.y;

        float height = real_height * Mathf.Min(1f, Mathf.Abs(panel_height / dampened_total_height));
        float offset = (transform.localPosition.y + padding_below_panel_separator) / (dampened_total_height - panel_height);
        offset = -(real_height - height) * Mathf.Max(0f, Mathf.Min(1f, offset));

        scrollbar_bubble_instance.GetComponent<SpriteRenderer>().size = new Vector2(scrollbar_bubble_instance.GetComponent<SpriteRenderer>().size.x, height);
        scrollbar_bubble_instance.GetComponent<BoxCollider2D>().size = new Vector2(scrollbar_bubble_instance.GetComponent<BoxCollider2D>().size.x, height);
        scrollbar_bubble_instance.GetComponent<BoxCollider2D>().offset = new Vector2(scrollbar_bubble_instance.GetComponent<BoxCollider2D>().offset.x, -height / 2);
        scrollbar_bubble_instance.transform.localPosition = new Vector3(scrollbar_bubble_instance.transform.localPosition.x, offset, scrollbar_bubble_instance.transform.localPosition.z);
        // Moves the box collider opposite to the panel's scroll, so the hit area stays over the
        // visible band while the content moves.
        GetComponent<BoxCollider>().center = new Vector3(GetComponent<BoxCollider>().center.x, - panel_height / 2f - transform.localPosition.y, GetComponent<BoxCollider>().center.z);
    }


    /// <summary>
    /// Snapshots each shown message in display order; queued messages and continues are not
    /// included.
    /// </summary>
    public List<MessageManager.MessageState> ExportMessageState() {
        List<MessageManager.MessageState> state = new List<MessageManager.MessageState>();
        foreach (Message message in all_messages) {
            state.Add(message.GetMessageState());
        }
        return state;
    }

    /// <summary>
    /// Snapshot kept by RecordState for ImportSampleState; it is null until RecordState has run,
    /// and importing null would fail in the foreach.
    /// </summary>
    List<MessageManager.MessageState> state = null;

    /// <summary>
    /// Rebuilds the log from snapshots: existing messages are destroyed at once and continues
    /// cleared, then each entry is re-added as plain text with its colours. Resetting the stagger
    /// before each add makes every restored message appear without delay. Restored messages carry
    /// no click or hover actions.
    /// </summary>
    public void ImportMessageState(List<MessageManager.MessageState> state) {
        //Destroy messages and reset counters
        RemoveMessages();
        RemoveAllContinues();
        foreach (MessageState message_state in state) {
            delay_time_accumulation = 0f;
            AddMessage(new MessageType(message_state.text, 0f, TextAnimator.textToColor(message_state.background_color), false, null, null, null, TextAnimator.textToColor(message_state.tint_color)));
        }

        is_first_new_message = true;
        delay_time_accumulation = 0f;
        // Redraws the scrollbar at once instead of waiting for the next Update.
        ResetScrollBar();
    }

    [ContextMenu("Use Sample State")]
    public void ImportSampleState() {
        ImportMessageState(state);
    }

    [ContextMenu("Record State")]
    public void RecordState() {
        // Captures the current messages so the "Use Sample State" menu item can restore them.
        state = ExportMessageState();
    }
}
