// Stand-in for UnityEngine.Resources and TextAsset: loads src/Resources files (prefab JSON, png, ttf, txt/json) as templates and assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        string m_text = "";
        internal TextAsset(byte[] bytes, string name) { m_text = System.Text.Encoding.UTF8.GetString(bytes); if (m_text.Length > 0 && m_text[0] == '\uFEFF') m_text = m_text.Substring(1); this.name = name; }
        public string text => m_text;
        public override string ToString() => m_text;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly string[] s_order = { ".prefab", ".png", ".ttf", ".txt", ".json" };

        internal static void ClearCache() { s_cache.Clear(); }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Replace('\\', '/').Trim('/');
            // Only the single EngineHost.ResourcesPath root is searched, whereas Unity gathers
            // every folder named Resources in the project.
            string baseFile = Path.Combine(EngineHost.ResourcesPath ?? "", path);
            string dir = Path.GetDirectoryName(baseFile);
            string stem = Path.GetFileName(baseFile);
            if (!Directory.Exists(dir)) return null;
            var files = new List<string>();
            foreach (var ext in s_order)
            {
                string f = baseFile + ext;
                if (File.Exists(f)) files.Add(f);
            }
            foreach (var f in Directory.GetFiles(dir, stem + ".*"))
                if (!files.Contains(f) && Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta")) files.Add(f);
            foreach (var f in files)
            {
                var asset = LoadFile(f, stem);
                if (asset != null && (systemTypeInstance == null || systemTypeInstance.IsInstanceOfType(asset))) return asset;
            }
            return null;
        }
        /// <summary>
        /// Does nothing here; Unity unloads assets no longer referenced and returns an
        /// AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }

        static Object LoadFile(string file, string name)
        {
            if (s_cache.TryGetValue(file, out var o) && !Object.IsNull(o)) return o;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            try
            {
                switch (ext)
                {
                    case ".prefab": o = PrefabLoader.Load(file, name); break;
                    case ".png":
                        var tex = new Texture2D(2, 2);
                        tex.LoadImage(File.ReadAllBytes(file));
                        tex.name = name;
                        o = tex; break;
                    case ".ttf":
                        // Only the name is used and the font file is never read, unlike Unity,
                        // which loads the font data.
                        o = new Font(name); break;
                    case ".meta": return null;
                    default:
                        o = new TextAsset(File.ReadAllBytes(file), name); break;
                }
            }
            catch (Exception e)
            {
                EngineHost.Print("Error: Resources.Load failed for " + file + ": " + e.Message);
                return null;
            }
            if (o != null) { o.name = name; s_cache[file] = o; }
            return o;
        }
    }

    /// Builds prefab templates from the project's JSON prefab files.
    internal static class PrefabLoader
    {
        /// <summary>
        /// Prefabs here are JSON objects whose keys give layer, tag, active, position, rotation,
        /// scale, named children and components keyed by type name, rather than Unity's serialized
        /// prefab assets.
        /// </summary>
        internal static GameObject Load(string file, string name)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            bool was = Engine.MakingTemplate;
            Engine.MakingTemplate = true;
            try
            {
                var wires = new List<Action>();
                var root = Build(doc.RootElement, name, null, wires, file);
                // Component members are set only after the whole tree is built, so a value can
                // point at a child declared later in the file.
                foreach (var w in wires) w();
                return root;
            }
            finally { Engine.MakingTemplate = was; }
        }

        static GameObject Build(JsonElement e, string name, Transform parent, List<Action> wires, string file)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.AttachRaw(parent);
            if (e.ValueKind != JsonValueKind.Object) return go;
            if (e.TryGetProperty("layer", out var layer))
            {
                if (layer.ValueKind == JsonValueKind.Number) go.layer = layer.GetInt32();
                else
                {
                    int l = LayerMask.NameToLayer(layer.GetString());
                    if (l < 0) Warn(file, "unknown layer " + layer.GetString());
                    go.layer = Math.Max(0, l);
                }
            }
            if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("active", out var act)) go.m_activeSelf = act.GetBoolean();
            if (e.TryGetProperty("position", out var pos)) go.transform.localPosition = (Vector3)Convert(pos, typeof(Vector3), go, file);
            if (e.TryGetProperty("rotation", out var rot)) go.transform.localRotation = (Quaternion)Convert(rot, typeof(Quaternion), go, file);
            if (e.TryGetProperty("scale", out var scl)) go.transform.localScale = (Vector3)Convert(scl, typeof(Vector3), go, file);
            if (e.TryGetProperty("children", out var children) && children.ValueKind == JsonValueKind.Object)
                foreach (var ch in children.EnumerateObject()) Build(ch.Value, ch.Name, go.transform, wires, file);
            if (e.TryGetProperty("components", out var comps) && comps.ValueKind == JsonValueKind.Object)
            {
                foreach (var cp in comps.EnumerateObject())
                {
                    var type = FindType(cp.Name);
                    if (type == null) { Warn(file, "unknown component " + cp.Name); continue; }
                    var comp = type == typeof(Transform) ? go.transform : go.AddComponent(type);
                    var values = cp.Value.Clone();
                    if (values.ValueKind == JsonValueKind.Object)
                        wires.Add(() => { foreach (var fv in values.EnumerateObject()) SetMember(comp, fv.Name, fv.Value, file); });
                }
            }
            return go;
        }

        static void Warn(string file, string msg) => Console.Error.WriteLine("prefab " + file + ": " + msg);

        static void SetMember(Component c, string member, JsonElement v, string file)
        {
            for (var t = c.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                var f = t.GetField(member, Engine.InstanceAll);
                if (f != null && !f.IsLiteral)
                {
                    try { f.SetValue(c, Convert(v, f.FieldType, c.gameObject, file)); }
                    catch (Exception ex) { Warn(file, member + ": " + ex.Message); }
                    return;
                }
                var p = t.GetProperty(member, Engine.InstanceAll);
                if (p != null && p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0)
                {
                    try { p.SetValue(c, Convert(v, p.PropertyType, c.gameObject, file)); }
                    catch (Exception ex) { Warn(file, member + ": " + ex.Message); }
                    return;
                }
            }
            Warn(file, c.GetType().Name + " has no member " + member);
        }

        static float FloatAt(JsonElement a, int i) => a.GetArrayLength() > i ? a[i].GetSingle() : 0f;

        internal static object Convert(JsonElement v, Type t, GameObject self, string file)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.Number ? v.GetDouble() != 0 : v.GetBoolean();
            if (t.IsEnum)
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            if (t == typeof(int)) return (int)v.GetDouble();
            if (t == typeof(float)) return v.GetSingle();
            if (t == typeof(double)) return v.GetDouble();
            if (t == typeof(long)) return (long)v.GetDouble();
            if (t == typeof(Vector3)) return new Vector3(FloatAt(v, 0), FloatAt(v, 1), FloatAt(v, 2));
            if (t == typeof(Quaternion))
                return v.GetArrayLength() == 4 ? new Quaternion(FloatAt(v, 0), FloatAt(v, 1), FloatAt(v, 2), FloatAt(v, 3)) : Quaternion.Euler(FloatAt(v, 0), FloatAt(v, 1), FloatAt(v, 2));
            if (t == typeof(Color)) return new Color(FloatAt(v, 0), FloatAt(v, 1), FloatAt(v, 2), v.GetArrayLength() > 3 ? FloatAt(v, 3) : 1f);
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                // References to objects and components are child paths resolved under the owning
                // object's transform, unlike Unity's serialized object references; a missing child
                // or component gives null with a warning.
                var tr = self.transform.Find(v.GetString());
                if (tr == null) { Warn(file, "no child " + v.GetString() + " under " + self.name); return null; }
                if (t == typeof(GameObject)) return tr.gameObject;
                if (t == typeof(Transform)) return tr;
                var comp = tr.gameObject.GetComponent(t);
                if (comp == null) Warn(file, "no " + t.Name + " on " + v.GetString());
                return comp;
            }
            if (typeof(Object).IsAssignableFrom(t))
                return v.ValueKind == JsonValueKind.String ? Resources.Load(v.GetString(), t) : null;
            return JsonSerializer.Deserialize(v.GetRawText(), t, new JsonSerializerOptions { IncludeFields = true });
        }

        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            if (s_types.TryGetValue(name, out var t)) return t;
            t = Search(name);
            if (t == null)
            {
                LoadReferencedAssemblies();
                t = Search(name);
            }
            if (t != null) s_types[name] = t;
            return t;
        }
        static Type Search(string name)
        {
            Type found = null;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { types = ex.Types; }
                foreach (var x in types)
                {
                    if (x == null || !typeof(Component).IsAssignableFrom(x)) continue;
                    if (x.Name == name || x.FullName == name)
                    {
                        if (found == null || (found.Assembly == typeof(Component).Assembly && x.Assembly != typeof(Component).Assembly)) found = x;
                    }
                }
            }
            return found;
        }
        static void LoadReferencedAssemblies()
        {
            var seen = new HashSet<string>();
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) seen.Add(a.GetName().Name);
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (queue.Count > 0)
            {
                var a = queue.Dequeue();
                AssemblyName[] refs;
                try { refs = a.GetReferencedAssemblies(); } catch { continue; }
                foreach (var r in refs)
                {
                    if (seen.Contains(r.Name)) continue;
                    seen.Add(r.Name);
                    if (r.Name.StartsWith("System") || r.Name.StartsWith("Microsoft") || r.Name == "netstandard" || r.Name == "mscorlib") continue;
                    try { queue.Enqueue(Assembly.Load(r)); } catch { }
                }
            }
            foreach (var f in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                string n = Path.GetFileNameWithoutExtension(f);
                if (seen.Contains(n) || n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("xunit") || n.StartsWith("testhost")) continue;
                try { Assembly.Load(new AssemblyName(n)); seen.Add(n); } catch { }
            }
        }
    }
}
