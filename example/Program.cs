/*
 * Drives the built Scene from standard input: Run turns each line into engine frames, axis values,
 * key presses or UI calls, and after every accepted command the Status line is printed. One frame
 * runs before the first read, so the leaderboard printed first is read after the scripts have
 * started. The leaderboard is printed again whenever a command makes the game over screen appear.
 * The loop ends at end of input or once the quitting event fires, and a line Run rejects prints
 * the usage text instead of a status.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Does the engine's part: builds the scene and plays it from typed commands, one a line. A frame
/// is 0.02 s.
/// </summary>
public static class Program
{
    private const string Usage = "usage: play | next | prev | quit | hold AXIS=VALUE ... FRAMES | press R|Space | wait FRAMES | name TEXT";

    public static void Main()
    {
        bool quit = false;
        // The handler only sets the flag. The loop checks it before reading another line, and the
        // else-if below checks it so no status follows the quit command itself.
        Application.quitting += () => quit = true;
        Scene scene = new Scene();
        Engine.Frame();
        Console.WriteLine(Leaderboard(scene));
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // Taken before the command runs, so the leaderboard is reprinted only when this
            // command turns the screen on, not on every command while it stays up.
            bool over = scene.gameOverScreen.activeSelf;
            if (!Run(scene, line.Trim()))
            {
                Console.WriteLine(Usage);
            }
            else if (!quit)
            {
                Console.WriteLine(Status(scene));
                if (!over && scene.gameOverScreen.activeSelf)
                {
                    Console.WriteLine(Leaderboard(scene));
                }
            }
        }
    }

    /// <summary>
    /// Runs one command; false when it is not one.
    /// </summary>
    public static bool Run(Scene scene, string line)
    {
        // Empty entries are dropped, so repeated spaces are harmless. A blank line has no first
        // word, reaches the default case and gets the usage text.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 0;
        switch (words.FirstOrDefault())
        {
            // "play" has no guard, so words after it are ignored. The 150 frames are 3 s of game
            // time at 0.02 s each, then EndTransition is called on every car behaviour that
            // defines it.
            case "play":
                scene.mainMenu.PlayGame();
                Frames(150);
                scene.car.SendMessage("EndTransition");
                return true;
            case "next" when words.Length == 1:
                scene.changeMaterial.NextMaterial();
                return true;
            case "prev" when words.Length == 1:
                scene.changeMaterial.PreviousMaterial();
                return true;
            case "quit" when words.Length == 1:
                scene.mainMenu.QuitGame();
                return true;
            // A negative count parses and is accepted but runs no frame.
            case "wait" when words.Length == 2 && int.TryParse(words[1], out frames):
                Frames(frames);
                return true;
            // Any KeyCode member name matches, case-sensitively, not only the two in the usage
            // text, and Enum.TryParse also accepts a numeric string. The one frame after Press is
            // the only one in which the key reads as down, because pressed keys are cleared at the
            // end of each frame.
            case "press" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key):
                Engine.Press(key);
                Engine.Frame();
                return true;
            // Returns true even when the panel is hidden and nothing happens, so no usage text is
            // printed.
            case "name":
                // A hidden button can't be clicked.
                if (scene.highscorePanel.activeSelf)
                {
                    // The trimmed line starts with "name", so everything after those four letters,
                    // inner spaces kept, becomes the name; "name" alone submits an empty string.
                    scene.nameField.text = line.Substring(4).Trim();
                    scene.confirmButton.onClick.Invoke();
                }
                return true;
            // The last word is the frame count and each word between is an AXIS=VALUE pair: "hold
            // Vertical=1 Horizontal=-0.5 50" drives two axes for 50 frames, 1 s.
            case "hold" when words.Length > 2 && int.TryParse(words[words.Length - 1], out frames):
                string[][] axes = words.Skip(1).Take(words.Length - 2).Select(w => w.Split('=')).ToArray();
                // Every pair is checked before any axis is set, so one bad pair such as "Vertical"
                // or "a=1=2" rejects the whole command with no input changed. The invariant
                // culture makes "0.5" parse with a dot in any locale.
                if (axes.Any(a => a.Length != 2 || !float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
                {
                    return false;
                }
                foreach (string[] axis in axes)
                {
                    Engine.SetAxis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture));
                }
                Frames(frames);
                // Each held axis returns to 0, not to the value it had before the command.
                foreach (string[] axis in axes)
                {
                    Engine.SetAxis(axis[0], 0);
                }
                return true;
            default:
                return false;
        }
    }

    public static string Status(Scene scene)
    {
        // The HUD counts as shown only when its object is active and its canvas enabled. Hidden
        // panels give null and are filtered out below.
        string[] shows = { scene.menu.activeSelf ? "menu" : null, scene.hud.activeSelf && scene.hudCanvas.enabled ? "HUD" : null, scene.gameOverScreen.activeSelf ? "game over" : null, scene.highscorePanel.activeSelf ? "highscore panel" : null };
        string sounds = string.Join(", ", scene.sounds.Where(s => s.isPlaying).Select(s => s.gameObject.name));
        // The volume is appended only when the mixer reports an EngineVolume parameter.
        if (scene.mixer.GetFloat("EngineVolume", out float volume))
        {
            sounds += $" (EngineVolume {volume} dB)";
        }
        // Speed is velocity magnitude times 3.6, so 25 gives 90 km/h. The tank reads red only when
        // its color equals Color.red field by field; any other color prints green.
        return string.Join(" | ",
            "timer " + scene.timerText.text,
            scene.scoreText.text,
            "coins " + scene.coinText.text,
            "checkpoint " + scene.checkpointText.text,
            $"fuel {scene.fuelGauge.fillAmount:0.000} {(scene.tankColor.color.Equals(Color.red) ? "red" : "green")}",
            $"quest {scene.questText.text} {scene.questProgress.text}",
            "stage " + scene.roadSpawner.stage,
            $"x {scene.car.transform.position.x:0.0} z {scene.car.transform.position.z:0.0}",
            $"{scene.body.velocity.magnitude * 3.6f:0} km/h",
            "paint " + scene.car.GetComponent<Renderer>().materials[0].name,
            "shows " + string.Join(", ", shows.Where(s => s != null)),
            "sounds " + sounds);
    }

    public static string Leaderboard(Scene scene)
    {
        // Reads the Name and Score text under each child in child order, skips rows with an empty
        // name and numbers the rest from 1, so an empty row mid-list leaves no gap in the numbers.
        var rows = Enumerable.Range(0, scene.leaderboard.childCount).Select(i => scene.leaderboard.GetChild(i))
            .Select(row => (name: row.Find("Name").GetComponent<TMPro.TextMeshProUGUI>().text, score: row.Find("Score").GetComponent<TMPro.TextMeshProUGUI>().text))
            .Where(row => row.name != "").Select((row, i) => $"{i + 1}. {row.name} {row.score}");
        return "leaderboard: " + (rows.Any() ? string.Join(", ", rows) : "empty");
    }

    private static void Frames(int count)
    {
        // A count of zero or less runs no frame.
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }
}
