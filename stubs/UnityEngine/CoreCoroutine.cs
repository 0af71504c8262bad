// Stand-in for UnityEngine's yield instructions and Coroutine (WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal string m_methodName;
        internal readonly List<IEnumerator> m_stack = new List<IEnumerator>();
        internal bool m_done;
        internal int m_kind;            // 0 next frame, 1 seconds, 2 end of frame, 3 custom, 4 other coroutine
        internal double m_until;
        internal object m_waitOn;
        internal int m_lastFrame = -1;
        internal Coroutine() { }
    }
}
