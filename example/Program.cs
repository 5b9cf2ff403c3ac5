/*
 * Drives the game from standard input: it registers the scene builders, loads MainMenu, then reads
 * one command per line until input ends or Application.Quit sets Host.QuitRequested. Run turns
 * each non-blank line into a click, key press, slider or velocity change, and then advances one
 * frame so the scripts' Update sees it. Register must come before LoadScene, because LoadScene
 * looks the name up among registered builders.
 */
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part. Loads MainMenu, then turns typed commands into clicks, key
/// presses and mouse clicks, and runs the frames.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Host.LoadScene("MainMenu");
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries drops extra spaces, so "  slide  Volume -20" gives three words,
            // and a line of only spaces gives none and is skipped.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0)
            {
                Console.WriteLine("> " + line.Trim());
                string said = Run(words);
                if (said != "")
                {
                    Console.WriteLine(said);
                }
            }
        }
    }

    // Runs one command; returns what it says back, or an empty string
    static string Run(string[] words)
    {
        // The second word names the object for clickon, slide and push; Host.Find gives null when
        // no live object has that name, which sends those commands to default.
        GameObject target = words.Length > 1 ? Host.Find(words[1]) : null;
        switch (words[0])
        {
            // Each when guard also checks the word count, so "click" alone or "push Ball 1 2"
            // falls through to the unknown-command reply.
            case "click" when words.Length == 2:
                string refused = Host.ClickButton(words[1]);
                if (refused != null)
                {
                    return "refused: " + refused;
                }
                break;
            case "key" when words.Length == 2:
                if (!Enum.TryParse(words[1], out KeyCode key))
                {
                    return "unknown key " + words[1];
                }
                Host.PressKey(key);
                break;
            case "clickon" when target != null:
                // Projects the object onto the camera's screen and clicks there; e.g. an object at
                // (2, 1, 0) seen by a camera at (0, 1, -10) maps to (1160, 540, 10), whose ray
                // starts at (2, 1, -10) and runs along +z into it.
                Host.ClickAt(Camera.main.WorldToScreenPoint(target.transform.position));
                break;
            case "slide" when words.Length == 3 && target?.GetComponent<Slider>() != null:
                if (!Host.Visible(target))
                {
                    return "refused: " + words[1] + " is hidden";
                }
                target.GetComponent<Slider>().value = Number(words[2]);
                break;
            case "push" when words.Length == 5 && target?.GetComponent<Rigidbody>() != null:
                target.GetComponent<Rigidbody>().velocity = new Vector3(Number(words[2]), Number(words[3]), Number(words[4]));
                break;
            case "wait" when words.Length == 2:
                // Runs round(seconds / 0.02) frames, so "wait 1" is 50 frames; it returns before
                // the single frame below.
                Host.Run(Number(words[1]));
                return "";
            case "show":
                return Show();
            default:
                return "unknown command, or no such object: " + string.Join(" ", words);
        }
        // One frame after each action, so a key or click is read by that frame's Update and
        // cleared at its end.
        Host.Frame();
        return "";
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same under any locale; a word that is not a number
    /// throws FormatException.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    // What a player would see on the screen
    static string Show()
    {
        GameObject[] objects = Host.Objects.ToArray();
        string shown = "scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "\n";
        foreach (GameObject o in objects.Where(o => o.GetComponent<TMP_Text>() != null && Host.Visible(o)))
        {
            shown += $"text {o.name}: {o.GetComponent<TMP_Text>().text.Trim().Replace("\n", " | ")}\n";
        }
        foreach (PlayerMover player in UnityEngine.Object.FindObjectsOfType<PlayerMover>())
        {
            shown += $"{player.name} at {player.transform.position}, waypoint {player.CurrentWaypointIndex}\n";
        }
        foreach (Renderer book in objects.Select(o => o.GetComponent<Renderer>()).Where(r => r != null))
        {
            // A book counts as glowing when any live object is parented directly to it.
            bool glowing = objects.Any(o => o.transform.parent == book.transform);
            shown += $"{book.name}: {book.material?.name}{(glowing ? ", glowing" : "")}\n";
        }
        foreach (string name in new[] { "Ball", "MainCamera" }.Where(n => Host.Find(n) != null))
        {
            shown += $"{name} at {Host.Find(name).transform.position}\n";
        }
        if (Host.Find("SettingsCanvas") != null)
        {
            shown += "settings: " + (Host.Find("SettingsCanvas").GetComponent<Canvas>().enabled ? "shown" : "hidden") + "\n";
        }
        if (Host.Find("Checklist") != null)
        {
            shown += "checklist: " + (Host.Find("Checklist").activeSelf ? "shown" : "hidden") + "\n";
        }
        Scenes.Mixer.GetFloat("BG_Music", out float volume);
        return shown + "BG_Music: " + volume.ToString(CultureInfo.InvariantCulture);
    }
}
