/*
 * Shows a panel of clickable options when this object is clicked, but only once the tutorial
 * counter is 0. AddOption instantiates a message prefab per option, stacks it below earlier ones
 * using total_height, and staggers its entry animation through delay_time_accumulation.
 * ClearListOfOptions either destroys the options outright or plays their exit animations with
 * shrinking delays, and each message destroys itself when its exit ends. Start hides the tail
 * children and makes their exit clear the options at once.
 */
using UnityEngine.Events;
using UnityEngine;

public class DragonTailUI : MonoBehaviour {
    public GameObject dragon_tail_ui;
    public GameObject dragon_tail_panel;
    bool active = false;
    public static DragonTailUI Instance;
    public float padding_between_messages = 0.1f;

    float total_height = 0;
    float delay_time_accumulation = 0;

    void Awake() {
        // Each Awake overwrites Instance, so the last one loaded is the one other scripts reach.
        Instance = this;
    }

    // Start is called before the first frame update
    void Start() {
        active = false;
        foreach (Transform t in dragon_tail_ui.transform) {
            t.gameObject.SetActive(false);
            GameObject GameObjectCache = t.gameObject;
            if (t.GetComponent<AnimationQueue>()) {
                t.GetComponent<AnimationQueue>().on_exit.AddListener(
                delegate {
                    // When a tail child finishes exiting, all options are destroyed immediately,
                    // then the child is hidden.
                    ClearListOfOptions(true);
                    GameObjectCache.SetActive(false);
                }
            ); // this is an animation queue specific utility method that ensures the object is deactivated after the exit animation completes (otherwise, it disappears instantly)
            }
        }
    }

    public void ClearListOfOptions(bool instantly = false) {
        if(instantly) {
            foreach(Transform t in dragon_tail_panel.transform) {
                Destroy(t.gameObject);
            }
        } else {
            // Exit delays run in reverse of entry. After three options the accumulation is 0.6,
            // halved to 0.3, and the messages get 0.2, 0.1 and 0.0, because each subtraction
            // happens before the value is passed.
            delay_time_accumulation *= 0.5f;
            foreach(Message m in dragon_tail_panel.GetComponentsInChildren(typeof(Message))) {
                m.visuals_container_object.GetComponent<AnimationQueue>().Delay(delay_time_accumulation -= 0.1f);
                m.visuals_container_object.GetComponent<AnimationQueue>().ForceExit(0.5f);
            }
        }
    }

    void OnMouseUpAsButton() {
        if (PlayerAttributes.Instance.GetAttribute("TUTORIAL") != 0 ) {
            return;
        }
        foreach (Transform t in dragon_tail_ui.transform) {
            if (t.GetComponent<AnimationQueue>() && t.GetComponent<AnimationQueue>().isMoving) {
                return;
            }
        }
        if (!active) {
            foreach (Transform t in dragon_tail_ui.transform) {
                t.gameObject.SetActive(true);
                if(t.GetComponent<AnimationQueue>()) {
                    t.GetComponent<AnimationQueue>().ForceEnter(0.5f);
                }
            }
            active = true;
        } else {
            // Closing only animates the options out and clears the flag.
            ExitTail();
        }
    }

    public void ExitTail() {
        ClearListOfOptions();
        active = false;
    }

    void AddOption(string text, UnityAction action) {
        text = "<center>" + text + "</center>";
        GameObject message = (GameObject)Instantiate(Resources.Load("UI/UI_Message"), Vector3.zero, Quaternion.identity);
        message.transform.parent = dragon_tail_panel.transform;
        // Places the option below the panel top by a 0.2 margin plus the height of options already
        // added, slightly in front on z.
        message.transform.localPosition = new Vector3(0, dragon_tail_panel.GetComponent<SpriteRenderer>().size.y / 2 - 0.2f - total_height, -0.1f);
        message.GetComponent<Message>().SetText(text);
        message.GetComponent<Message>().visuals_container_object.GetComponent<UIMessageFade>().SetColor(Color.white);
        message.GetComponent<Message>().GetComponent<UI_Button>().OnClick.AddListener(
            delegate {
                action();
            }
        );
        foreach(Transform t in message.GetComponentsInChildren(typeof(Transform))) {
            t.gameObject.layer = LayerMask.NameToLayer("AboveScrollPanel");
        }
        // Snapping to the exited state with zero duration lets the delayed enter animate in from
        // hidden: the first option waits 0.1 s, the second 0.3 s, the third 0.5 s.
        message.GetComponent<Message>().visuals_container_object.GetComponent<AnimationQueue>().ForceExit(0f);
        message.GetComponent<Message>().visuals_container_object.GetComponent<AnimationQueue>().Delay(0.1f + delay_time_accumulation);
        message.GetComponent<Message>().visuals_container_object.GetComponent<AnimationQueue>().ForceEnter(0.5f);
        message.GetComponent<Message>().visuals_container_object.GetComponent<AnimationQueue>().on_exit.AddListener(
            delegate {
                Destroy(message);
            }
        );
        // Both accumulators persist across calls, which is what spaces and staggers later options.
        delay_time_accumulation += 0.2f;
        total_height += message.GetComponent<Message>().height + padding_between_messages;
    }
}
