// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (life cycle state, coroutines).
using System.Collections;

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

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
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
    }

    public class MonoBehaviour : Behaviour
    {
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
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.m_methodName == methodName);
    }
}
