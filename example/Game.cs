// The start: builds in code the scene that Unity would load, from the classes of src/, and passes
// a player's input on to it, one command a line on standard input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Game
{
    public static GameObject diceButton, rollButton, logo;

    /// <summary>
    /// The loop checks Application.quitting before reading the next line, so with the lines "add",
    /// "esc", "add" the last one is never run.
    /// </summary>
    public static void Main()
    {
        Build();
        string line;
        while (!Application.quitting && (line = Console.ReadLine()) != null) Console.WriteLine(Do(line));
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };

    public static void Build()
    {
        // Reset comes first, so a second Build, as each test makes, starts with an empty scene,
        // frame 0 and no coroutines.
        PlayerLoop.Reset();
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>();
        var cameraScript = camera.AddComponent<CameraScript>();
        cameraScript.deleteSound = Clip("delete");
        cameraScript.deleteAllSound = Clip("delete all");

        var score = new GameObject("ScoreText");
        score.AddComponent<Text>();
        score.AddComponent<Results>().diceOnBoard = new int[0];

        // Out of the scene, Glow gets no Start or Update and Find misses it; only copies made from
        // it join the scene.
        var glow = PlayerLoop.Asset(new GameObject("Glow"));
        glow.AddComponent<Renderer>();

        var dice = new GameObject("Dice") { tag = "Dice" };
        var throwDice = dice.AddComponent<ThrowDice>();
        for (int i = 0; i < 6; i++) throwDice.sounds[i] = Clip("collision " + (i + 1));
        throwDice.freezeSound = Clip("freeze");
        throwDice.unfreezeSound = Clip("unfreeze");
        throwDice.glowSprite = glow;
        dice.AddComponent<Rigidbody>();
        dice.AddComponent<AudioSource>();
        dice.AddComponent<Renderer>();
        // Face markers at the face centres; opposite faces add up to 7.
        Vector3[] faces = { new Vector3(0, 0.5f, 0), new Vector3(0, 0, 0.5f), new Vector3(0.5f, 0, 0) };
        for (int face = 1; face <= 6; face++)
        {
            var marker = new GameObject(face.ToString()).transform;
            marker.parent = dice.transform;
            // A face f above 3 takes entry 6 − f negated: 4 gets (−0.5, 0, 0), opposite 3, and 6
            // gets (0, −0.5, 0), opposite 1.
            marker.localPosition = face <= 3 ? faces[face - 1] : faces[6 - face] * -1;
        }
        // The die becomes an asset only after its markers are attached, so that Asset takes them
        // out of the scene with it.
        PlayerLoop.Asset(dice);

        diceButton = new GameObject("DiceButton");
        diceButton.transform.position = new Vector3(1, 6, 0);
        var hit = diceButton.AddComponent<diceButtonHit>();
        hit.diceToSpan = dice;
        hit.clickSound = Clip("click");
        diceButton.AddComponent<diceButton>();
        // Without gravity the stub's Step never lands the button, so it gets no table friction and
        // no OnCollisionEnter.
        diceButton.AddComponent<Rigidbody>().useGravity = false;
        diceButton.AddComponent<AudioSource>();

        rollButton = new GameObject("RollButton");
        rollButton.AddComponent<RollButton>();
        new GameObject("Left Wall").AddComponent<WallScript>().pos = -1;
        new GameObject("Right Wall").AddComponent<WallScript>().pos = 1;
        logo = new GameObject("Logo");
        logo.AddComponent<Logo>();
        logo.AddComponent<Renderer>();
        // One frame runs every Start before the first command comes in.
        PlayerLoop.Frame();
    }

    /// <summary>
    /// Searches the scene only, so the prefab never matches; the result is null if no die holds the
    /// slot.
    /// </summary>
    public static GameObject Die(int slot) =>
        GameObject.FindGameObjectsWithTag("Dice").FirstOrDefault(g => g.GetComponent<ThrowDice>().arrayPosition == slot);

    public static void Wait(float seconds)
    {
        // Runs round(seconds / 0.02) frames, for example 75 for 1.5 s and 5 for 0.1 s, and ends
        // early once the game quits.
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime) && !Application.quitting; i++) PlayerLoop.Frame();
    }

    /// <summary>Carries out one command and tells the time, the slots and the score text.</summary>
    public static string Do(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int slot = -1;
        var die = words.Length == 2 && int.TryParse(words[1], out slot) ? Die(slot) : null;
        // The key is the first word plus the word count: "tap 0" gives "tap2", and a blank line
        // gives "0", which falls to default.
        switch (words.FirstOrDefault() + words.Length)
        {
            case "add1":
                diceButton.SendMessage("OnMouseDown");
                break;
            case "tap2" when die != null:
            case "hold2" when die != null:
                die.SendMessage("OnMouseDown");
                Wait(words[0] == "tap" ? 0.1f : 1.5f);
                // The release is sent only if the same die still holds the slot; if the press
                // removed it from the scene, no release is sent.
                if (Die(slot) == die) die.SendMessage("OnMouseUp");
                return Status();
            case "roll1":
                rollButton.GetComponent<RollButton>().ShakeDice();
                break;
            case "shake1":
                var still = Input.acceleration;
                // A one-frame jump of (2, 2, 0), after which the old value comes back.
                Input.acceleration = still + new Vector3(2, 2, 0);
                PlayerLoop.Frame();
                Input.acceleration = still;
                return Status();
            case "wipe1":
                // Frame clears touches, so they last one frame.
                Input.touches = new[] { new Touch { phase = TouchPhase.Began }, new Touch { phase = TouchPhase.Began } };
                break;
            // Invariant culture reads "0.02" on any locale; a word that is not a number goes to
            // default.
            case "wait2" when float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                Wait(seconds);
                return Status();
            case "esc1":
                Input.keyDown = KeyCode.Escape;
                break;
            default:
                return "unknown command or die: " + line;
        }
        PlayerLoop.Frame();
        return Status();
    }

    static string Status()
    {
        var score = GameObject.Find("ScoreText");
        var text = score.GetComponent<Text>();
        return $"{Time.time:F2}s dice [{string.Join(", ", score.GetComponent<Results>().diceOnBoard)}] score '{text.text}' alpha {text.color.a:F2}";
    }
}
