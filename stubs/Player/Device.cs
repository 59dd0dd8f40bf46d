// Stand-in for the Unity player: the device's input, one command a line (tap, type, back, focus, drag, pinch, look, wait, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Device
{
    /// <summary>Starts the game as the device does: the scene list, then scene 0.</summary>
    public static void Boot()
    {
        SceneList.Register();
        EngineLoop.Boot();
    }

    /// <summary>Runs one command; false when it is quit.</summary>
    public static bool Run(string line, TextWriter output)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 2);
        string rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        try
        {
            switch (parts[0])
            {
                case "": return true;
                case "tap": Tap(rest); return true;
                case "type": Type(rest); return true;
                case "back": Input.PressKey(KeyCode.Escape); return true;
                case "focus": EngineLoop.SetFocus(bool.Parse(rest)); return true;
                case "drag": Drag(rest); return true;
                case "pinch": Pinch(float.Parse(rest, CultureInfo.InvariantCulture)); return true;
                case "look": output.Write(Look()); return true;
                case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); return true;
                case "quit": EngineLoop.Reset(); return false;
                default: output.WriteLine("Unknown command: " + parts[0]); return true;
            }
        }
        catch (Exception e)
        {
            Input.touches = new Touch[0];
            output.WriteLine("Device: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
            return true;
        }
    }

    /// <summary>Runs frames for the given seconds.</summary>
    public static void Wait(float seconds)
    {
        float until = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < until) EngineLoop.Tick();
    }

    /// <summary>Runs frames until the condition holds or the time limit passes; true if it held.</summary>
    public static bool Until(Func<bool> condition, float seconds)
    {
        float until = Time.realtimeSinceStartup + seconds;
        while (!condition())
        {
            if (Time.realtimeSinceStartup > until) return false;
            EngineLoop.Tick();
        }
        return true;
    }

    /// <summary>The n-th active component whose class is named so ("Name" or "Name#n").</summary>
    public static Component Find(string spec)
    {
        string[] nameIndex = spec.Split('#');
        int index = nameIndex.Length > 1 ? int.Parse(nameIndex[1]) : 0;
        var found = EngineLoop.Roots().SelectMany(r => r.GetComponentsInChildren<Component>()).Where(c => c.GetType().Name == nameIndex[0] && c.gameObject.activeInHierarchy).ToList();
        if (index >= found.Count) throw new ArgumentException("No active " + spec);
        return found[index];
    }

    static void Split(string target, out Component component, out string member)
    {
        int dot = target.LastIndexOf('.');
        component = Find(target.Substring(0, dot));
        member = target.Substring(dot + 1);
    }

    /// <summary>Calls a public handler as the button wired to it would.</summary>
    static void Tap(string rest)
    {
        string[] parts = rest.Split(new[] { ' ' }, 2);
        Component c;
        string method;
        Split(parts[0], out c, out method);
        bool hasArg = parts.Length > 1;
        // A pointer handler (as an EventTrigger calls it) gets the event's data.
        Func<MethodInfo, bool> pointer = x => !hasArg && x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsAssignableFrom(typeof(PointerEventData));
        MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .Where(x => x.Name == method && (x.GetParameters().Length == (hasArg ? 1 : 0) || pointer(x)))
            .OrderBy(x => (hasArg && x.GetParameters()[0].ParameterType != typeof(string)) || pointer(x) ? 1 : 0)
            .FirstOrDefault();
        if (m == null) throw new ArgumentException("No public " + method + " on " + c.GetType().Name);
        object[] args = hasArg ? new[] { Convert(parts[1], m.GetParameters()[0].ParameterType) } : pointer(m) ? new object[] { new PointerEventData(EventSystem.current) } : null;
        m.Invoke(c, args);
    }

    /// <summary>
    /// One finger pressed on a component's object, moved in steps to another component's object (or to a
    /// screen point "x,y") and lifted, as the touch screen gives it. The first object gets its pointer-down,
    /// begin-drag, drag, end-drag and pointer-up handlers, the second its pointer-enter and, on the lift,
    /// pointer-exit, as the EventSystem (or an EventTrigger wired to them) sends them.
    /// </summary>
    static void Drag(string rest)
    {
        string[] parts = rest.Split(' ');
        Component from = Find(parts[0]), to = parts[1].Contains(",") ? null : Find(parts[1]);
        string[] xy = parts[1].Split(',');
        Vector2 start = ScreenPoint(from), end = to != null ? ScreenPoint(to) : new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
        Vector2 step = (end - start) / Steps;
        Frame(() => Send(from, n => n.EndsWith("PointerDown")), Finger(TouchPhase.Began, start));
        for (int i = 1; i <= Steps; i++)
        {
            Frame(() =>
            {
                if (i == 1) Send(from, n => n == "OnBeginDrag");
                Send(from, n => n == "OnDrag");
                if (i == Steps && to != null) Send(to, n => n == "OnPointerEnter");
            }, Finger(TouchPhase.Moved, start + step * i, step));
        }
        Frame(() =>
        {
            Send(from, n => n.EndsWith("PointerUp"));
            Send(from, n => n == "OnEndDrag");
            if (to != null) Send(to, n => n == "OnPointerExit");
        }, Finger(TouchPhase.Ended, end));
        Frame(null);
    }

    const int Steps = 10;

    /// <summary>Two fingers either side of the screen's centre, moved apart by the given pixels (together if negative) in steps, then lifted.</summary>
    static void Pinch(float pixels)
    {
        Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f), gap = new Vector2(200, 0), step = new Vector2(pixels / 2f / Steps, 0);
        for (int i = 0; i <= Steps + 1; i++)
        {
            TouchPhase phase = i == 0 ? TouchPhase.Began : i > Steps ? TouchPhase.Ended : TouchPhase.Moved;
            Vector2 moved = step * Math.Min(i, Steps), delta = phase == TouchPhase.Moved ? step : Vector2.zero;
            Frame(null, Finger(phase, centre - gap - moved, -delta), Finger(phase, centre + gap + moved, delta));
        }
        Frame(null);
    }

    static Touch Finger(TouchPhase phase, Vector2 position, Vector2 delta = default(Vector2))
    {
        return new Touch { phase = phase, position = position, deltaPosition = delta };
    }

    /// <summary>Puts the fingers on the screen (none: all lifted), sends the frame's pointer events, then runs the frame.</summary>
    static void Frame(Action events, params Touch[] fingers)
    {
        Input.touches = fingers;
        if (events != null) events();
        EngineLoop.Tick();
    }

    static Vector2 ScreenPoint(Component c)
    {
        return Camera.main != null ? (Vector2)Camera.main.WorldToScreenPoint(c.transform.position) : (Vector2)c.transform.position;
    }

    /// <summary>Calls the component's public pointer handlers whose names match, with the event's data where they take it.</summary>
    static void Send(Component c, Func<string, bool> name)
    {
        foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(x => name(x.Name)))
        {
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 0) m.Invoke(c, null);
            else if (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(typeof(PointerEventData))) m.Invoke(c, new object[] { new PointerEventData(EventSystem.current) });
        }
    }

    static object Convert(string text, System.Type type)
    {
        if (type.IsEnum) return Enum.Parse(type, text);
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>Sets an input's text and ends the edit.</summary>
    static void Type(string rest)
    {
        string[] parts = rest.Split(new[] { ' ' }, 2);
        Component c;
        string field;
        Split(parts[0], out c, out field);
        string text = parts.Length > 1 ? parts[1] : string.Empty;
        object input = SceneList.FieldOf(c, field).GetValue(c);
        if (input is TMP_InputField tmp)
        {
            tmp.text = text;
            tmp.EndEdit();
        }
        else if (input is InputField legacy)
        {
            legacy.text = text;
            legacy.onEndEdit.Invoke(text);
        }
        else throw new ArgumentException(field + " is not an input");
    }

    /// <summary>The active scene, the main camera's position and size, and its active objects as an indented tree, with the values the screen shows.</summary>
    public static string Look()
    {
        var sb = new StringBuilder();
        sb.AppendLine("Scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Camera cam = Camera.main;
        if (cam != null) sb.AppendLine("Camera: " + (Vector2)cam.transform.position + " size " + cam.orthographicSize.ToString("0.##", CultureInfo.InvariantCulture));
        foreach (GameObject root in EngineLoop.Roots()) Tree(root, 1, sb);
        return sb.ToString();
    }

    static void Tree(GameObject go, int depth, StringBuilder sb)
    {
        if (!go.activeInHierarchy) return;
        sb.Append(new string(' ', depth * 2)).Append(go.name);
        foreach (Component c in go.GetComponents<Component>())
        {
            string value = Value(c);
            if (value != null) sb.Append(" [").Append(c.GetType().Name).Append(": ").Append(value).Append(']');
        }
        sb.AppendLine();
        foreach (Transform child in go.transform) Tree(child.gameObject, depth + 1, sb);
    }

    static string Value(Component c)
    {
        if (c is Text text) return Quote(text.text);
        if (c is TMP_Text tmp) return Quote(tmp.text);
        if (c is TMP_InputField tmpIn) return Quote(tmpIn.text);
        if (c is InputField input) return Quote(input.text);
        if (c is Toggle toggle) return toggle.isOn ? "on" : "off";
        if (c is Slider slider) return slider.value.ToString(CultureInfo.InvariantCulture);
        if (c is SpriteRenderer sprite && sprite.sprite != null) return sprite.sprite.name + " at " + (Vector2)c.transform.position;
        return null;
    }

    static string Quote(string s) { return "\"" + s.Replace("\n", "\\n") + "\""; }
}
