// Stand-in for UnityEngine's Input, KeyCode, LayerMask and GUI (IMGUI labels and buttons driven by the host).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Only Escape is defined here, unlike Unity's KeyCode with its full set of keys.
    /// </summary>
    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => EngineHost.s_keysDown.Contains(key);
    }

    public struct LayerMask
    {
        int m_mask;
        public static implicit operator int(LayerMask m) => m.m_mask;
        public static implicit operator LayerMask(int v) => new LayerMask { m_mask = v };

        static Dictionary<int, string> s_layers;
        static string s_loadedFrom;
        internal static void ClearCache() { s_layers = null; s_loadedFrom = null; }
        static Dictionary<int, string> Layers()
        {
            string file = Path.Combine(EngineHost.ProjectSettingsPath ?? "", "TagManager.txt");
            if (s_layers != null && s_loadedFrom == file) return s_layers;
            var d = new Dictionary<int, string>();
            if (File.Exists(file))
            {
                foreach (var raw in File.ReadAllLines(file))
                {
                    var line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    int sp = line.IndexOf(' ');
                    if (sp > 0 && int.TryParse(line.Substring(0, sp), out int n)) d[n] = line.Substring(sp + 1).Trim();
                }
            }
            else
            {
                string[] defaultLayers = { "0 Default", "1 TransparentFX", "2 Ignore Raycast", "4 Water", "5 UI", "8 Player", "9 Car", "10 Police", "11 Building", "12 Ground", "13 Item", "14 Environment" };
                foreach (var l in defaultLayers) { int sp = l.IndexOf(' '); d[int.Parse(l.Substring(0, sp))] = l.Substring(sp + 1); }
            }
            s_layers = d; s_loadedFrom = file;
            return d;
        }
        public static int NameToLayer(string layerName)
        {
            foreach (var kv in Layers()) if (kv.Value == layerName) return kv.Key;
            return -1;
        }
        public static string LayerToName(int layer) => Layers().TryGetValue(layer, out var n) ? n : "";
    }

    public static class GUI
    {

        /// <summary>
        /// Outside OnGUI, Label is ignored and Button returns false, unlike Unity, which throws
        /// when GUI functions are called outside OnGUI.
        /// </summary>
        public static void Label(Rect position, string text) { if (EngineHost.s_inGui) EngineHost.GuiLabels.Add(text ?? ""); }
        public static bool Button(Rect position, string text)
        {
            if (!EngineHost.s_inGui) return false;
            text = text ?? "";
            EngineHost.GuiButtons.Add(text);
            var clicks = EngineHost.s_activeClicks;
            for (int i = 0; i < clicks.Count; i++)
            {
                // "TEXT#N" is the N-th (from 0) button with that text in this pass
                var c = clicks[i];
                int n = 0, hash = c.LastIndexOf('#');
                if (hash > 0 && int.TryParse(c.Substring(hash + 1), out n)) c = c.Substring(0, hash);
                if ((c == text || c == text.Replace("\n", " ") || c == text.Replace("\n", "\\n")) && EngineHost.GuiButtons.FindAll(b => b == text).Count == n + 1)
                {
                    clicks.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Draws nothing, unlike Unity.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image) { }
    }
}
