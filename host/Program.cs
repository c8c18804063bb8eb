// The host: plays the engine's part. It builds the scenes (Scenes.cs), runs the frame loop from
// scene 0 and reads one command a line from standard input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Printed once at start and again for any unknown command word.
    /// </summary>
    private const string usage = "commands: frames N, click NAME, touch X Y, move X Y, up, gui TEXT, show [NAME], quit\n";


    public static void Main()
    {
        Start();
        Console.Write(usage);
        // Reads commands until input ends or a command asks to quit, printing whatever each one
        // returns.
        string line;
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null) Console.Write(Run(line));
    }


    /// <summary>
    /// Registers the scenes and loads scene 0, in an empty scene.
    /// </summary>
    public static void Start()
    {
        Scenes.Register();
        // Every object already in the scene is destroyed first, so scene 0 starts from nothing;
        // one frame then runs so its scripts get going.
        GameObject.Scene.ForEach(UnityEngine.Object.Destroy);
        Application.LoadLevel(0);
        Application.RunFrame();
    }


    /// <summary>
    /// Carries out one command and gives what it prints.
    /// </summary>
    public static string Run(string line)
    {
        // Words are cut at single spaces and everything after the command word is rejoined as the
        // argument, so "gui Start Game" presses "Start Game".
        string[] words = line.Trim().Split(' ');
        string argument = string.Join(" ", words.Skip(1));
        try
        {
            switch (words[0])
            {
                case "frames":
                    // "frames 30" runs thirty frames; a missing or non-numeric count throws, and
                    // the message is printed.
                    for (int i = int.Parse(argument); i > 0; i--) Application.RunFrame();
                    return "";
                case "click":
                    // Takes the first object of that name that is active in the hierarchy and
                    // holds an interactable Button, passing over inactive or disabled ones.
                    Button button = GameObject.Scene.Where(g => g.name == argument && g.activeInHierarchy).Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null && b.interactable);
                    if (button == null) return "no active, interactable button " + argument + "\n";
                    button.onClick.Invoke();
                    // One frame after the click lets the handler's effects show before the next
                    // command.
                    Application.RunFrame();
                    return "";
                case "touch":
                    return Touch(TouchPhase.Began, words);
                case "move":
                    return Touch(TouchPhase.Moved, words);
                case "up":
                    return Touch(TouchPhase.Ended, words);
                case "gui":
                    // A control that handles the press clears GUI.Pressed during the frame; if it
                    // is still set, nothing matched, and it is cleared so it does not fire on a
                    // later frame.
                    GUI.Pressed = argument;
                    Application.RunFrame();
                    if (GUI.Pressed == null) return "";
                    GUI.Pressed = null;
                    return "no on-screen control " + argument + "\n";
                case "show":
                    return argument == "" ? ShowScene() : Show(GameObject.Find(argument), "");
                case "quit":
                    Application.Quit();
                    return "";
            }
        }
        catch (Exception e)
        {
            // Parse errors, missing arguments and failures inside scripts come back as text
            // instead of stopping the loop.
            return e.Message + "\n";
        }

        return usage;
    }


    /// <summary>
    /// One finger, in screen pixels from the bottom left; it stays down until "up".
    /// </summary>
    private static string Touch(TouchPhase phase, string[] words)
    {
        // With no finger down the previous position is (0, 0).
        Vector2 previous = Input.Finger?.position ?? default;
        Vector2 position = phase == TouchPhase.Ended ? previous : new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
        // A new touch has no delta; after "touch 100 200", "move 130 200" reports a delta of (30,
        // 0), and "up" lifts at the last position.
        if (phase == TouchPhase.Began) previous = position;
        Input.Finger = new Touch { phase = phase, position = position, deltaPosition = new Vector2(position.x - previous.x, position.y - previous.y) };
        Application.RunFrame();
        // After the frame the finger stays down as Stationary at the same spot until "up" removes
        // it.
        Input.Finger = phase == TouchPhase.Ended ? null : new Touch { phase = TouchPhase.Stationary, position = position };
        return "";
    }


    private static string ShowScene()
    {
        // Lists only root objects that are themselves active.
        string text = string.Concat(GameObject.Scene.Where(g => g.transform.parent == null && g.activeSelf).Select(g => g.name + "\n"));
        text += "listener volume " + AudioListener.volume + "\n";
        return text + string.Concat(GUI.Labels.Select(l => "label: " + l + "\n"));
    }


    /// <summary>
    /// The object and its active children: name, position, text, interactable, true animator
    /// bools, whether its audio plays.
    /// </summary>
    private static string Show(GameObject gameObject, string indent)
    {
        if (gameObject == null) return "no active object by that name\n";
        string line = indent + gameObject.name + " " + gameObject.transform.position;
        Text text = gameObject.GetComponent<Text>();
        if (text != null) line += " \"" + text.text + "\"";
        Button button = gameObject.GetComponent<Button>();
        if (button != null && !button.interactable) line += " not interactable";
        Animator animator = gameObject.GetComponent<Animator>();
        if (animator != null) line += " [" + string.Join(", ", animator.Bools.Where(b => b.Value).Select(b => b.Key)) + "]";
        AudioSource source = gameObject.GetComponent<AudioSource>();
        if (source != null) line += source.isPlaying ? " playing" : " paused";
        // Children are indented two spaces per level, and an inactive child is left out together
        // with everything below it.
        return line + "\n" + string.Concat(Enumerable.Range(0, gameObject.transform.childCount).Select(i => gameObject.transform.GetChild(i).gameObject).Where(g => g.activeSelf).Select(g => Show(g, indent + "  ")));
    }
}
