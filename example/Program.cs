/*
 * Sets up the game's scenes, loads one, then plays it from commands read one per line on standard
 * input, printing what changes on screen. Main takes an optional prefs path and start scene, steps
 * one frame, then passes each non-blank, non-"#" line to Run until input ends or the game asks to
 * quit. Run turns each command into Player or Input actions, each usually followed by a frame.
 * After every step, Frames prints only what differs from the last frame, using the dictionaries of
 * texts, sprites, sounds and shots seen so far.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    // The start: builds the scenes as the Unity player would, loads the title scene and plays it by the player's
    // commands on standard input (one a line), printing what the screen shows.
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The prefs path is read only when "--prefs" is the very first argument and a value
            // follows it.
            if (args.Length > 1 && args[0] == "--prefs") PlayerPrefs.path = args[1];
            Scenes.Register();
            Host.sceneLoaded += n => Console.WriteLine("== scene " + n + " ==");
            // "--scene" may appear anywhere; if it is the last argument, with no name after it,
            // the default start scene loads.
            int scene = Array.IndexOf(args, "--scene");
            Host.LoadScene(scene >= 0 && scene + 1 < args.Length ? args[scene + 1] : Scenes.Start);
            // One frame runs first so the opening screen is printed before any command is read.
            Frames(1);
            string line;
            while (!Host.quitRequested && (line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and "#" comment lines are skipped without being echoed.
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            // When input ends first, about two more seconds are played: a 0.5 s frame time gives
            // CeilToInt(4) = 4 frames.
            if (!Host.quitRequested) Frames(Mathf.CeilToInt(2f / Host.frameTime));
            return 0;
        }

        /// <summary>
        /// The last text seen for each UI Text, so a label is printed only when its text changes.
        /// </summary>
        static readonly Dictionary<Text, string> shown = new Dictionary<Text, string>();
        /// <summary>
        /// The last sprite name seen for each Image, or null when it had none.
        /// </summary>
        static readonly Dictionary<Image, string> icons = new Dictionary<Image, string>();

        /// <summary>
        /// Stops early if the game asks to quit partway through, and prints after every step.
        /// </summary>
        static void Frames(int n) { for (int i = 0; i < n && !Host.quitRequested; i++) { Host.Step(); PrintScreen(); PrintShots(); } }

        // Each active UI text whose text changed since the last frame.
        static void PrintScreen()
        {
            foreach (var t in Object.FindObjectsOfType<Text>())
            {
                // A disabled text is skipped and its entry left as it was. An empty text is
                // recorded but not printed, so the same text printed again later shows up.
                if (!t.enabled || (shown.TryGetValue(t, out var old) && old == t.text)) continue;
                shown[t] = t.text;
                if (t.text.Length > 0) Console.WriteLine("[" + t.name + "] " + t.text);
            }
            // Destroyed or inactive texts are dropped, so their text prints again when they
            // return. Keys are copied first because a dictionary can't be changed while it is
            // being looped over.
            foreach (var t in shown.Keys.ToArray()) if (!t || !t.gameObject.activeInHierarchy) shown.Remove(t);
            foreach (var i in Object.FindObjectsOfType<Image>())
            {
                var s = i.sprite != null ? i.sprite.name : null;
                if (!i.enabled || icons.TryGetValue(i, out var was) && was == s) continue;
                icons[i] = s;
                // Labelled parent/name; with no parent, the part before the slash is empty.
                if (s != null) Console.WriteLine("[" + i.transform.parent?.name + "/" + i.name + "] " + s);
            }
            foreach (var i in icons.Keys.ToArray()) if (!i || !i.gameObject.activeInHierarchy)
            {
                if (!i && icons[i] != null) Console.WriteLine("(" + icons[i] + " gone)");     // destroyed, as a buff's icon when the buff ends
                icons.Remove(i);
            }
            foreach (var a in Object.FindObjectsOfType<AudioSource>())
            {
                // A source counts as playing only when it has a clip. Only the change to playing
                // is printed; stopping is recorded silently.
                bool on = a.isPlaying && a.clip != null;
                if (playing.TryGetValue(a, out var was) && was == on) continue;
                playing[a] = on;
                if (on) Console.WriteLine("(" + a.name + " plays " + a.clip.name + ")");
            }
        }
        static readonly Dictionary<AudioSource, bool> playing = new Dictionary<AudioSource, bool>();

        // Thrown 2D shots (a sprite each): where one comes out and where it is gone (hit or at the end of its life).
        static void PrintShots()
        {
            foreach (var s in Object.FindObjectsOfType<Shot2D>())
            {
                // A shot is announced only on the first frame it is seen. Its position is stored
                // on every frame, so the "gone" line can report the last place it was seen.
                if (!flying.ContainsKey(s)) Console.WriteLine("(shot " + s.name + " out at " + At(s.transform.position) + ")");
                flying[s] = s.transform.position;
            }
            foreach (var s in flying.Keys.ToArray()) if (!s || !s.gameObject.activeInHierarchy) { Console.WriteLine("(shot " + s.name + " gone at " + At(flying[s]) + ")"); flying.Remove(s); }
        }
        static readonly Dictionary<Shot2D, Vector3> flying = new Dictionary<Shot2D, Vector3>();
        /// <summary>
        /// One decimal in invariant culture, e.g. (2.04, -3) gives "2.0,-3.0".
        /// </summary>
        static string At(Vector3 p) => p.x.ToString("0.0", CultureInfo.InvariantCulture) + "," + p.y.ToString("0.0", CultureInfo.InvariantCulture);

        /// <summary>
        /// Invariant culture, so "0.5" parses the same whatever the machine's locale.
        /// </summary>
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>
        /// c[0] is the command word. A missing argument, a bad number or an unknown key name lands
        /// in the catch below and prints "? bad command" instead of ending the run.
        /// </summary>
        public static void Run(string[] c)
        {
            try
            {
                switch (c[0])
                {
                    case "click": if (!Player.Click(string.Join(" ", c.Skip(1)))) Console.WriteLine("? no button on screen: " + string.Join(" ", c.Skip(1))); Frames(1); break;
                    case "type": if (!Player.Type(string.Join(" ", c.Skip(1)))) Console.WriteLine("? no input field on screen"); Frames(1); break;
                    // Splits on the whole word " to ", so "drag a to b" gives "a" and "b"; a label
                    // that itself contains " to " gives more than two parts and is rejected.
                    case "drag": var to = string.Join(" ", c.Skip(1)).Split(" to "); if (to.Length != 2 || !Player.Drag(to[0], to[1])) Console.WriteLine("? nothing to drag there: " + string.Join(" ", c.Skip(1))); Frames(1); break;
                    case "frames": Frames(int.Parse(c[1])); break;
                    case "seed": UnityEngine.Random.InitState(int.Parse(c[1])); break;   // the host seeds Unity's Random, so a random pick repeats
                    // Seconds are turned into frames and rounded up, so any wait of more than 0 s
                    // runs at least one frame.
                    case "wait": Frames(Mathf.CeilToInt(F(c[1]) / Host.frameTime)); break;
                    // The key is down for one frame and up on the next, so both the press and the
                    // release are seen.
                    case "key": Input.SetKey(Key(c[1]), true); Frames(1); Input.SetKey(Key(c[1]), false); Frames(1); break;
                    case "hold" when Enum.TryParse<KeyCode>(c[1], true, out var k): Input.SetKey(k, true); Frames(int.Parse(c[2])); Input.SetKey(k, false); Frames(1); break;
                    // Used when c[1] isn't a key name: every word between "hold" and the last is
                    // the button label, e.g. "hold Fire now 10" holds "Fire now" for 10 frames. If
                    // nothing is pressed, no frame runs.
                    case "hold":
                        var button = string.Join(" ", c.Skip(1).Take(c.Length - 2));
                        if (!Player.Press(button)) { Console.WriteLine("? no button to hold: " + button); break; }
                        Frames(int.Parse(c[c.Length - 1])); Player.Release(button); Frames(1);
                        break;
                    case "slide": if (!Player.Slide(c[1], F(c[2]))) Console.WriteLine("? no slider on screen: " + c[1]); Frames(1); break;
                    case "axis": Input.SetAxis(string.Join(" ", c[1..^1]), F(c[^1])); Frames(1); break;   // the value is the last word: "Mouse X" has a space
                    case "mouse":
                        Input.SetMousePosition(new Vector3(F(c[1]), F(c[2])));
                        // Any fourth word other than "down" releases mouse button 0.
                        if (c.Length > 3) Input.SetMouseButton(0, c[3] == "down");
                        Frames(1);
                        break;
                    default: Console.WriteLine("? unknown command: " + c[0]); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine("? bad command: " + string.Join(" ", c));
            }
        }

        /// <summary>
        /// The name is matched ignoring case; an unknown name throws an ArgumentException, which
        /// Run reports.
        /// </summary>
        static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }
}
