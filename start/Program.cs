using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Plays Unity's part for the game in a console: builds it, steps its frames and turns typed lines into the player's
/// input; prints the log and, when they change, the game mode, the selected object and the texts on show.
/// </summary>
static class Program
{
    static bool logged;
    static string mode, selected;
    static readonly Dictionary<TMP_Text, string> texts = new Dictionary<TMP_Text, string>();

    static int Main()
    {
        CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("fr-FR");
        var dataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        Application.persistentDataPath = string.IsNullOrEmpty(dataDir) ? Path.Combine(Directory.GetCurrentDirectory(), "gamedata") : dataDir;
        EngineHost.Reset();
        EngineHost.FrameRate = 60;
        Debug.Logged += (type, message) => { Console.WriteLine($"[{type}] {message}"); logged = true; };

        GameSetup.Boot();
        Settle();

        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string rest = line.Trim().Substring(words[0].Length).Trim();
            if (words[0] == "quit") break;
            bool done = words[0] switch
            {
                "click" => GameSetup.Click(rest),
                "select" => GameSetup.Select(rest),
                _ => Value(words.Skip(1).ToArray(), out var value) && GameSetup.Press(words[0], value)
            };
            if (!done) Console.WriteLine($"Unknown command or object: {line}");
            Settle();
        }
        return 0;
    }

    /// <summary>No value (a button), one number, or two (a Vector2).</summary>
    static bool Value(string[] words, out object value)
    {
        var numbers = words.Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : float.NaN).ToArray();
        value = numbers.Length == 1 ? numbers[0] : numbers.Length == 2 ? new Vector2(numbers[0], numbers[1]) : null;
        return numbers.Length <= 2 && !numbers.Any(float.IsNaN);
    }

    // Game time runs while the game has something to do: after each typed line the loop steps frames of 1/60 s of
    // game time, without waiting in real time, until nothing shown has changed for 2 s of game time and no scene is
    // loading (at most 60 s). The program answers at once, gives the same output for the same input, and a piped
    // line never lands in the middle of a transition.
    static void Settle()
    {
        for (int quiet = 0, frame = 0; quiet < 120 && frame < 3600 && !Application.quitRequested; frame++)
        {
            EngineHost.Step();
            bool busy = Report() | (GameManager.Instance && GameManager.Instance.IsLoading);
            quiet = busy ? 0 : quiet + 1;
        }
    }

    /// <summary>Prints what changed since the last call; true if anything did.</summary>
    static bool Report()
    {
        bool changed = logged;
        logged = false;
        var gm = GameManager.Instance;
        string newMode = gm ? gm.Mode.ToString() : null;
        if (newMode != mode) { Console.WriteLine($"mode: {mode = newMode}"); changed = true; }
        var es = EventSystem.current;
        var go = es ? es.currentSelectedGameObject : null;
        string newSelected = go ? go.name : "(none)";
        if (newSelected != selected) { Console.WriteLine($"selected: {selected = newSelected}"); changed = true; }
        foreach (var text in UnityEngine.Object.FindObjectsByType<TMP_Text>(FindObjectsSortMode.None))
            if (!texts.TryGetValue(text, out var old) || old != text.text)
            {
                texts[text] = text.text;
                if (!string.IsNullOrEmpty(text.text)) Console.WriteLine($"text {PathOf(text.transform)}: {text.text}");
                changed = true;
            }
        foreach (var gone in texts.Keys.Where(t => !t || !t.isActiveAndEnabled).ToList()) texts.Remove(gone);
        return changed;
    }

    static string PathOf(Transform t) => t.parent ? PathOf(t.parent) + "/" + t.name : t.name;
}
