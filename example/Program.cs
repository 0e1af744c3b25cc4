// The start program: does Unity's part for the game's scripts, on the stand-ins in stubs/. It builds the
// scenes in code (Scenes.cs), loads the boot scene, runs frames at 60 a second and takes typed commands.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Each "--seed" takes the argument after it, so "--seed 7" seeds the random generator with 7
    /// before any scene is built. A missing or non-integer value throws, which ends the program
    /// there.
    /// </summary>
    public static int Main(string[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--editor") Application.platform = RuntimePlatform.WindowsEditor;
            if (args[i] == "--seed") UnityEngine.Random.InitState(int.Parse(args[++i]));
        }
        // Register runs first because it makes the materials and prefabs and registers the scene
        // builders, Boot among them, that the load looks up by name.
        Scenes.Register();
        Engine.LoadFirstScene(Scenes.Boot);
        string line;
        // QuitRequested is tested before reading, so a quit the game asks for during the last
        // command ends the loop without waiting for more input. The loop also ends at the end of
        // input or on "quit", spaces around it included.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string output = Run(line);
            // Commands that only advance frames give an empty string, which prints nothing rather
            // than a blank line.
            if (output.Length > 0) Console.WriteLine(output);
        }
        return 0;
    }

    /// <summary>Runs one typed command and gives what it has to say.</summary>
    public static string Run(string line)
    {
        // Runs of spaces count as one separator, so "drag   2" is two words. Tabs are not
        // separators.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The second word, read in the invariant culture, is the number for frames, drag and
        // swipe. When it is missing or not a number it is 0, so "drag" alone drags to 0.
        float value = words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0;
        switch (words.Length == 0 ? "" : words[0])
        {
            case "": return "";
            // The cast truncates toward zero, so "frames 2.9" runs 2 frames.
            case "frames": Engine.Frames((int)value); return "";
            case "drag":
                // Press and release go into two separate fixed-step frames, so the controllers see
                // a held pointer at the typed position in one step and the release in the next.
                OnFixedFrame(() => { Engine.MouseDown = true; Engine.MouseX = value; });
                OnFixedFrame(() => Engine.MouseUp = true);
                return "";
            case "swipe":
                // A single Moved touch whose delta is purely horizontal, applied on the next fixed
                // step.
                OnFixedFrame(() => Engine.TouchInput = new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(value, 0) });
                return "";
            case "click": return words.Length > 1 ? Click(words[1]) : "click NAME";
            case "key":
                if (words.Length < 2 || words[1] != "escape") return "keys: escape";
                Engine.KeyDown = KeyCode.Escape;
                // A key press needs no fixed step, so exactly one frame runs with Escape down.
                Engine.Frame();
                return "";
            case "state": return State();
        }
        return "commands: frames N, drag DX, swipe DX, click NAME, key escape, state, quit";
    }

    /// <summary>Gives input to a frame that runs a fixed step, where the controllers read it.</summary>
    static void OnFixedFrame(Action input)
    {
        while (Time.timeScale > 0 && !Engine.FixedStepNextFrame) Engine.Frame();
        // The loop above runs whole frames until the coming one will take a fixed step. With
        // timeScale at 0 or below it does not wait at all, so the input still lands on the very
        // next frame.
        input();
        Engine.Frame();
    }

    /// <summary>Presses a button as a player can: not when it is inactive or under a hidden panel.</summary>
    static string Click(string name)
    {
        GameObject go = GameObject.Find(name);
        // The Unity bool test on go turns both a name that is not found and a destroyed object
        // into a null button.
        Button button = go ? go.GetComponent<Button>() : null;
        if (button == null) return name + " is not on the screen";
        // Walks from the button up through every ancestor. A panel whose CanvasGroup has alpha 0
        // or is not interactable blocks the click. For example, passBtn under a RevivePanel at
        // alpha 0 gives "passBtn cannot be clicked now".
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && (group.alpha == 0 || !group.interactable)) return name + " cannot be clicked now";
        }
        // Listeners run directly, then one frame runs, so the frame's updates see the listeners'
        // changes before the next command.
        button.onClick.Invoke();
        Engine.Frame();
        return "";
    }

    /// <summary>
    /// Visible unless some ancestor's CanvasGroup has alpha 0. Unlike Click, a non-interactable
    /// group still counts as shown, and a transform with no group above it is shown.
    /// </summary>
    static bool Shown(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && group.alpha == 0) return false;
        }
        return true;
    }

    /// <summary>What the screen shows, as text: the renderer's plain stand-in.</summary>
    static string State()
    {
        var sb = new StringBuilder();
        sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        // Every CanvasGroup with alpha above 0 is listed by its own name, whatever its parents'
        // alpha.
        sb.AppendLine("panels shown: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<CanvasGroup>().Where(g => g.alpha > 0).Select(g => g.name)));
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => Shown(t.transform))) sb.AppendLine("text " + text.name + ": " + text.text);
        // Sliders are listed whether or not a hidden panel covers them.
        foreach (Slider slider in UnityEngine.Object.FindObjectsOfType<Slider>()) sb.AppendLine("slider " + slider.name + ": " + slider.value);
        GameObject setBg = GameObject.Find("SetBg"), guide = GameObject.Find("NoviceGuide"), camera = GameObject.Find("GameCamera");
        // Scenes builds SetBg with x scale 0, so it reads "closed" until something widens it.
        if (setBg) sb.AppendLine("settings panel: " + (setBg.transform.localScale.x > 0 ? "open" : "closed"));
        // Child 0 of NoviceGuide is the finger image that Scenes adds as its only child.
        if (guide) sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "novice guide shown, finger at x {0:F0}", guide.transform.GetChild(0).localPosition.x));
        if (camera) sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "camera height: {0:F2}", camera.transform.position.y));
        GameObject egg = GameObject.Find("Egg");
        if (egg)
        {
            Vector3 ball = egg.transform.position;
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "ball height: {0:F2}", ball.y));
            Color colour = egg.GetComponent<MeshRenderer>().sharedMaterial.color;
            // Only the exact colour (1, 0, 0) reads "red", the colour Scenes gives the danger
            // material. Any other colour prints as three numbers.
            sb.AppendLine("ball colour: " + (colour.r == 1 && colour.g == 0 && colour.b == 0 ? "red"
                : string.Format(CultureInfo.InvariantCulture, "{0:F2}, {1:F2}, {2:F2}", colour.r, colour.g, colour.b)));
            // A tower with no rotation reads 0. A tower turned 90 degrees about Y points forward
            // along +X, so Atan2(1, 0) gives 90.
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "tower turn: {0:F1}", Yaw(GameObject.Find("GameCylinder").transform.rotation * Vector3.forward)));
            // The segment roots are the triggers' parents. This picks the highest root still below
            // the ball, and gives null once the ball is below them all.
            CliderListener next = UnityEngine.Object.FindObjectsOfType<CliderListener>()
                .Where(l => l.transform.parent.position.y < ball.y).OrderByDescending(l => l.transform.parent.position.y).FirstOrDefault();
            if (next != null)
            {
                // Wraps the difference into [-180, 180). The ball at (0, 28, -2) has yaw 180. A
                // trigger at yaw -170 gives (180 + 170 + 540) % 360 - 180 = -10. Adding 540 keeps
                // the left operand of % positive.
                float turn = (Yaw(ball) - Yaw(next.transform.position) + 540) % 360 - 180;
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "next segment: {0} at {1:F1}, under the ball: {2}, turn to its gap: {3:F0}",
                    next.transform.parent.name, next.transform.parent.position.y, Under(next.transform.parent, ball), turn));
            }
        }
        var sounds = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name + (a.mute ? " (muted)" : ""));
        if (sounds.Any()) sb.AppendLine("sounds playing: " + string.Join(", ", sounds));
        // TrimEnd drops the newline left by the last AppendLine.
        return sb.ToString().TrimEnd();
    }

    /// <summary>Degrees about the vertical axis of a direction, as Transform.Rotate turns it.</summary>
    static float Yaw(Vector3 v) { return MathF.Atan2(v.x, v.z) * 180 / MathF.PI; }

    /// <summary>The piece of a segment straight under the ball: danger before sector, else the gap.</summary>
    static string Under(Transform segment, Vector3 ball)
    {
        // "gap" is the answer when no enabled collider piece lies under the ball.
        string found = "gap";
        // Each "snag" group is replaced by its children, so the hook pieces inside it are tested.
        // Children nested any deeper are not.
        foreach (Transform piece in Enumerable.Range(0, segment.childCount).Select(segment.GetChild)
                     .SelectMany(c => c.name == "snag" ? Enumerable.Range(0, c.childCount).Select(c.GetChild) : new[] { c }))
        {
            MeshCollider box = piece.GetComponent<MeshCollider>();
            // Skips the trigger, which has a BoxCollider rather than a MeshCollider, and any piece
            // whose collider is disabled.
            if (box == null || !box.enabled) continue;
            // The ball is moved to the piece's own height, then turned into the piece's local
            // frame by the inverse rotation. Scale is not undone.
            Vector3 local = Quaternion.Inverse(piece.rotation) * (new Vector3(ball.x, piece.position.y, ball.z) - piece.position);
            if (Math.Abs(local.x) <= box.size.x / 2 && Math.Abs(local.y) <= box.size.y / 2 && Math.Abs(local.z) <= box.size.z / 2)
            {
                // Danger returns at once, so a ball over the border of a danger piece and a sector
                // reads "danger". Otherwise the last matching piece's name wins.
                if (piece.name == "danger") return "danger";
                found = piece.name;
            }
        }
        return found;
    }
}
