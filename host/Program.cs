// The start: does Unity's part. It sets the platform flags and the data folder, registers the
// scenes, loads the main scene, then runs frames and reads typed commands from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Crossing.Effects;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Traffic;
using cydarel.Interface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Crossing.Host
{
    /// <summary>
    /// Main drives everything from the command line and standard input; Run, Find, Pointer and
    /// Screen are public or used so the typed commands can reach the scene.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed to standard error on a bad flag and to standard output after an unknown command.
        /// </summary>
        public const string Usage =
            "usage: dotnet run --project host [--data DIR] [--editor] [--mobile] [--version X.Y.Z]\n" +
            "commands: frames N | seconds S | click BUTTON | type FIELD TEXT | axis NAME VALUE | key KEY 0|1\n" +
            "          | tilt X Y Z | pointer CONTROL enter|exit|down|up|click [X Y] | screen | quit";

        /// <summary>
        /// Returns 2 on the first unrecognised flag, before any scene is loaded, and 0 once input
        /// ends or quit is typed.
        /// </summary>
        public static int Main(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data":
                        // args[++i] consumes the following argument as the value; a relative
                        // folder is resolved against the current directory.
                        Application.persistentDataPath = Path.GetFullPath(args[++i]);
                        break;
                    case "--editor":
                        // --editor and --mobile each set platform, so when both are given the
                        // later flag decides platform while both booleans end up true.
                        Application.isEditor = true;
                        Application.platform = RuntimePlatform.LinuxEditor;
                        break;
                    case "--mobile":
                        Application.isMobilePlatform = true;
                        Application.platform = RuntimePlatform.Android;
                        break;
                    case "--version":
                        Application.version = args[++i];
                        break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }
            Scenes.Register();
            SceneManager.LoadScene(Scenes.Main);
            string line;
            // ReadLine returns null at end of input, which ends the loop just as quit does.
            while ((line = Console.In.ReadLine()) != null)
            {
                if (!Run(line))
                {
                    break;
                }
            }
            // Preferences are saved on both exits, end of input and quit.
            PlayerPrefs.Save();
            return 0;
        }

        /// <summary>Runs one typed command; false on quit.</summary>
        public static bool Run(string line)
        {
            // Splitting on single spaces with empty entries removed lets words be separated by any
            // run of spaces.
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped as comments.
            if (w.Length == 0 || w[0].StartsWith("#"))
            {
                return true;
            }
            // Only these four kinds are caught: a missing word gives IndexOutOfRange, a bad number
            // FormatException, an unknown key ArgumentException, an absent control
            // InvalidOperationException; each is printed and reading continues.
            try
            {
                switch (w[0])
                {
                    case "frames":
                        EngineLoop.Run(int.Parse(w[1]));
                        break;
                    case "seconds":
                        // Seconds become frames at 60 per second, rounded up: 0.5 gives 30 frames,
                        // 1.01 gives 60.6 and so 61.
                        EngineLoop.Run((int)Math.Ceiling(Number(w[1]) * 60f));
                        break;
                    case "click":
                        // The click goes straight to the button's handler, then one frame is
                        // stepped so its results show before the next command.
                        Button button = Find<Button>(w[1]);
                        button.OnPointerClick(new PointerEventData(EventSystem.current));
                        EngineLoop.Step();
                        break;
                    case "type":
                        InputField field = Find<InputField>(w[1]);
                        // Everything after the field name is rejoined with single spaces, so runs
                        // of spaces in the text collapse; onEndEdit is then raised as if editing
                        // finished.
                        field.text = string.Join(" ", w.Skip(2));
                        field.onEndEdit.Invoke(field.text);
                        break;
                    case "axis":
                        Input.SetAxis(w[1], Number(w[2]));
                        break;
                    case "key":
                        // The key name is matched case-insensitively; any state other than "0"
                        // counts as pressed.
                        Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true), w[2] != "0");
                        break;
                    case "tilt":
                        Input.acceleration = new Vector3(Number(w[1]), Number(w[2]), Number(w[3]));
                        break;
                    case "pointer":
                        Pointer(w);
                        break;
                    case "screen":
                        Console.Out.Write(Screen());
                        break;
                    case "quit":
                        return false;
                    default:
                        Console.Out.WriteLine("unknown command: " + w[0] + "\n" + Usage);
                        break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is InvalidOperationException)
            {
                Console.Out.WriteLine("error: " + e.Message);
            }
            return true;
        }

        /// <summary>
        /// Invariant culture makes "0.5" parse the same whatever the machine's locale.
        /// </summary>
        private static float Number(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>The active component of type T on the object with the given name.</summary>
        public static T Find<T>(string name) where T : Component
        {
            // FindObjectsOfType returns active objects only; with several of the same name the
            // first one returned is used.
            T found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);
            if (found == null)
            {
                throw new InvalidOperationException("no active " + typeof(T).Name + " named " + name);
            }
            return found;
        }

        private static void Pointer(string[] w)
        {
            // Any active object with that name can be targeted, since every GameObject has a
            // Transform.
            GameObject target = Find<Transform>(w[1]).gameObject;
            PointerEventData data = new PointerEventData(EventSystem.current);
            // A position is set only when both X and Y are given, that is at least five words.
            if (w.Length > 4)
            {
                data.position = new Vector2(Number(w[3]), Number(w[4]));
            }
            // Every component that implements the chosen handler gets the event; the others give
            // null from the as cast and are skipped. Since Transform is always present, an unknown
            // event name always throws, and Run reports it.
            foreach (Component c in target.GetComponents<Component>())
            {
                switch (w[2])
                {
                    case "enter": (c as IPointerEnterHandler)?.OnPointerEnter(data); break;
                    case "exit": (c as IPointerExitHandler)?.OnPointerExit(data); break;
                    case "down": (c as IPointerDownHandler)?.OnPointerDown(data); break;
                    case "up": (c as IPointerUpHandler)?.OnPointerUp(data); break;
                    case "click": (c as IPointerClickHandler)?.OnPointerClick(data); break;
                    default: throw new ArgumentException("unknown pointer event " + w[2]);
                }
            }
        }

        /// <summary>Each active menu's current screen with its visible texts and buttons, then each speech bubble on show.</summary>
        public static string Screen()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (Menu menu in UnityEngine.Object.FindObjectsOfType<Menu>())
            {
                MenuScreen current = menu.CurrentScreen;
                // One header line per active Menu: its name and current screen, or "-" when it has
                // none.
                sb.AppendLine("[" + menu.name + "] " + (current ? current.name : "-"));
                if (!current)
                {
                    continue;
                }
                foreach (Component c in current.GetComponentsInChildren<Component>())
                {
                    // A zero X scale anywhere up the hierarchy makes lossyScale.x zero, and such
                    // components are treated as hidden.
                    if (c.transform.lossyScale.x == 0f)
                    {
                        continue;
                    }
                    if (c is Button b)
                    {
                        Text label = b.GetComponentInChildren<Text>();
                        // A button prints its name, its first child Text in quotes when it has
                        // one, and "(off)" when not interactable.
                        sb.AppendLine("  button " + b.name + (label ? " \"" + label.text + "\"" : string.Empty) + (b.interactable ? string.Empty : " (off)"));
                    }
                    else if (c is Text t && t.enabled && !string.IsNullOrEmpty(t.text) && !t.GetComponentInParent<Button>())
                    {
                        // Newlines become " / " so each text stays on one output line.
                        sb.AppendLine("  text " + t.name + ": " + t.text.Replace("\n", " / "));
                    }
                    else if (c is InputField f)
                    {
                        sb.AppendLine("  field " + f.name + ": " + f.text);
                    }
                }
            }
            foreach (DialogEffect bubble in UnityEngine.Object.FindObjectsOfType<DialogEffect>())
            {
                Transform target = bubble.TargetTransform;
                // The speaker is the nearest Pedestrian above the target, else the nearest Car,
                // else the target itself; with no target it prints "-".
                Component speaker = target ? (Component)target.GetComponentInParent<Pedestrian>() ?? target.GetComponentInParent<Car>() : null;
                sb.AppendLine("[Speech] " + (speaker ? speaker.name : target ? target.name : "-") + ": " + bubble.GetComponentInChildren<Text>().text.Replace(Environment.NewLine, " / "));
            }
            return sb.ToString();
        }
    }
}
