// The start: does the host's part for src/demo.cs. It builds the scene's objects, runs the engine
// stand-in's frames and reads typed lines as touches, keys, tilts and the activity's messages.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the objects that the game's scripts reach by name, by tag or through demo's fields.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Builds the scene as Unity would load it, on a 1080 x 1920 screen; its behaviours wake on the
    /// first frame.
    /// </summary>
    public static demo Build()
    {
        PlayerLoop.Reset();
        Screen.width = 1080;
        Screen.height = 1920;
        GameObject cam = new GameObject("Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        // Thirty units up and turned 90 degrees about x, so the camera looks straight down with
        // the screen's top toward +z; at depth 25, as diceMenu uses, the screen centre (540, 960)
        // maps to (0, 5, 0).
        cam.transform.position = new Vector3(0, 30, 0);
        cam.transform.eulerAngles = new Vector3(90, 0, 0);
        GameObject menuPanel = Panel("menuPanel");
        // A child of the inactive menu panel, so GameObject.Find misses it until the panel shows.
        new GameObject("_removeadsBtn").transform.parent = menuPanel.transform;
        GameObject menu = new GameObject("diceMenu");
        // Each button is parented before its local offset is set, so the buttons sit at x = -3, 0
        // and 3 from the menu and move with it; the TextMesh lets showMenu relabel freezeBtn.
        string[] buttons = new string[] { "rollBtn", "freezeBtn", "colorBtn" };
        for (int i = 0; i < buttons.Length; i++)
        {
            GameObject b = Box(buttons[i], "diceMenu", Vector3.zero, new Vector3(2.5f, 0.2f, 2));
            b.transform.parent = menu.transform;
            b.transform.localPosition = new Vector3(3 * (i - 1), 0, 0);
            b.AddComponent<TextMesh>();
        }
        GameObject total = new GameObject("total");
        total.AddComponent<TextMesh>();
        total.AddComponent<guitext>();
        new GameObject("coinModel").AddComponent<Renderer>();
        Box("plus", "button", new Vector3(6.5f, 0.5f, -13), new Vector3(2, 1, 2));
        Box("minus", "button", new Vector3(-6.5f, 0.5f, -13), new Vector3(2, 1, 2));
        // Named demo because the send command finds its receiver by that name.
        demo d = new GameObject("demo").AddComponent<demo>();
        // tables.showBG finds this plane by name to put the table background on it.
        d.plane = Box("plane", "Untagged", new Vector3(0, -0.5f, 0), new Vector3(19, 1, 31));
        d.wall1 = Box("wall1", "Untagged", Vector3.zero, new Vector3(32, 4, 0.5f));
        d.wall2 = Box("wall2", "Untagged", Vector3.zero, new Vector3(32, 4, 0.5f));
        d.wall3 = Box("wall3", "Untagged", Vector3.zero, new Vector3(32, 4, 0.5f));
        d.wall4 = Box("wall4", "Untagged", Vector3.zero, new Vector3(32, 4, 0.5f));
        d.floor = Box("floor", "Untagged", Vector3.zero, new Vector3(40, 0.2f, 40));
        d.floor.active = false;
        d.rollCamera = cam;
        d.pausdPanel = Panel("pausdPanel");
        d.menuPanel = menuPanel;
        d.dicePanel = Panel("dicePanel");
        d.dice = new GameObject("dice").AddComponent<Dice>();
        d.dm = menu.AddComponent<diceMenu>();
        // Hides the menu and its three buttons, after diceMenu is attached, until showMenu turns
        // them back on.
        menu.SetActiveRecursively(false);
        return d;
    }

    static GameObject Box(string name, string tag, Vector3 position, Vector3 scale)
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.name = name;
        go.tag = tag;
        go.transform.position = position;
        go.transform.localScale = scale;
        return go;
    }

    static GameObject Panel(string name)
    {
        GameObject go = new GameObject(name);
        go.active = false;
        return go;
    }
}

public static class Program
{
    /// <summary>
    /// One frame after building wakes the behaviours; then each line is a command until
    /// PlayerLoop.quit is set or input ends, and a command that throws, say on a missing or
    /// non-numeric argument, is reported and skipped.
    /// </summary>
    public static void Main()
    {
        Scene.Build();
        PlayerLoop.Run(1 / 60f);
        string line;
        while (!PlayerLoop.quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                Command(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("bad command: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Runs one typed command, then a frame; wait runs its seconds of frames and show none.
    /// </summary>
    public static void Command(string line)
    {
        // send splits into at most three words so its text keeps inner spaces: "send METHOD two
        // words" gives METHOD and "two words"; other commands split into at most five.
        string[] w = line.Trim().Split(new char[] { ' ' }, line.Trim().StartsWith("send") ? 3 : 5, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        switch (w[0])
        {
            // Press, wait 0.05 s, release, wait 0.05 s; returning skips the frame at the end.
            case "tap":
                Mouse(w, true);
                PlayerLoop.Run(0.05f);
                Mouse(w, false);
                PlayerLoop.Run(0.05f);
                return;
            // down, move and up stay separate so a drag can span several commands, each followed
            // by a frame.
            case "down":
                Mouse(w, true);
                break;
            case "move":
                Input.mousePosition = new Vector3(F(w[1]), F(w[2]), 0);
                break;
            case "up":
                Mouse(w, false);
                break;
            // The name must match a KeyCode member exactly; otherwise Enum.Parse throws.
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
                break;
            case "tilt":
                Input.acceleration = new Vector3(F(w[1]), F(w[2]), F(w[3]));
                break;
            case "screen":
                Screen.width = int.Parse(w[1]);
                Screen.height = int.Parse(w[2]);
                break;
            case "send":
                // Find sees only objects active in the hierarchy; the text, or null when there is
                // none, decides whether the one-argument or the no-argument form of the method is
                // preferred.
                GameObject.Find("demo").SendMessage(w[1], w.Length > 2 ? w[2] : null);
                break;
            case "wait":
                PlayerLoop.Run(F(w[1]));
                return;
            case "show":
                // Lists the objects active in the hierarchy; top is the up vector, about (0, 1, 0)
                // for a coin heads up and (0, -1, 0) tails up. No frame runs.
                foreach (GameObject go in PlayerLoop.objects.Where(g => g.activeInHierarchy))
                {
                    Renderer r = go.renderer;
                    TextMesh t = go.GetComponent<TextMesh>();
                    Console.WriteLine(go.name + " [" + go.tag + "] at " + go.transform.position + " top " + go.transform.up
                        + (r != null && r.material != null ? " material " + r.material.name : "") + (t != null ? " text \"" + t.text + "\"" : ""));
                }
                Console.WriteLine("gravity " + Physics.gravity + " time scale " + Time.timeScale + " screen " + Screen.width + "x" + Screen.height);
                return;
            default:
                Console.WriteLine("commands: tap|down|move|up X Y, key NAME, tilt X Y Z, screen W H, send METHOD [TEXT], wait S, show");
                return;
        }
        PlayerLoop.Run(1 / 60f);
    }

    static void Mouse(string[] w, bool down)
    {
        Input.mousePosition = new Vector3(F(w[1]), F(w[2]), 0);
        Input.SetMouseButton(down);
    }

    /// <summary>
    /// Invariant culture, so decimals use '.' whatever the machine's locale.
    /// </summary>
    static float F(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }
}
