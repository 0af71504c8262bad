// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (life cycle state, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awake, m_enabledCalled, m_started, m_pending;
        internal Engine.LifeInfo m_info;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.m_transform;
        public override string name
        {
            get => m_gameObject != null ? m_gameObject.name : base.name;
            set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; }
        }
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public bool CompareTag(string t) => m_gameObject.CompareTag(t);

        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(string type) => m_gameObject.GetComponent(type);
        public Component[] GetComponents(Type type) => m_gameObject.GetComponents(type);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => m_gameObject.GetComponents(results);
        public Component GetComponentInChildren(Type type) => m_gameObject.GetComponentInChildren(type);
        public Component GetComponentInChildren(Type type, bool includeInactive) => m_gameObject.GetComponentInChildren(type, includeInactive);
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type) => m_gameObject.GetComponentsInChildren(type);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => m_gameObject.GetComponentsInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public Component GetComponentInParent(Type type) => m_gameObject.GetComponentInParent(type);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_gameObject.GetComponentsInParent<T>(includeInactive);

        public void SendMessage(string methodName) => m_gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => m_gameObject.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_gameObject.SendMessage(methodName, value, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_gameObject.SendMessageUpwards(methodName, value, options);
        public void BroadcastMessage(string methodName) => m_gameObject.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object parameter) => m_gameObject.BroadcastMessage(methodName, parameter);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => m_gameObject.BroadcastMessage(methodName, parameter, options);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (!m_destroyed && m_gameObject != null) Engine.Sync(this);
            }
        }
        public bool isActiveAndEnabled => m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy && !m_destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout = true;

        public static void print(object message) => Debug.Log(message);

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMessageMethod(GetType(), methodName, value, value != null);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            object r = m.GetParameters().Length == 1 ? Engine.Call(this, m, new object[] { Engine.ArgFor(m, value) }) : Engine.Call(this, m, null);
            if (r is IEnumerator e) return Engine.StartCoroutine(this, e, methodName);
            return null;
        }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.m_methodName == methodName);
        public void StopCoroutine(IEnumerator routine) { if (routine != null) Engine.StopCoroutines(this, c => c.m_root == routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.StopCoroutines(this, c => c == routine); }
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => c.m_methodName == null || !c.m_methodName.StartsWith("\u0001Invoke:"));

        // ---- Invoke ----
        public void Invoke(string methodName, float time) => Engine.StartCoroutine(this, InvokeRoutine(methodName, time, -1f), "\u0001Invoke:" + methodName);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.StartCoroutine(this, InvokeRoutine(methodName, time, repeatRate), "\u0001Invoke:" + methodName);
        public void CancelInvoke() => Engine.StopCoroutines(this, c => c.m_methodName != null && c.m_methodName.StartsWith("\u0001Invoke:"));
        public void CancelInvoke(string methodName) => Engine.StopCoroutines(this, c => c.m_methodName == "\u0001Invoke:" + methodName);
        public bool IsInvoking(string methodName) => Engine.HasCoroutine(this, "\u0001Invoke:" + methodName);
        public bool IsInvoking() => Engine.HasCoroutine(this, null);
        IEnumerator InvokeRoutine(string methodName, float time, float repeat)
        {
            if (time > 0) yield return new WaitForSeconds(time); else yield return null;
            while (true)
            {
                var m = Engine.FindMessageMethod(GetType(), methodName, null, false);
                if (m != null && m.GetParameters().Length == 0) Engine.Call(this, m, null);
                if (repeat < 0) yield break;
                if (repeat > 0) yield return new WaitForSeconds(repeat); else yield return null;
            }
        }
    }
}
