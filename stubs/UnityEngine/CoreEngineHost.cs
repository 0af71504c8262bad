// Stand-in for the Unity player itself: the host's entry points (scene loading, frames, input, printing).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static string DataPath = Path.Combine(AppContext.BaseDirectory, "data");
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string ProjectSettingsPath = Path.Combine(AppContext.BaseDirectory, "ProjectSettings");
        public static Action<string> SceneBuilder;
        public static string CurrentScene;
        public static bool QuitRequested;
        public static List<string> Printed = new List<string>();
        public static List<string> GuiLabels = new List<string>();
        /// <summary>Texts of GUI.Button calls during the last OnGUI pass (extra, for the host's screen).</summary>
        public static List<string> GuiButtons = new List<string>();
        /// <summary>Exceptions thrown by scripts that the engine caught and logged, as Unity does.</summary>
        public static List<Exception> Errors = new List<Exception>();

        internal static double s_time, s_fixedTime;
        internal static string s_pendingLoad;
        static List<KeyCode> s_queuedKeys = new List<KeyCode>();
        internal static HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        static List<string> s_queuedClicks = new List<string>();
        internal static List<string> s_activeClicks = new List<string>();
        internal static bool s_inGui;
        static List<Action> s_later = new List<Action>();
        static readonly object s_printLock = new object();

        public static void Print(string line)
        {
            lock (s_printLock)
            {
                Console.WriteLine(line);
                Printed.Add(line);
            }
        }

        internal static void ReportException(Exception e)
        {
            Errors.Add(e);
            Print(e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e.ToString());
        }

        public static void LoadScene(string name)
        {
            s_pendingLoad = null;
            foreach (var go in new List<GameObject>(Engine.Objects))
                if (!go.m_destroyed && go.transform.m_parent == null && !go.m_dontDestroy) Engine.DestroyNow(go);
            Engine.Compact();
            CurrentScene = name;
            BeginSceneBuild();
            try { SceneBuilder?.Invoke(name); }
            finally { EndSceneBuild(); }
        }

        public static void BeginSceneBuild() { Engine.Building = true; }
        public static void EndSceneBuild()
        {
            Engine.Building = false;
            var list = Engine.Pending.ToArray();
            Engine.Pending.Clear();
            foreach (var c in list) { c.m_pending = false; Engine.Sync(c); }
        }

        public static void Frame()
        {
            Time.s_frameCount++;
            // Each frame advances time by exactly timeScale/60 seconds, unlike Unity, where
            // deltaTime follows the measured frame time.
            Time.s_deltaTime = Time.timeScale / 60f;
            s_time += Time.s_deltaTime;

            // keys for this frame
            s_keysDown = new HashSet<KeyCode>(s_queuedKeys);
            s_queuedKeys.Clear();

            Engine.RunStarts();

            // fixed steps
            double fdt = Time.fixedDeltaTime;
            if (fdt > 0)
            {
                // Fixed steps run until fixed time catches up, with no cap per frame, unlike
                // Unity, which limits the catch-up through Time.maximumDeltaTime. With timeScale 1
                // and fixedDeltaTime 0.02, a frame of 1/60 s gives zero or one step.
                while (s_fixedTime + fdt <= s_time + 1e-7)
                {
                    s_fixedTime += fdt;
                    Time.s_inFixed = true;
                    try
                    {
                        Engine.RunPhase(i => i.FixedUpdate);
                        Physics.Simulate(Time.fixedDeltaTime);
                    }
                    finally { Time.s_inFixed = false; }
                }
            }

            // Later actions
            Action[] acts;
            lock (s_later) { acts = s_later.ToArray(); s_later.Clear(); }
            if (acts.Length > 0)
            {
                foreach (var a in acts)
                {
                    try { a(); } catch (Exception e) { ReportException(e); }
                }
            }

            Engine.RunStarts();
            Engine.RunPhase(i => i.Update);
            Engine.RunCoroutines();
            Engine.RunPhase(i => i.LateUpdate);

            // OnGUI
            GuiLabels.Clear();
            GuiButtons.Clear();
            s_activeClicks = new List<string>(s_queuedClicks);
            s_queuedClicks.Clear();
            s_inGui = true;
            // OnGUI runs once per frame here, while Unity calls it several times per frame, at
            // least for a layout and a repaint event.
            try { Engine.RunPhase(i => i.OnGUI); }
            finally { s_inGui = false; s_activeClicks.Clear(); }

            Engine.RunEndOfFrame();
            Engine.RunDestroys();
            Engine.Compact();

            if (s_pendingLoad != null) LoadScene(s_pendingLoad);
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        public static void PressKey(KeyCode k) => s_queuedKeys.Add(k);
        public static void ClickGui(string text) => s_queuedClicks.Add(text);
        public static void Later(Action a) { if (a != null) lock (s_later) s_later.Add(a); }

        public static void SendApplicationPause(bool paused)
        {
            var args = new object[] { paused };
            foreach (var c in Engine.Components.ToArray())
            {
                if (c.m_destroyed || c.m_info?.OnApplicationPause == null || !c.m_awake || !c.m_gameObject.activeInHierarchy) continue;
                Engine.Call(c, c.m_info.OnApplicationPause, args);
            }
        }

        public static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (var go in Engine.Objects.ToArray()) if (!go.m_destroyed) yield return go;
        }

        public static void Reset()
        {
            Engine.Building = false;
            Engine.Pending.Clear();
            foreach (var go in Engine.Objects.ToArray())
                if (!go.m_destroyed && go.transform.m_parent == null) Engine.DestroyNow(go);
            foreach (var go in Engine.Objects) go.m_destroyed = true;
            Engine.Dirty = true;
            Engine.Compact();
            Engine.Objects.Clear();
            Engine.Components.Clear();
            Engine.Unstarted.Clear();
            Engine.Coroutines.Clear();
            Engine.Destroys.Clear();
            lock (s_later) s_later.Clear();
            s_queuedKeys.Clear(); s_keysDown.Clear();
            s_queuedClicks.Clear(); s_activeClicks.Clear();
            GuiLabels.Clear(); GuiButtons.Clear();
            s_pendingLoad = null;
            s_time = s_fixedTime = 0;
            Time.s_frameCount = 0; Time.s_deltaTime = 0; Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f;
            QualitySettings.s_level = 0;
            Resources.ClearCache();
            LayerMask.ClearCache();
            PlayerPrefs.Reload();
            Printed.Clear();
            Errors.Clear();
            QuitRequested = false;
            CurrentScene = null;
        }
    }
}
