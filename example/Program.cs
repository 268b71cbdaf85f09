// The example plays the engine's part: it builds the match scene, or with "editor" the
// score-editor scene, in code as the scene file would, then plays frames of a fixed step for the
// typed commands and prints what changed on screen. Sprites and clips are blank placeholders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Length of one frame in seconds; "wait" turns seconds into frames by it, so "wait 1" plays 20
    /// frames.
    /// </summary>
    public const float Step = 0.05f;

    /// <summary>
    /// The scene's Canvas transform, set by Match or Editor; Run searches everything under it, so
    /// one of those two must be called before any command.
    /// </summary>
    static Transform canvas;

    public static void Main(string[] args)
    {
        // Screen size is set before any frame, so whatever Start runs in the first frame sees it.
        Screen.width = 1280;
        Screen.height = 720;
        // The base directory with any trailing slash cut off.
        Application.dataPath = AppContext.BaseDirectory.TrimEnd('/');
        if (args.Length > 0 && args[0] == "editor")
        {
            Editor();
        }
        else
        {
            Match();
        }
        // This first frame runs Awake and Start on every behaviour. Nothing has been shown yet, so
        // the first Render prints every visible object.
        Host.Frame(Step);
        Console.WriteLine(Host.Render());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // When commands come from a pipe or file, each one is echoed so the transcript shows
            // what produced each block of output.
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            Console.WriteLine(Run(line));
        }
    }

    /// <summary>
    /// Runs one typed command and at least one frame, and returns what changed on screen.
    /// </summary>
    public static string Run(string command)
    {
        // Splits only at the first space, so "press Pass" gives the argument "Pass" and "type Name
        // = Bob Smith" keeps its spaces. An empty line gives the word "", which falls to the help
        // text.
        string[] words = command.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1] : "";
        // Every accepted command is followed by at least one frame. A click only sets a flag, and
        // the next frame turns that flag into a mouse-down.
        int frames = 1;
        switch (words[0])
        {
            case "click":
                Host.Click();
                break;
            // Cases are tested in order, so this guarded case takes any press while a SplashScreen
            // is active. Only the frame then runs.
            case "press" when Under(canvas).Any(t => t.name == "SplashScreen" && t.gameObject.activeInHierarchy):
                // The match's splash screen is drawn over the whole canvas: a press lands on it.
                break;
            case "press":
                // The whole walk is collected first, so a handler that adds or moves objects does
                // not change which buttons are tried.
                foreach (Button button in Under(canvas).Select(t => t.GetComponent<Button>()).Where(b => b != null).ToList())
                {
                    // A button matches by its own name or by its child Text. Press refuses a
                    // hidden or non-interactable button and the search goes on; the first accepted
                    // press ends it. For example, "press Pass" reaches whichever of leftpass and
                    // rightpass is shown and interactable.
                    if ((button.name == argument || button.GetComponentInChildren<Text>()?.text == argument) && Host.Press(button))
                    {
                        break;
                    }
                }
                break;
            // The separator needs its spaces: "type Name=Bob" gets the help text.
            case "type" when argument.Contains(" = "):
                string[] parts = argument.Split(" = ", 2);
                // Looks for the editor's row layout: an active label whose parent also holds an
                // InputField. If nothing matches, nothing is typed, but the frame still runs.
                Text label = Under(canvas).Select(t => t.GetComponent<Text>()).FirstOrDefault(t => t != null && t.text == parts[0] && t.gameObject.activeInHierarchy && t.transform.parent.GetComponentInChildren<InputField>() != null);
                if (label != null)
                {
                    Host.EndEdit(label.transform.parent.GetComponentInChildren<InputField>(), parts[1]);
                }
                break;
            case "wait" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                // Rounds to the nearest whole number of frames, with at least one: 1 s gives 20,
                // 0.07 s gives round(1.4) = 1, and 0.01 s gives round(0.2) = 0, raised to 1. A
                // number that does not parse gets the help text.
                frames = Math.Max(1, (int)Math.Round(seconds / Step));
                break;
            default:
                return "commands: click, press NAME, type LABEL = TEXT, wait SECONDS";
        }
        for (int i = 0; i < frames; i++)
        {
            Host.Frame(Step);
        }
        return Host.Render();
    }

    /// <summary>
    /// Lazy pre-order walk: the transform itself, then each child's whole subtree in child order.
    /// </summary>
    static IEnumerable<Transform> Under(Transform transform)
    {
        yield return transform;
        for (int i = 0; i < transform.childCount; i++)
        {
            foreach (Transform child in Under(transform.GetChild(i)))
            {
                yield return child;
            }
        }
    }

    /// <summary>
    /// The match scene, every field of the scripts filled as the scene file would.
    /// </summary>
    public static Game Match()
    {
        // Every new GameObject adds itself to the host's roots. Without clearing, a second scene
        // would pile onto the first.
        Host.Clear();
        GameObject camera = Make("MainCamera", null);
        camera.AddComponent<Camera>();
        // The host sends OnRenderImage only to behaviours on a Camera's own object, so
        // CameraController has to sit here.
        camera.AddComponent<CameraController>().PostprocessMaterial = new Material();
        canvas = Add<Canvas>("Canvas", null).transform;
        canvas.gameObject.AddComponent<CanvasController>();
        Game game = Add<Game>("Game", null);
        game.MainCamera = camera;
        game.Audio = game.gameObject.AddComponent<AudioSource>();
        // Both panels' labels are named "Sentence". This array must be set before Deck, which
        // hands the same Text objects to the AtomManager.
        game.UISentences = new[] { Label("Sentence", Make("LeftPanel", canvas).transform, ""), Label("Sentence", Make("RightPanel", canvas).transform, "") };
        game.Atoms = Deck(game.UISentences);
        // Each button passes its index to the shared handler: left0 calls OnLeftHandButton(0).
        game.LeftHandButtons = Buttons("left", 2, game.OnLeftHandButton);
        game.RightHandButtons = Buttons("right", 2, game.OnRightHandButton);
        game.CloudButtons = Buttons("cloud", 7, game.OnCloudButton);
        game.PassButtons = new[] { Wire("leftpass", "Pass", game.OnPass), Wire("rightpass", "Pass", game.OnPass) };
        game.FullCup = Blank("FullCup");
        game.EmptyCup = Blank("EmptyCup");
        game.LeftCupRenderer = Wire("lefttea", "Tea", game.OnLeftTee).AddComponent<SpriteRenderer>();
        game.RightCupRenderer = Wire("righttea", "Tea", game.OnRightTee).AddComponent<SpriteRenderer>();
        // Both cups start with the full-cup sprite.
        game.LeftCupRenderer.sprite = game.RightCupRenderer.sprite = game.FullCup;
        // The continue button is not stored on the game; it is reached only through its listener.
        Wire("continue", "Continue", game.OnContinue);
        game.PlayerHP = new float[] { 20, 20 };
        game.HPBars = new[] { Add<Image>("HPBar0", canvas).gameObject, Add<Image>("HPBar1", canvas).gameObject };
        game.HPDestMarker1 = Make("HPDestMarker1", canvas);
        game.HPDestMarker2 = Make("HPDestMarker2", canvas);
        game.Timer = Label("Timer", canvas, "10").gameObject;
        game.Tutorial1 = Label("Tutorial1", canvas, "Tutorial 1/2").gameObject;
        game.Tutorial2 = Label("Tutorial2", canvas, "Tutorial 2/2").gameObject;
        // The host's walk skips inactive objects, so the tutorials print nothing until something
        // activates them.
        game.Tutorial1.SetActive(false);
        game.Tutorial2.SetActive(false);
        // Run's press guard looks for this name. The splash is active from the start, so presses
        // do nothing until something hides it.
        game.SplashScreen = Add<Image>("SplashScreen", canvas);
        game.Animators = new[] { Person("person0"), Person("person1") };
        game.ParrotLeft = Blank("ParrotLeft");
        game.ParrotRight = Blank("ParrotRight");
        game.ParrotDead = Blank("ParrotDead");
        game.Parrot = Drawn("Parrot", null, game.ParrotDead);
        game.Lights = new[] { Drawn("light0", null, Blank("Light")), Drawn("light1", null, Blank("Light")) };
        game.Lights[0].SetActive(false);
        game.Lights[1].SetActive(false);
        // Built inactive at the root, so it is never printed. Instantiate keeps activeSelf, so its
        // copies also start hidden.
        game.PointsPrefab = Label("PointsPrefab", null, "").gameObject;
        game.PointsPrefab.SetActive(false);
        // Gives four one-second clips, intro0 to intro3.
        game.IntroClips = Silent("intro", 4, 1);
        game.OutroClips0 = Silent("outro0-", 2, 1);
        game.OutroClips1 = Silent("outro1-", 3, 1);
        game.TestClips = Silent("word", 3, 0.4f);
        // A count of 1 gives the bare name "wrong", so element 0 is the only clip.
        game.WrongClip = Silent("wrong", 1, 0.5f)[0];
        game.PointsShowClip = Silent("points", 1, 0.5f)[0];
        game.TickClip = Silent("tick", 1, 0.2f)[0];
        game.DamageClip = Silent("damage", 1, 0.5f)[0];
        game.FinalDamageClip = Silent("finaldamage", 1, 1)[0];
        return game;
    }

    /// <summary>
    /// The score-editor scene: one template row in each panel, as AtomEditor.Start expects.
    /// </summary>
    public static AtomEditor Editor()
    {
        // This scene has no SplashScreen, so "press" always searches for buttons here.
        Host.Clear();
        canvas = Add<Canvas>("Canvas", null).transform;
        AtomEditor editor = Add<AtomEditor>("AtomEditor", null);
        // Null sentences: the editor's deck has no sentence labels to fill.
        editor.Atoms = Deck(null);
        editor.LeftPanel = Make("LeftPanel", canvas);
        // Left template row: a Button whose child Text carries the row's text.
        Label("Text", Add<Button>("Row", editor.LeftPanel.transform).transform, "");
        editor.RightPanel = Make("RightPanel", canvas);
        // Right template row: a label and a field under one parent, the shape the "type" command
        // looks for.
        Transform row = Make("Row", editor.RightPanel.transform).transform;
        Label("Label", row, "");
        Add<InputField>("Field", row);
        return editor;
    }

    /// <summary>
    /// A small placeholder deck of 22 cards; each object is named by its card text.
    /// </summary>
    static AtomManager Deck(Text[] sentences)
    {
        AtomManager atoms = Add<AtomManager>("Atoms", null);
        Transform deck = atoms.transform;
        atoms.UISentences = sentences;
        // Each card object is a child of the Atoms object. Counting copies (2 for most, 1 per
        // finisher) gives 4·2 + 4·2 + 2·2 + 2·1 = 22.
        atoms.StartObjects = new[] { Card(deck, "The parrot"), Card(deck, "My brother"), Card(deck, "The shopkeeper"), Card(deck, "You") };
        atoms.EndObjects = new[] { Card(deck, "is dead", "are dead"), Card(deck, "is resting", "are resting"), Card(deck, "sleeps", "sleep"), Card(deck, "complains", "complain") };
        atoms.ConnectorObjects = new[] { Card(deck, "and"), Card(deck, "but") };
        atoms.FinisherObjects = new[] { Card(deck, "no doubt", count: 1, finisherScore: 3), Card(deck, "for sure", count: 1, finisherScore: 2) };
        return atoms;
    }

    /// <summary>
    /// By default a card has no plural form, two copies and a finisher score of 0.
    /// </summary>
    static GameObject Card(Transform deck, string text, string plural = "", int count = 2, float finisherScore = 0)
    {
        Atom atom = Add<Atom>(text, deck);
        atom.Text = text;
        atom.TextPlural = plural;
        atom.Count = count;
        atom.FinisherScore = finisherScore;
        return atom.gameObject;
    }

    /// <summary>
    /// The animated person carries a Cup sprite child, PersonController, a SoundPlayer with laugh
    /// and sigh clips, and an AudioSource. Awake and Start wait for the first frame, so the order
    /// in which the components are added does not matter to them.
    /// </summary>
    static Animator Person(string name)
    {
        Animator person = Add<Animator>(name, null);
        person.gameObject.AddComponent<PersonController>().Cup = Drawn("Cup", person.transform, Blank("Cup"));
        person.gameObject.AddComponent<SoundPlayer>().MyAudioClips = new[] { Silent("laugh", 1, 1)[0], Silent("sigh", 1, 1)[0] };
        person.gameObject.AddComponent<AudioSource>();
        return person;
    }

    static GameObject[] Buttons(string name, int count, Action<int> onClick)
    {
        // i is the lambda's own parameter, so each button's listener keeps its own index.
        return Enumerable.Range(0, count).Select(i => Wire(name + i, "", () => onClick(i))).ToArray();
    }

    /// <summary>
    /// A button on the canvas with a child Text, wired to its handler.
    /// </summary>
    static GameObject Wire(string name, string label, UnityAction onClick)
    {
        // Always a canvas child, so the printout treats it as UI and shows its label and disabled
        // state.
        Button button = Add<Button>(name, canvas);
        Label("Text", button.transform, label);
        button.onClick.AddListener(onClick);
        return button.gameObject;
    }

    static GameObject Make(string name, Transform parent)
    {
        GameObject obj = new GameObject(name);
        obj.transform.parent = parent;
        return obj;
    }

    /// <summary>
    /// The new() constraint matches AddComponent, which builds the component with new.
    /// </summary>
    static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        return Make(name, parent).AddComponent<T>();
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    static GameObject Drawn(string name, Transform parent, Sprite sprite)
    {
        SpriteRenderer renderer = Add<SpriteRenderer>(name, parent);
        renderer.sprite = sprite;
        return renderer.gameObject;
    }

    static Sprite Blank(string name)
    {
        // A sprite here is only a name, which the printout shows.
        return new Sprite { name = name };
    }

    /// <summary>
    /// Silent clips named name, or name0, name1 … when there are several.
    /// </summary>
    static AudioClip[] Silent(string name, int count, float length)
    {
        // Silent("word", 3, 0.4f) gives word0, word1 and word2, each 0.4 s; Silent("laugh", 1, 1)
        // gives a single clip named "laugh".
        return Enumerable.Range(0, count).Select(i => new AudioClip { name = count > 1 ? name + i : name, length = length }).ToArray();
    }
}
