// The host's part, as the engine plays a scene on a phone: it reads typed commands, turns them into
// input, physics events and device changes for the next frame, runs the frame loop and prints the
// text screen.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Reads commands one per line, splits each on spaces and dispatches on the first word. Most
/// commands change Input, Application or object state and then advance the engine by one frame
/// through Engine.Frame, so the game's scripts see the change on that frame. Run catches any
/// exception from a command and prints it, so one bad line never ends the session. Object names
/// resolve through Engine.Find, and show builds its text from the live hierarchy and from
/// reflection over components' public members.
/// </summary>
public static class Host
{
    /// <summary>
    /// The fixed step every Engine.Frame call gets; wait converts seconds to frames with the
    /// literal 30, which must stay equal to one over this value.
    /// </summary>
    public const float FrameTime = 1f / 30f;
    /// <summary>
    /// Numbers always parse with a dot as the decimal point whatever the machine's locale, so "0.5"
    /// is one half everywhere.
    /// </summary>
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    /// <summary>Runs the commands, one a line, until quit, the end of the input, or the game quits.</summary>
    public static void Run(TextReader input)
    {
        string line;
        // The quit flag is checked before reading, so no further line is consumed once the game
        // has asked to quit.
        while (!Engine.quitRequested && (line = input.ReadLine()) != null)
        {
            // Trimming first lets "quit" with surrounding spaces still end the loop.
            line = line.Trim();
            if (line == "quit") break;
            try { Command(line); }
            catch (Exception e) { Console.WriteLine("error: " + e); }
        }
    }

    /// <summary>One command of the README's table; each but wait, key and show runs one frame after it.</summary>
    public static void Command(string line)
    {
        // RemoveEmptyEntries lets several spaces separate arguments; a missing argument throws
        // IndexOutOfRangeException, which Run prints.
        string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines whose first word starts with # run nothing, not even a frame.
        if (a.Length == 0 || a[0].StartsWith("#")) return;
        switch (a[0])
        {
            case "wait":
                // "wait 0.5" gives Math.Round(15) = 15 frames; "wait 0.01" rounds to 0 and runs
                // none; it stops early if the game quits and returns, so no extra frame follows.
                for (int frames = (int)Math.Round(Float(a[1]) * 30); frames > 0 && !Engine.quitRequested; frames--) Engine.Frame(FrameTime);
                return;
            case "show":
                // With a name it prints that object's inspector, without one the screen; it
                // returns before the trailing frame, so showing never advances the game.
                Console.Write(a.Length > 1 ? Inspect(Object(a[1])) : Screen());
                return;
            case "key":
                Input.SetKey(Key(a[1]), true);
                // The key is held for this one frame; after the release the trailing frame below
                // also runs, so key takes two frames, pressed then released.
                Engine.Frame(FrameTime);
                Input.SetKey(Key(a[1]), false);
                break;
            case "hold": Input.SetKey(Key(a[1]), true); break;
            case "release": Input.SetKey(Key(a[1]), false); break;
            case "click": Click(a[1], a[2], a.Length > 3 ? a[3] : null); break;
            case "mouse":
                // The position is set before the button, so a press or release happens at the new
                // point; "move" changes only the position, and any other word but "down" releases.
                Input.mousePosition = new Vector3(Float(a[2]), Float(a[3]), 0);
                if (a[1] != "move") Input.SetMouseButton(a[1] == "down");
                break;
            case "touch":
                // Arguments are finger id, phase name (matched ignoring case) and x, y; for
                // example "touch 0 began 200 200".
                Input.SetTouch(int.Parse(a[1], Invariant), (TouchPhase)Enum.Parse(typeof(TouchPhase), a[2], true), new Vector2(Float(a[3]), Float(a[4])));
                break;
            // Reads the three numbers after the command word.
            case "tilt": Input.acceleration = Vector(a, 1); break;
            // Adds the offset to the world position rather than placing the object there.
            case "move": Object(a[1]).transform.position += Vector(a, 2); break;
            // Without a third argument the obstacle is the object named "Obstacle".
            case "crash": Crash(Object(a[1]), Float(a[2]), a.Length > 3 ? a[3] : "Obstacle"); break;
            case "alert":
                // When no open alert has that button, the message is printed and the frame still
                // runs.
                if (!EtceteraAndroid.Answer(a[1])) Console.WriteLine("no open alert has the button " + a[1]);
                break;
            case "background": Engine.Broadcast("OnApplicationPause", true); break;
            case "foreground": Engine.Broadcast("OnApplicationPause", false); break;
            case "network":
                // Any word other than "on" means no network.
                Application.internetReachability = a[1] == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                break;
            // The value is the rest of the line rejoined with single spaces, so text with spaces
            // survives but runs of spaces collapse to one.
            case "set": Set(Object(a[1]), a[2], a[3], string.Join(" ", a.Skip(4))); break;
            default: throw new ArgumentException("unknown command " + a[0]);
        }
        // The one frame shared by every command that breaks out of the switch.
        Engine.Frame(FrameTime);
    }

    /// <summary>What an NGUI button does: a button that is hidden or whose collider is off takes no tap.</summary>
    static void Click(string target, string function, string buttonName)
    {
        // Without a button argument nothing is checked, and the target receives null as the
        // message value.
        GameObject button = buttonName == null ? null : Object(buttonName);
        Collider collider = button == null ? null : button.GetComponent<Collider>();
        // A button refuses the tap when it is inactive in the hierarchy or its collider is
        // disabled; a button without any collider still passes.
        if (button != null && (!button.activeInHierarchy || (collider != null && !collider.enabled)))
        {
            Console.WriteLine(buttonName + " is not tappable");
            return;
        }
        // The target receives the button's GameObject as the message argument.
        Object(target).SendMessage(function, button);
    }

    /// <summary>The host's physics: the object's own collider meets the named obstacle, head on at that speed.</summary>
    static void Crash(GameObject go, float speed, string obstacleName)
    {
        Collider obstacle = Object(obstacleName).GetComponent<Collider>();
        // The first collider is the moving object's own BoxCollider, so only an object that has
        // one takes part as intended.
        ContactPoint contact = new ContactPoint(go.GetComponent<BoxCollider>(), obstacle);
        // The relative velocity is the object's forward direction times the speed: "crash Coupe
        // 10" hits at 10 along the way the car faces.
        go.SendMessage("OnCollisionEnter", new Collision(new[] { contact }, go.transform.forward * speed));
    }

    /// <summary>The inspector: sets a public field or property of a component.</summary>
    static void Set(GameObject go, string component, string member, string value)
    {
        // The first component whose simple type name matches is used; a name that matches none
        // throws.
        Component c = go.GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == component)
            ?? throw new ArgumentException(go.name + " has no " + component);
        FieldInfo field = c.GetType().GetField(member);
        // A field wins over a property of the same name; the property is looked up only when no
        // public field exists.
        PropertyInfo property = field == null ? c.GetType().GetProperty(member) : null;
        Type type = field?.FieldType ?? property?.PropertyType ?? throw new ArgumentException(component + " has no " + member);
        // Vectors are written with commas and no spaces, as "1,2,3"; a rotation is given as Euler
        // degrees, as "0,90,0"; enums need the exact case; everything else goes through
        // Convert.ChangeType, as "true" or "2.5".
        object parsed = type == typeof(Vector3) ? Vector(value.Split(','), 0)
            : type == typeof(Quaternion) ? Euler(Vector(value.Split(','), 0))
            : type.IsEnum ? Enum.Parse(type, value)
            : Convert.ChangeType(value, type, Invariant);
        if (field != null) field.SetValue(c, parsed); else property.SetValue(c, parsed);
    }

    /// <summary>The text screen: the game screen, then each visible label and sprite.</summary>
    public static string Screen()
    {
        // The first line always names the game manager's current screen.
        string text = "screen " + GameManager.manager.currentGameScreen + "\n";
        // Only objects active in the hierarchy and enabled widgets are listed, and every widget
        // that is not a label is printed as a sprite with its sprite name.
        foreach (GameObject go in Engine.Objects.Where(o => o.activeInHierarchy))
            foreach (UIWidget widget in go.GetComponents<UIWidget>().Where(w => w.enabled))
                text += widget is UILabel label ? "label " + go.name + ": " + label.text + "\n"
                    : "sprite " + go.name + ": " + ((UISprite)widget).spriteName + "\n";
        return text;
    }

    /// <summary>An object's place, active state and its components' public fields.</summary>
    public static string Inspect(GameObject go)
    {
        string text = go.name + " position " + go.transform.position + " local " + go.transform.localPosition
            + " rotation " + go.transform.localRotation.eulerAngles + " active " + go.activeSelf + " in hierarchy " + go.activeInHierarchy + "\n";
        // The Transform is skipped because the header line already shows its position and
        // rotation.
        foreach (Component c in go.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            text += "  " + c.GetType().Name + "\n";
            Type type = c.GetType();
            // Fields include inherited public ones.
            foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                text += "    " + f.Name + " = " + Format(f.GetValue(c)) + "\n";
            // Properties are only those declared on the component's own type, readable and without
            // indexers, so inherited ones such as gameObject stay out.
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
                text += "    " + p.Name + " = " + Format(p.GetValue(c)) + "\n";
            // Added by hand since enabled is inherited and the property list above leaves it out.
            if (c is Behaviour b) text += "    enabled = " + b.enabled + "\n";
        }
        return text;
    }

    /// <summary>
    /// Unity objects print by name and a destroyed one as "null"; floats keep up to three decimals,
    /// so 0.12345 prints "0.123" and 2 prints "2"; strings come before IEnumerable so they are not
    /// printed as lists of characters; collections print recursively in brackets.
    /// </summary>
    static string Format(object value) => value switch
    {
        null => "null",
        UnityEngine.Object o => o ? o.name : "null",
        float f => f.ToString("0.###", Invariant),
        string s => s,
        IEnumerable list => "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]",
        _ => Convert.ToString(value, Invariant),
    };

    /// <summary>
    /// An unknown name throws, and Run prints the message.
    /// </summary>
    static GameObject Object(string name) => Engine.Find(name) ?? throw new ArgumentException("no object " + name);
    /// <summary>
    /// Key names match ignoring case, so "space" and "Space" both work.
    /// </summary>
    static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    static float Float(string s) => float.Parse(s, Invariant);
    /// <summary>
    /// Takes three consecutive entries starting at index from.
    /// </summary>
    static Vector3 Vector(string[] a, int from) => new Vector3(Float(a[from]), Float(a[from + 1]), Float(a[from + 2]));
    static Quaternion Euler(Vector3 angles) => Quaternion.Euler(angles.x, angles.y, angles.z);
}
