// The console host: does what the Unity player does for the game's one scene. It builds the scene
// (Scene.cs), runs the player loop at a fixed step, takes the typed commands and prints the screen
// as text. No game rule lives here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

public class GameHost
{
    public const string SceneName = "Main";
    List<GameObject> clickables = new List<GameObject>();

    public void Start()
    {
        EngineHost.Reset();
        EngineHost.sceneBuilders[SceneName] = Scene.Build;
        Scene.RegisterPrefabs();
        EngineHost.LoadScene(SceneName);
        Settle();
    }

    public bool Quit { get { return EngineHost.quitRequested; } }

    /// <summary>Runs the loop until the screen stays the same for a second with no transition or animation, or 10 s of game time.</summary>
    public void Settle()
    {
        string last = Screen();
        float stableSince = Time.time, start = Time.time;
        while (Time.time - start < 10f && !EngineHost.quitRequested)
        {
            EngineHost.Step();
            string now = Screen();
            // A transition holds the click blocker up until it is done; an animation plays until its last event.
            if (now != last || Scene.clickBlocker.activeSelf || EngineHost.AnimationsPlaying()) { last = now; stableSince = Time.time; }
            else if (Time.time - stableSince >= 1f) break;
        }
    }

    public void Wait(float seconds)
    {
        float start = Time.time;
        while (Time.time - start < seconds && !EngineHost.quitRequested) EngineHost.Step();
    }

    static bool Clickable(GameObject go)
    {
        bool collider = go.GetComponents<Collider>().Any(c => c.enabled) || go.GetComponents<Collider2D>().Any(c => c.enabled);
        return collider && EngineHost.AnswersMouse(go);
    }

    /// <summary>A text as it reads on screen: rich-text tags are drawn, not shown.</summary>
    static string Plain(string text) { return Regex.Replace(text, "<[^>]*>", "").Trim(); }

    /// <summary>A text that draws something: enabled, not faded out, not empty.</summary>
    static bool Visible(TMP_Text text) { return text.enabled && text.color.a > 0.01f && Plain(text.text) != ""; }

    /// <summary>The first text in the object's own part of the hierarchy, not inside another clickable.</summary>
    static string TextOf(GameObject go)
    {
        foreach (TMP_Text text in go.GetComponents<TMP_Text>())
            if (Visible(text)) return Plain(text.text);
        foreach (Transform child in go.transform)
        {
            if (!child.gameObject.activeInHierarchy || Clickable(child.gameObject)) continue;
            string text = TextOf(child.gameObject);
            if (text != "") return text;
        }
        return "";
    }

    /// <summary>The screen as text: every active text in hierarchy order, then the clickables numbered.</summary>
    public string Screen()
    {
        StringBuilder sb = new StringBuilder();
        List<GameObject> active = EngineHost.SceneObjects().Where(go => go.activeInHierarchy).ToList();
        foreach (GameObject go in active)
            foreach (TMP_Text text in go.GetComponents<TMP_Text>())
                if (Visible(text)) sb.AppendLine(Plain(text.text));
        clickables = active.Where(Clickable).ToList();
        sb.AppendLine("----");
        for (int i = 0; i < clickables.Count; i++)
            sb.AppendLine("[" + (i + 1) + "] " + clickables[i].name + (TextOf(clickables[i]) != "" ? ": " + TextOf(clickables[i]) : ""));
        return sb.ToString();
    }

    /// <summary>The editor's context menu: "OBJECT ITEM" runs the [ContextMenu("ITEM")] method of a component on the object named OBJECT.</summary>
    static bool RunMenuItem(string arg)
    {
        for (int split = arg.IndexOf(' '); split > 0; split = arg.IndexOf(' ', split + 1))
        {
            string name = arg.Substring(0, split), item = arg.Substring(split + 1).Trim();
            foreach (GameObject go in EngineHost.SceneObjects().Where(o => o.name == name).ToList())
                foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
                    foreach (System.Reflection.MethodInfo method in script.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                        if (method.GetCustomAttributes(typeof(ContextMenu), true).Cast<ContextMenu>().Any(m => m.menuItem == item))
                        {
                            try { method.Invoke(script, null); }
                            catch (System.Reflection.TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); }
                            return true;
                        }
        }
        return false;
    }

    /// <summary>Carries out one typed command; false when it is not understood.</summary>
    public bool Command(string line)
    {
        line = line.Trim();
        int number;
        string[] parts = line.Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        if (int.TryParse(line, out number))
        {
            Screen();
            if (number < 1 || number > clickables.Count) return false;
            EngineHost.Click(clickables[number - 1]);
            Settle();
        }
        else if (parts[0] == "click")
        {
            Screen();
            GameObject target = clickables.FirstOrDefault(go => go.name == arg);
            if (target == null) return false;
            EngineHost.Click(target);
            Settle();
        }
        else if (parts[0] == "key")
        {
            KeyCode key;
            if (!Enum.TryParse(arg, true, out key)) return false;
            EngineHost.PressKey(key);
            Settle();
        }
        else if (parts[0] == "type")
        {
            EngineHost.TypeText(arg);
            Settle();
        }
        else if (parts[0] == "press") EngineHost.Press();
        else if (parts[0] == "mouse")
        {
            string[] xy = arg.Split(' ');
            float x, y;
            if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) return false;
            EngineHost.MoveMouse(x, y);
        }
        else if (parts[0] == "swipe")
        {
            Vector2 direction;
            if (arg == "left") direction = new Vector2(-1f, 0f);
            else if (arg == "right") direction = new Vector2(1f, 0f);
            else if (arg == "up") direction = new Vector2(0f, 1f);
            else if (arg == "down") direction = new Vector2(0f, -1f);
            else return false;
            EngineHost.Swipe(direction);
        }
        else if (parts[0] == "hold")
        {
            string[] keySeconds = arg.Split(' ');
            KeyCode key;
            float seconds;
            if (keySeconds.Length != 2 || !Enum.TryParse(keySeconds[0], true, out key) || !float.TryParse(keySeconds[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return false;
            EngineHost.Hold(key, seconds);
        }
        else if (parts[0] == "drag")
        {
            string[] nxy = arg.Split(' ');
            float x, y;
            Screen();
            if (nxy.Length != 3 || !int.TryParse(nxy[0], out number) || number < 1 || number > clickables.Count
                || !float.TryParse(nxy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) || !float.TryParse(nxy[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) return false;
            EngineHost.Drag(clickables[number - 1], new Vector3(x, y, 0f));
            Settle();
        }
        else if (parts[0] == "hover")
        {
            Screen();
            if (!int.TryParse(arg, out number) || number < 1 || number > clickables.Count) return false;
            EngineHost.Hover(clickables[number - 1]);
        }
        else if (parts[0] == "wait")
        {
            float seconds;
            if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return false;
            Wait(seconds);
        }
        else if (parts[0] == "menu")
        {
            if (!RunMenuItem(arg)) return false;
            Settle();
        }
        else if (parts[0] == "quit") EngineHost.Quit();
        else if (parts[0] != "look") return false;
        return true;
    }
}
