// Stand-in for UnityEngine's Input, KeyCode, LayerMask and GUI (IMGUI labels and buttons driven by the host).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => EngineHost.s_keysDown.Contains(key);
        public static bool GetKey(KeyCode key) => EngineHost.s_keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetKeyDown(string name) => Enum.TryParse<KeyCode>(name, true, out var k) && GetKeyDown(k);
        public static bool GetKey(string name) => Enum.TryParse<KeyCode>(name, true, out var k) && GetKey(k);
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static bool GetButton(string name) => false;
        public static bool GetButtonDown(string name) => false;
        public static float GetAxis(string name) => 0f;
        public static bool anyKey => EngineHost.s_keysDown.Count > 0;
        public static bool anyKeyDown => EngineHost.s_keysDown.Count > 0;
        public static Vector3 mousePosition => Vector3.zero;
        public static int touchCount => 0;
        public static bool multiTouchEnabled = true;
        public static Vector3 acceleration => Vector3.zero;
    }

    public struct LayerMask
    {
        int m_mask;
        public int value { get => m_mask; set => m_mask = value; }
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
                string[] def = { "0 Default", "1 TransparentFX", "2 Ignore Raycast", "4 Water", "5 UI", "8 Player", "9 Car", "10 Police", "11 Building", "12 Ground", "13 Item", "14 Environment" };
                foreach (var l in def) { int sp = l.IndexOf(' '); d[int.Parse(l.Substring(0, sp))] = l.Substring(sp + 1); }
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
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static Color contentColor = Color.white;
        public static bool enabled = true;
        public static int depth;

        public static void Label(Rect position, string text) { if (EngineHost.s_inGui) EngineHost.GuiLabels.Add(text ?? ""); }
        public static void Label(Rect position, Texture image) { }
        public static bool Button(Rect position, string text)
        {
            if (!EngineHost.s_inGui) return false;
            text = text ?? "";
            EngineHost.GuiButtons.Add(text);
            var clicks = EngineHost.s_activeClicks;
            for (int i = 0; i < clicks.Count; i++)
            {
                var c = clicks[i];
                if (c == text || c == text.Replace("\n", " ") || c == text.Replace("\n", "\\n"))
                {
                    clicks.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }
        public static bool Button(Rect position, Texture image) => false;
        public static void DrawTexture(Rect position, Texture image) { }
        public static void Box(Rect position, string text) { }
    }
}
