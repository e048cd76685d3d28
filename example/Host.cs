// The start: loads the "Loader" scene, then runs frames by commands, one a line.
//   wait S       run S seconds of frames (60 a second)
//   down X Y     put the finger on the screen, in pixels from the bottom left (one frame)
//   move X Y     slide the finger there over 0.1 s
//   up           lift the finger (one frame)
//   press NAME   tap the visible, interactable button whose name or label is NAME (one frame)
//   look         the screen in words: texts, buttons, images, the drawing, the ball and the
//                targets left
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Keeps the finger's last position and pressed state across commands, so a later move or up
/// carries on from the last down. Each command steps the engine itself and leaves it idle until the
/// next command.
/// </summary>
public sealed class Host
{
    /// <summary>
    /// Each step advances the finger one sixth of the way, so the sixth step lands exactly on the
    /// target.
    /// </summary>
    const int MOVE_FRAMES = 6;

    readonly TextWriter output;
    /// <summary>
    /// Starts at (0, 0) before any down, so a first move slides from the bottom-left corner.
    /// </summary>
    Vector2 finger;
    /// <summary>
    /// Move keeps this value, so a move without a down before it slides the pointer with the finger
    /// lifted.
    /// </summary>
    bool pressed;

    Host(TextWriter output) { this.output = output; }

    /// <summary>
    /// The scenes are registered before the load is requested, because the load names "Loader",
    /// which Register supplies. The quick flag picks LoaderTest over Loader in the splash builder.
    /// The load is asynchronous, so the splash may appear only once frames run.
    /// </summary>
    public static Host Start(bool quickSplash, TextWriter output)
    {
        Engine.Reset();
        Scenes.Register(quickSplash);
        SceneManager.LoadSceneAsync("Loader", LoadSceneMode.Single);
        return new Host(output);
    }

    public static void Main(string[] args)
    {
        // "--quick" anywhere among the arguments picks the quick splash. Commands are read until
        // the input ends.
        Host host = Start(Array.IndexOf(args, "--quick") >= 0, Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null) host.Execute(line);
    }

    public void Execute(string line)
    {
        // Splits into at most two parts, the command word and the rest, so "press Close Menu"
        // keeps "Close Menu" whole. The rest is trimmed below, so extra spaces do no harm.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        // Blank and whitespace-only lines do nothing.
        if (words.Length == 0) return;
        // A command without an argument gets "". A bare "wait" then fails in float.Parse and is
        // reported as unreadable, and a bare "press" looks for an empty name.
        string argument = words.Length > 1 ? words[1].Trim() : "";
        // Only FormatException is caught, which covers bad numbers and a point without exactly two
        // numbers. Any other exception leaves Execute.
        try
        {
            switch (words[0])
            {
                case "wait": Engine.Run(Number(argument)); break;
                case "down": Touch(Point(argument), true); break;
                case "move": Move(Point(argument)); break;
                // Lifts the finger where it is, with no move.
                case "up": Touch(finger, false); break;
                case "press": Press(argument); break;
                case "look": Look(); break;
                default: output.WriteLine("Unknown command: " + words[0] + " (wait, down, move, up, press, look)"); break;
            }
        }
        catch (FormatException)
        {
            output.WriteLine("Cannot read: " + line);
        }
    }

    /// <summary>
    /// With the invariant culture, "0.5" reads the same on every system locale, and "0,5" fails.
    /// </summary>
    static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

    /// <summary>
    /// "100 200" gives (100, 200). "100" or "1 2 3" throws FormatException, which Execute reports.
    /// </summary>
    static Vector2 Point(string text)
    {
        string[] xy = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (xy.Length != 2) throw new FormatException();
        return new Vector2(Number(xy[0]), Number(xy[1]));
    }

    void Touch(Vector2 position, bool down)
    {
        finger = position;
        pressed = down;
        Engine.SetPointer(finger, pressed);
        Engine.Step();
    }

    void Move(Vector2 target)
    {
        // Interpolates from the finger's current position. From (0, 0) to (60, 0) the steps go
        // through x = 10, 20, 30, 40, 50, 60, and the pressed state stays as it was.
        Vector2 start = finger;
        for (int i = 1; i <= MOVE_FRAMES; i++)
        {
            // The float cast keeps i / MOVE_FRAMES from being integer division, which would give 0
            // for every step but the last.
            finger = start + (target - start) * ((float)i / MOVE_FRAMES);
            Engine.SetPointer(finger, pressed);
            Engine.Step();
        }
    }

    // The topmost match wins: the one drawn last.
    void Press(string name)
    {
        Button match = null;
        foreach (GameObject go in Visible())
        {
            Button button = go.GetComponent<Button>();
            // Disabled and non-interactable buttons are skipped, so pressing a greyed button
            // reports that there is none.
            if (button == null || !button.enabled || !button.interactable) continue;
            // Matches either the object name or the button's text, ignoring case and outer spaces.
            // Each later match replaces the earlier one.
            if (Same(go.name, name) || Same(Label(button), name)) match = button;
        }
        if (match == null)
        {
            output.WriteLine("No button to press: " + name);
            return;
        }
        // Calls the click listeners directly, with no pointer event, then runs one frame so their
        // effects show.
        match.onClick.Invoke();
        Engine.Step();
    }

    void Look()
    {
        List<string> lines = new List<string> { "--- screen ---" };
        foreach (GameObject go in Visible())
        {
            Text text = go.GetComponent<Text>();
            // Leaves out texts that are disabled, fully transparent or empty once tags are
            // stripped.
            if (text != null && text.enabled && text.color.a > 0 && Plain(text.text) != "") lines.Add("text: " + Plain(text.text));
            Button button = go.GetComponent<Button>();
            // Buttons are listed by object name, not by label, and disabled ones are left out.
            if (button != null && button.enabled) lines.Add("button: " + go.name + (button.interactable ? "" : " (not interactable)"));
            Image image = go.GetComponent<Image>();
            // An image is listed only when it has a sprite and is not fully transparent.
            if (image != null && image.enabled && image.sprite != null && image.color.a > 0) lines.Add("image: " + image.sprite.name);
        }
        Camera camera = Camera.main;
        Player player = UnityEngine.Object.FindObjectOfType<Player>();
        // The drawing is named only when a file is loaded and a Level exists.
        if (FileHandler.instance != null && FileHandler.instance.loadedFile != null && Level.instance != null)
            lines.Add("drawing: " + FileHandler.instance.loadedFile.name);
        // Ball and targets need the main camera and a Player. Targets come from All rather than
        // Visible, because Visible keeps only objects with a RectTransform.
        if (camera != null && player != null)
        {
            lines.Add("ball: " + ScreenPosition(camera, player.transform.position));
            foreach (GameObject go in All())
            {
                Target target = go.GetComponent<Target>();
                // Targets already hit are left out, so the list shows only those still to hit.
                if (target != null && !target.hit) lines.Add("target: " + ScreenPosition(camera, go.transform.position));
            }
        }
        lines.Add("---");
        foreach (string l in lines) output.WriteLine(l);
    }

    static string ScreenPosition(Camera camera, Vector3 world)
    {
        // Viewport coordinates run from 0 to 1 from the bottom left. Scaling them by the screen
        // size gives pixels in the same frame that down and move use: viewport (0.5, 0.25) on an
        // 800×600 screen gives "400 150".
        Vector3 viewport = camera.WorldToViewportPoint(world);
        return Mathf.RoundToInt(viewport.x * Screen.width) + " " + Mathf.RoundToInt(viewport.y * Screen.height);
    }

    static string Label(Button button)
    {
        // Takes the first Text on the button or its children. Without one the label is "", and the
        // button can be matched only by its name.
        Text label = button.GetComponentInChildren<Text>();
        return label == null ? "" : Plain(label.text);
    }

    /// <summary>
    /// For example, " Menu " matches "menu".
    /// </summary>
    static bool Same(string a, string b) { return string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase); }

    /// <summary>
    /// Removes tags such as &lt;b&gt; and turns line breaks into spaces. A null text yields "".
    /// </summary>
    static string Plain(string richText) { return Regex.Replace(richText ?? "", "<[^>]*>", "").Replace('\n', ' ').Trim(); }

    // Every object of the loaded scenes, each before its children.
    static IEnumerable<GameObject> All()
    {
        Stack<Transform> stack = new Stack<Transform>();
        GameObject[] roots = Engine.Roots();
        // Roots are pushed in reverse so the first root is popped first. Children are pushed the
        // same way, which keeps sibling order.
        for (int i = roots.Length - 1; i >= 0; i--) stack.Push(roots[i].transform);
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            yield return t.gameObject;
            for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
        }
    }

    // Active UI objects that lie on the screen: a screen slid away by its offset is not seen.
    static IEnumerable<GameObject> Visible()
    {
        foreach (GameObject go in All())
        {
            // Only active objects with a RectTransform, that is UI objects, are considered.
            if (!go.activeInHierarchy || !(go.transform is RectTransform)) continue;
            Vector2 offset = Vector2.zero;
            // Adds the anchored positions from the object up to, but not including, the first
            // ancestor with a Canvas. The walk also stops at a parent without a RectTransform or
            // at the root, whose parent is null.
            for (Transform t = go.transform; t is RectTransform && t.GetComponent<Canvas>() == null; t = t.parent)
                offset += ((RectTransform)t).anchoredPosition;
            // The test is strict against half the screen on each axis. On a 1080-wide screen an
            // offset of 539 is seen, while 540, or a screen slid a full 1080 away, is not.
            if (Mathf.Abs(offset.x) < Screen.width / 2f && Mathf.Abs(offset.y) < Screen.height / 2f) yield return go;
        }
    }
}
