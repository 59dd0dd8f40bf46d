// Stand-in for the Unity player: the device's input, one command a line (tap, type, back, look, wait, quit).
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
                case "look": output.Write(Look()); return true;
                case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); return true;
                case "quit": EngineLoop.Reset(); return false;
                default: output.WriteLine("Unknown command: " + parts[0]); return true;
            }
        }
        catch (Exception e)
        {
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

    /// <summary>The active scene and its active objects as an indented tree, with the values the screen shows.</summary>
    public static string Look()
    {
        var sb = new StringBuilder();
        sb.AppendLine("Scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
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
        if (c is SpriteRenderer sprite && sprite.sprite != null) return sprite.sprite.name;
        return null;
    }

    static string Quote(string s) { return "\"" + s.Replace("\n", "\\n") + "\""; }
}
