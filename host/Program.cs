// The start program: does the engine's part (scenes, frames, input, a printed screen) for the game's scripts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace TaxiHost
{
    /// <summary>
    /// Reads host commands from standard input, one per line, and hands each one to a Session. It
    /// stops when input ends, when a command returns false, or when the game requests quit.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Returns 2 on an unrecognised option and 0 otherwise. Options come as flag and value
        /// pairs, so "--data out" sets only the data folder and the other two keep their defaults.
        /// </summary>
        public static int Main(string[] args)
        {
            string data = "data", services = "services", player = "Player";
            // The loop steps two at a time over flag/value pairs. The test i + 1 < Length means a
            // flag is only read when a value follows it.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": data = args[i + 1]; break;
                    case "--services": services = args[i + 1]; break;
                    case "--player": player = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("usage: Host [--data DIR] [--services DIR] [--player NAME]");
                        return 2;
                }
            }
            var session = new Session(data, services, player);
            string line;
            // QuitRequested is checked before each read, so a quit raised by the previous command
            // ends the loop without consuming another input line.
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                // Each command is echoed with a "> " prefix so the output reads as a transcript,
                // with every command placed ahead of what it printed.
                Console.WriteLine("> " + line);
                if (!session.Run(line))
                    break;
            }
            return 0;
        }
    }

    /// <summary>
    /// One run of the game: the folders, the title scene, and the commands of the host.
    /// </summary>
    public class Session
    {
        /// <summary>
        /// Both folders are created if missing and stored as full paths before the two Reset calls.
        /// Scenes.Build is installed as the scene builder before the first LoadScene, so "title"
        /// can be built from code.
        /// </summary>
        public Session(string dataDir, string servicesDir, string playerName)
        {
            EngineHost.DataPath = Directory.CreateDirectory(dataDir).FullName;
            StubServices.Folder = Directory.CreateDirectory(servicesDir).FullName;
            StubServices.PlayerName = playerName;
            EngineHost.Reset();
            StubServices.Reset();
            EngineHost.SceneBuilder = Scenes.Build;
            EngineHost.LoadScene("title");
        }

        /// <summary>Runs one command line; false when the program should end.</summary>
        public bool Run(string line)
        {
            // Splitting drops empty entries, so runs of spaces never give empty words. A blank
            // line does nothing and keeps the session running.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            // rest is the trimmed line after the command word, with its inner spacing kept: "click
            // Big  Button" gives "Big  Button".
            string rest = line.Trim().Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "load": EngineHost.LoadScene(rest); break;
                case "frames":
                    // "frames N" advances N engine frames and stops early once a frame requests
                    // quit.
                    int n = int.Parse(words[1]);
                    for (int i = 0; i < n && !EngineHost.QuitRequested; i++)
                        EngineHost.Frame();
                    break;
                case "screen": Console.Write(Screen()); break;
                case "quit": return false;
                case "click": Button(rest, "OnClick", null); break;
                case "press":
                    // With four or more words, the last two are coordinates and the words between
                    // them form the name. "press LR 120 340" presses "LR" at (120, 340). "press
                    // Start" uses rest as the name and leaves the current touch unchanged.
                    string name = words.Length >= 4 ? string.Join(" ", words, 1, words.Length - 3) : rest;
                    if (words.Length >= 4)
                        UICamera.currentTouch = new UICamera.MouseOrTouch { pos = new Vector2(float.Parse(words[words.Length - 2]), float.Parse(words[words.Length - 1])) };
                    Button(name, "OnPress", true);
                    break;
                case "release": Button(rest, "OnPress", false); break;
                // Key names are parsed ignoring case, so "key escape" gives KeyCode.Escape.
                case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); break;
                case "type":
                    GameObject input = Find(words[1]);
                    // rest begins with the field name, so cutting its length leaves the text:
                    // "type CodeInput abc 1" writes "abc 1".
                    string text = rest.Substring(words[1].Length).Trim();
                    if (input == null) { Console.WriteLine("no such field: " + words[1]); break; }
                    // A UIInput shows its text through its label, so the text goes there. Any
                    // other field is read as a plain UILabel.
                    if (input.GetComponent<UIInput>() != null) input.GetComponent<UIInput>().label.text = text;
                    else input.GetComponent<UILabel>().text = text;
                    break;
                case "answer": NativeDialogs.Answer((MNDialogResult)Enum.Parse(typeof(MNDialogResult), words[1], true)); break;
                // A typed \n becomes a real newline. This is the reverse of the escaping Screen
                // applies to GUI labels, so a label copied from the screen dump can be clicked.
                case "gui": EngineHost.ClickGui(rest.Replace("\\n", "\n")); break;
                case "pause": EngineHost.SendApplicationPause(true); break;
                case "resume": EngineHost.SendApplicationPause(false); break;
                default: Console.WriteLine("unknown command: " + words[0]); break;
            }
            // Returning the quit state lets a command that made the game quit end the loop in
            // Main.
            return !EngineHost.QuitRequested;
        }

        /// <summary>
        /// A button reacts as NGUI lets it: only when it is active, its collider is enabled and its own
        /// widget, if it has one, is enabled.
        /// </summary>
        void Button(string name, string message, object arg)
        {
            // Find puts active objects first, so when several objects share a name, an active one
            // is the one tried.
            GameObject button = Find(name);
            Collider collider = button == null ? null : button.GetComponent<Collider>();
            UIWidget widget = button == null ? null : button.GetComponent<UIWidget>();
            if (button == null || !button.activeInHierarchy || collider == null || !collider.enabled || (widget != null && !widget.enabled))
            {
                Console.WriteLine("cannot press: " + name);
                return;
            }
            // Messages do not require a receiver, so an object without a matching handler is
            // passed over silently. OnPress carries true for press and false for release.
            if (arg == null)
                button.SendMessage(message, SendMessageOptions.DontRequireReceiver);
            else
                button.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// An object by name or by the end of its path; NAME#N takes the N-th (from 0) of several.
        /// Active objects come first.
        /// </summary>
        public static GameObject Find(string name)
        {
            // A '#' only counts after the first character and when followed by a number. "Row#2"
            // looks up the third "Row", while "Row#x" searches for the literal name "Row#x".
            int index = 0, hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index))
                name = name.Substring(0, hash);
            // A name matches either the object's own name or the end of its path, so
            // "MenuPanel/Play" finds only the Play under MenuPanel. OrderBy is stable, so the
            // engine's order is kept within the active group and within the inactive group.
            var found = EngineHost.AllGameObjects()
                .Where(g => g.name == name || PathOf(g).EndsWith("/" + name))
                .OrderBy(g => g.activeInHierarchy ? 0 : 1)
                .ToList();
            // An index past the end of the matches gives null, which Button and "type" report as
            // missing.
            return index < found.Count ? found[index] : null;
        }

        public static string PathOf(GameObject g)
        {
            // Prepends each parent's name while walking up, giving for example "UI
            // Root/MenuPanel/Play".
            string path = g.name;
            for (Transform t = g.transform.parent; t != null; t = t.parent)
                path = t.name + "/" + path;
            return path;
        }

        /// <summary>
        /// What the screen shows: labels and textures of active hierarchies, GUI labels, the open dialog.
        /// </summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            sb.AppendLine("== screen (" + EngineHost.CurrentScene + ") ==");
            // Only objects active in the hierarchy are listed, and on each of them only enabled
            // widgets are printed.
            foreach (GameObject g in EngineHost.AllGameObjects().Where(g => g.activeInHierarchy))
            {
                foreach (UIWidget w in g.GetComponents<UIWidget>())
                {
                    if (!w.enabled)
                        continue;
                    // Alpha is printed only below 1, for example " (alpha 0.50)".
                    string alpha = w.alpha < 1f ? string.Format(" (alpha {0:0.00})", w.alpha) : "";
                    // a tinted label (the player's own leaderboard row, the FPS band) shows its colour
                    Color c = w.color;
                    // Each channel is scaled to 0..255 and truncated. Colour (1, 0.5, 0) prints "
                    // (color FF7F00)" because 0.5 * 255 = 127.5 becomes 127. A white widget prints
                    // no colour.
                    string tint = c.r < 1f || c.g < 1f || c.b < 1f ? string.Format(" (color {0:X2}{1:X2}{2:X2})", (int)(c.r * 255), (int)(c.g * 255), (int)(c.b * 255)) : "";
                    // Labels with empty text are skipped. Textures appear only when they have an
                    // image or a fill below 1, and the fill is printed to two decimals.
                    if (w is UILabel label && !string.IsNullOrEmpty(label.text))
                        sb.AppendLine(PathOf(g) + ": " + label.text.Replace("\n", "\\n") + tint + alpha);
                    else if (w is UITexture tex && (tex.mainTexture != null || tex.fillAmount < 1f))
                        sb.AppendLine(PathOf(g) + " [" + (tex.mainTexture != null ? "texture " + tex.mainTexture.width + "x" + tex.mainTexture.height : "no texture")
                            + (tex.fillAmount < 1f ? string.Format(" fill {0:0.00}", tex.fillAmount) : "") + "]" + alpha);
                }
            }
            // the 3D view during a run: the taxi and the police cars chasing it
            Player taxi = UnityEngine.Object.FindObjectOfType<Player>();
            // View lines appear only when a Player exists and the game panel is active in the
            // hierarchy.
            if (taxi != null && PlayManager.Instance.gameUI.gameObject.activeInHierarchy)
            {
                Vector3 p = taxi.transform.position;
                // Heading is the Y Euler angle in degrees, and speed is the player's RealSpeed to
                // one decimal.
                sb.AppendLine(string.Format("View: taxi at ({0:0.0}, {1:0.0}, {2:0.0}) heading {3:0} speed {4:0.0}", p.x, p.y, p.z, taxi.transform.eulerAngles.y, taxi.RealSpeed));
                foreach (PoliceCar police in UnityEngine.Object.FindObjectsOfType<PoliceCar>())
                    sb.AppendLine(string.Format("View: police car {0:0} away", Vector3.Distance(police.transform.position, p)));
            }
            // Newlines are escaped so each GUI label stays on a single output line.
            foreach (string label in EngineHost.GuiLabels)
                sb.AppendLine("GUI: " + label.Replace("\n", "\\n"));
            if (NativeDialogs.Current != null)
                sb.AppendLine("Dialog: " + NativeDialogs.Current.Replace("\n", "\\n"));
            return sb.ToString();
        }
    }
}
