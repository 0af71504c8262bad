// Stand-in for Unity's player loop internals: object registry, life cycle by reflection, coroutines, Instantiate copy, destroy queue.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const BindingFlags InstanceAll = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool MakingTemplate;
        internal static bool Building;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<Component> Pending = new List<Component>();
        internal static readonly List<Component> Unstarted = new List<Component>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, double due)> Destroys = new List<(Object, double)>();
        internal static bool Dirty;

        // ---------------- life cycle info ----------------
        internal sealed class LifeInfo
        {
            public MethodInfo Awake, OnEnable, OnDisable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDestroy, OnApplicationPause;
            public bool StartIsCoroutine;
        }
        static readonly Dictionary<Type, LifeInfo> s_info = new Dictionary<Type, LifeInfo>();
        internal static LifeInfo Info(Type t)
        {
            if (s_info.TryGetValue(t, out var i)) return i;
            i = new LifeInfo
            {
                Awake = FindLife(t, "Awake"), OnEnable = FindLife(t, "OnEnable"), OnDisable = FindLife(t, "OnDisable"),
                Start = FindLife(t, "Start"), FixedUpdate = FindLife(t, "FixedUpdate"), Update = FindLife(t, "Update"),
                LateUpdate = FindLife(t, "LateUpdate"), OnGUI = FindLife(t, "OnGUI"), OnDestroy = FindLife(t, "OnDestroy"),
                OnApplicationPause = FindLife(t, "OnApplicationPause", typeof(bool)),
            };
            i.StartIsCoroutine = i.Start != null && typeof(IEnumerator).IsAssignableFrom(i.Start.ReturnType);
            s_info[t] = i;
            return i;
        }
        static MethodInfo FindLife(Type t, string name, params Type[] args)
        {
            for (var x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(Behaviour) && x != typeof(Component) && x != typeof(object); x = x.BaseType)
            {
                var m = x.GetMethod(name, InstanceAll, null, args, null);
                if (m != null) return m;
            }
            return null;
        }

        internal static object Call(Object target, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { EngineHost.ReportException(e); return null; }
        }

        // ---------------- registry ----------------
        internal static void RegisterObject(GameObject go) => Objects.Add(go);
        internal static IEnumerable<GameObject> LiveObjects()
        {
            int n = Objects.Count;
            for (int i = 0; i < n && i < Objects.Count; i++) { var go = Objects[i]; if (!go.m_destroyed) yield return go; }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go == null) throw new NullReferenceException("AddComponent on a missing GameObject");
            if (type == typeof(Transform)) return go.transform;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            Sync(c);
            return c;
        }
        static void Attach(GameObject go, Component c)
        {
            c.m_gameObject = go;
            c.m_info = Info(c.GetType());
            go.m_components.Add(c);
            if (!go.m_template) Components.Add(c);
        }

        static bool IsEnabled(Component c) => !(c is Behaviour b) || b.m_enabled;

        internal static void Sync(Component c)
        {
            if (c.m_destroyed || c is Transform) return;
            var go = c.m_gameObject;
            if (go == null || go.m_template || go.m_destroyed) return;
            if (Building && !c.m_awake)
            {
                if (!c.m_pending) { c.m_pending = true; Pending.Add(c); }
                return;
            }
            var info = c.m_info ?? (c.m_info = Info(c.GetType()));
            bool act = go.activeInHierarchy;
            if (act && !c.m_awake)
            {
                c.m_awake = true;
                Call(c, info.Awake, null);
                if (c.m_destroyed) return;
                act = go.activeInHierarchy;
            }
            bool want = act && c.m_awake && IsEnabled(c);
            if (want && !c.m_enabledCalled)
            {
                c.m_enabledCalled = true;
                if (!c.m_started) Unstarted.Add(c);
                Call(c, info.OnEnable, null);
            }
            else if (!want && c.m_enabledCalled)
            {
                c.m_enabledCalled = false;
                Call(c, info.OnDisable, null);
            }
            if (!act && c is MonoBehaviour mb) StopCoroutines(mb, null);
        }

        internal static void SyncSubtree(GameObject root)
        {
            var list = new List<Component>();
            foreach (var t in root.transform.AllInSubtree()) list.AddRange(t.m_gameObject.m_components);
            foreach (var c in list) Sync(c);
        }

        // ---------------- find ----------------
        internal static IEnumerable<Object> FindObjects(Type type)
        {
            bool wantGo = type == typeof(GameObject) || type == typeof(Object);
            foreach (var go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (wantGo) yield return go;
                if (type == typeof(GameObject)) continue;
                for (int i = 0; i < go.m_components.Count; i++)
                {
                    var c = go.m_components[i];
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (var go in LiveObjects()) if (go.name == name && go.activeInHierarchy) return go;
                return null;
            }
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in LiveObjects())
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                var t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    t = t.m_parent;
                    if (t == null || t.m_gameObject.name != parts[i]) { ok = false; break; }
                }
                if (ok && rooted && t.m_parent != null) ok = false;
                if (ok) return go;
            }
            return null;
        }

        // ---------------- messages ----------------
        static readonly Dictionary<(Type, string), MethodInfo[]> s_msg = new Dictionary<(Type, string), MethodInfo[]>();
        static MethodInfo[] MessageCandidates(Type t, string name)
        {
            if (s_msg.TryGetValue((t, name), out var r)) return r;
            r = Array.Empty<MethodInfo>();
            for (var x = t; x != null && x != typeof(object); x = x.BaseType)
            {
                var l = new List<MethodInfo>();
                foreach (var m in x.GetMethods(InstanceAll))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) l.Add(m);
                if (l.Count > 0) { r = l.ToArray(); break; }
            }
            s_msg[(t, name)] = r;
            return r;
        }
        internal static MethodInfo FindMessageMethod(Type t, string name, object arg, bool hasArg)
        {
            var cands = MessageCandidates(t, name);
            if (cands.Length == 0) return null;
            if (hasArg && arg != null)
                foreach (var m in cands) { var p = m.GetParameters(); if (p.Length == 1 && p[0].ParameterType.IsInstanceOfType(arg)) return m; }
            foreach (var m in cands) if (m.GetParameters().Length == 0) return m;
            foreach (var m in cands)
            {
                var pt = m.GetParameters()[0].ParameterType;
                if (arg == null || pt.IsInstanceOfType(arg)) return m;
                if (pt.IsPrimitive && arg is IConvertible && arg.GetType().IsPrimitive) return m;
            }
            return null;
        }
        internal static object ArgFor(MethodInfo m, object arg)
        {
            var pt = m.GetParameters()[0].ParameterType;
            if (arg == null && pt.IsValueType) return Activator.CreateInstance(pt);
            if (arg != null && pt.IsPrimitive && !pt.IsInstanceOfType(arg) && arg is IConvertible)
            {
                try { return System.Convert.ChangeType(arg, pt, System.Globalization.CultureInfo.InvariantCulture); } catch { }
            }
            return arg;
        }
        internal static bool SendMessage(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
        {
            if (Object.IsNull(go)) return false;
            bool any = false;
            if (go.activeInHierarchy)
            {
                foreach (var c in go.m_components.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.m_destroyed) continue;
                    var m = FindMessageMethod(c.GetType(), name, arg, hasArg);
                    if (m == null) continue;
                    any = true;
                    Call(c, m, m.GetParameters().Length == 1 ? new object[] { ArgFor(m, arg) } : null);
                }
            }
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
            return any;
        }

        // ---------------- Instantiate ----------------
        internal static Object Instantiate(Object original, Action<GameObject> beforeAwake)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component src, Component dst)>();
            bool wasTemplate = MakingTemplate;
            MakingTemplate = false;
            GameObject root;
            try { root = CloneTree(srcGo, map, pairs); }
            finally { MakingTemplate = wasTemplate; }
            root.name = srcGo.name + "(Clone)";
            foreach (var (src, dst) in pairs) CopyFields(src, dst, map);
            beforeAwake?.Invoke(root);
            foreach (var (src, dst) in pairs) Sync(dst);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            go.m_activeSelf = src.m_activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour bs) ((Behaviour)d).m_enabled = bs.m_enabled;
                Attach(go, d);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var ct in src.transform.m_children)
            {
                if (ct.m_destroyed) continue;
                var child = CloneTree(ct.m_gameObject, map, pairs);
                child.transform.AttachRaw(go.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        internal static FieldInfo[] CopyableFields(Type t)
        {
            if (s_fields.TryGetValue(t, out var r)) return r;
            var l = new List<FieldInfo>();
            // Every non-readonly, non-constant instance field of the script's own classes is
            // collected, private and [NonSerialized] ones included. Instantiate therefore carries
            // over state that Unity would leave at its initial value, because Unity copies only
            // serialized fields, that is, public ones or those marked SerializeField.
            for (var x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(Behaviour) && x != typeof(Component) && x != typeof(Object) && x != typeof(object); x = x.BaseType)
                foreach (var f in x.GetFields(InstanceAll))
                    if (!f.IsInitOnly && !f.IsLiteral) l.Add(f);
            r = l.ToArray();
            s_fields[t] = r;
            return r;
        }
        static object Remap(object v, Dictionary<Object, Object> map)
            => v is Object o && map.TryGetValue(o, out var m) ? m : v;

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (var f in CopyableFields(src.GetType()))
            {
                object v = f.GetValue(src);
                Type ft = f.FieldType;
                if (v == null)
                {
                    if (ft.IsValueType) continue;
                    // A null array or List stays null on the clone. Unity's serializer gives a
                    // serialized array or List field an empty one instead.
                    if (typeof(Object).IsAssignableFrom(ft) || ft == typeof(string) || ft.IsArray || IsList(ft)) f.SetValue(dst, null);
                    continue;
                }
                if (ft.IsValueType || v is string) { f.SetValue(dst, v); continue; }
                if (v is Object) { f.SetValue(dst, Remap(v, map)); continue; }
                if (v is Array arr)
                {
                    var arrayCopy = (Array)arr.Clone();
                    if (!arr.GetType().GetElementType().IsValueType)
                        for (int i = 0; i < arrayCopy.Length; i++) arrayCopy.SetValue(Remap(arrayCopy.GetValue(i), map), i);
                    f.SetValue(dst, arrayCopy);
                    continue;
                }
                if (IsList(v.GetType()))
                {
                    var listCopy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in (IList)v) listCopy.Add(Remap(e, map));
                    f.SetValue(dst, listCopy);
                    continue;
                }
                // Unity gives the clone its own deep copy of fields of [Serializable] classes, and
                // leaves unserialized ones such as a Dictionary at their initial value. Here, an
                // object field that the fresh component left null ends up pointing at the source's
                // very instance, so the original and the clone then share and change one object.
                if (v is Delegate) continue;
                // other reference types: keep the fresh instance's own value when it made one (field initializer)
                if (f.GetValue(dst) == null) f.SetValue(dst, v);
            }
        }
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // ---------------- destroy ----------------
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            Destroys.Add((obj, EngineHost.s_time + Math.Max(0f, delay)));
        }
        internal static void RunDestroys()
        {
            for (int pass = 0; pass < 20 && Destroys.Count > 0; pass++)
            {
                var due = new List<Object>();
                for (int i = 0; i < Destroys.Count; i++)
                    if (Destroys[i].due <= EngineHost.s_time + 1e-6) { due.Add(Destroys[i].obj); Destroys.RemoveAt(i); i--; }
                if (due.Count == 0) break;
                foreach (var o in due) if (!o.m_destroyed) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            Dirty = true;
            if (obj is GameObject go)
            {
                var subtree = go.transform.AllInSubtree();
                var comps = new List<Component>();
                foreach (var t in subtree) comps.AddRange(t.m_gameObject.m_components);
                foreach (var c in comps) if (!c.m_destroyed) Teardown(c);
                foreach (var t in subtree) { t.m_gameObject.m_destroyed = true; foreach (var c in t.m_gameObject.m_components) c.m_destroyed = true; }
                var p = go.transform.m_parent;
                if (p != null) p.m_children.Remove(go.transform);
                return;
            }
            if (obj is Transform tr) { DestroyNow(tr.gameObject); return; }
            if (obj is Component comp)
            {
                Teardown(comp);
                comp.m_destroyed = true;
                comp.m_gameObject?.m_components.Remove(comp);
                return;
            }
            obj.m_destroyed = true;
        }
        static void Teardown(Component c)
        {
            if (c is Transform) return;
            var info = c.m_info ?? Info(c.GetType());
            if (c.m_enabledCalled) { c.m_enabledCalled = false; Call(c, info.OnDisable, null); }
            if (c is MonoBehaviour mb) StopCoroutines(mb, null);
            if (c.m_awake && !c.m_gameObject.m_template) Call(c, info.OnDestroy, null);
        }

        internal static void Compact()
        {
            if (!Dirty) return;
            Dirty = false;
            Objects.RemoveAll(o => o.m_destroyed);
            Components.RemoveAll(c => c.m_destroyed);
            Unstarted.RemoveAll(c => c.m_destroyed);
        }

        // ---------------- coroutines ----------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.m_destroyed || owner.m_gameObject == null || !owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = owner, m_methodName = methodName };
            co.m_stack.Add(routine);
            Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            for (int i = 0; i < Coroutines.Count; i++)
            {
                var c = Coroutines[i];
                if (c.m_owner == (object)owner && !c.m_done && (which == null || which(c))) c.m_done = true;
            }
        }

        static void Step(Coroutine co)
        {
            co.m_lastFrame = Time.frameCount;
            co.m_waitOn = null;
            for (int guard = 0; guard < 100000; guard++)
            {
                if (co.m_done) return;
                if (co.m_stack.Count == 0) { co.m_done = true; return; }
                var top = co.m_stack[co.m_stack.Count - 1];
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { EngineHost.ReportException(e); co.m_done = true; return; }
                if (co.m_done) return;
                if (!moved) { co.m_stack.RemoveAt(co.m_stack.Count - 1); continue; }
                object y = top.Current;
                switch (y)
                {
                    case null: co.m_kind = 0; return;
                    case WaitForSeconds w: co.m_kind = 1; co.m_until = EngineHost.s_time + w.m_seconds; return;
                    case WaitForEndOfFrame _: co.m_kind = 2; return;
                    case CustomYieldInstruction cy:
                        if (!Safe(() => cy.keepWaiting)) continue;
                        co.m_kind = 3; co.m_waitOn = cy; return;
                    case Coroutine other:
                        if (other.m_done) continue;
                        co.m_kind = 4; co.m_waitOn = other; return;
                    case IEnumerator nested:
                        co.m_stack.Add(nested); continue;
                    default:
                        co.m_kind = 0; return;
                }
            }
        }
        static bool Safe(Func<bool> f)
        {
            try { return f(); } catch (Exception e) { EngineHost.ReportException(e); return false; }
        }
        static bool Ready(Coroutine co)
        {
            switch (co.m_kind)
            {
                case 0: return co.m_lastFrame < Time.frameCount;
                case 1: return co.m_lastFrame < Time.frameCount && EngineHost.s_time + 1e-5 >= co.m_until;
                case 2: return false;
                case 3: return !Safe(() => ((CustomYieldInstruction)co.m_waitOn).keepWaiting);
                case 4: return ((Coroutine)co.m_waitOn).m_done;
            }
            return true;
        }
        static bool OwnerOk(Coroutine co)
        {
            var o = co.m_owner;
            return !o.m_destroyed && o.m_gameObject != null && !o.m_gameObject.m_destroyed && o.m_gameObject.activeInHierarchy;
        }
        internal static void RunCoroutines()
        {
            int n = Coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                var co = Coroutines[i];
                if (co.m_done) continue;
                if (!OwnerOk(co)) { co.m_done = true; continue; }
                if (co.m_kind == 2) continue;
                if (Ready(co)) Step(co);
            }
            Coroutines.RemoveAll(c => c.m_done);
        }
        internal static void RunEndOfFrame()
        {
            var list = Coroutines.FindAll(c => !c.m_done && c.m_kind == 2);
            foreach (var co in list)
            {
                if (co.m_done) continue;
                if (!OwnerOk(co)) { co.m_done = true; continue; }
                Step(co);
            }
        }

        // ---------------- phases ----------------
        internal static void RunStarts()
        {
            for (int pass = 0; pass < 20 && Unstarted.Count > 0; pass++)
            {
                var batch = Unstarted.ToArray();
                Unstarted.Clear();
                foreach (var c in batch)
                {
                    if (c.m_destroyed || c.m_started || !c.m_enabledCalled) continue;
                    c.m_started = true;
                    var info = c.m_info;
                    if (info.Start == null) continue;
                    object r = Call(c, info.Start, null);
                    if (info.StartIsCoroutine && r is IEnumerator e && c is MonoBehaviour mb && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
                        StartCoroutine(mb, e, null);
                }
            }
        }
        internal static void RunPhase(Func<LifeInfo, MethodInfo> pick, object[] args = null)
        {
            int n = Components.Count;
            for (int i = 0; i < n; i++)
            {
                var c = Components[i];
                var m = pick(c.m_info);
                if (m == null || c.m_destroyed || !c.m_started || !c.m_enabledCalled) continue;
                Call(c, m, args);
            }
        }
    }
}
