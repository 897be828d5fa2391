// Stand-in of the Unity engine (UnityEngine): Behaviour, MonoBehaviour, coroutines and yield instructions, for real.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) Engine.OnEnabledChanged(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_EnableCalled;
        internal List<Coroutine> m_Coroutines = new List<Coroutine>();
        internal List<Engine.Invocation> m_Invokes = new List<Engine.Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = Engine.Call(this, methodName, value, out bool _) as IEnumerator;
            return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in m_Coroutines) if (c.m_MethodName == methodName) c.m_Done = true;
        }
        public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines) c.m_Done = true; }

        public void Invoke(string methodName, float time) { m_Invokes.Add(new Engine.Invocation(methodName, Time.time + time, -1f)); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            m_Invokes.Add(new Engine.Invocation(methodName, Time.time + time, repeatRate));
        }
        public void CancelInvoke() { m_Invokes.Clear(); }
        public void CancelInvoke(string methodName) { m_Invokes.RemoveAll(i => i.Method == methodName); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal readonly string m_MethodName;
        internal object m_Waiting;
        internal float m_WakeTime, m_StartFrame = -1f;
        internal bool m_Done;
        internal Coroutine(IEnumerator routine, string methodName) { m_Stack.Push(routine); m_MethodName = methodName; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Unity reports fractional progress while a load runs. Here progress jumps from 0 to 1
        /// when the queued level is loaded at the end of a frame.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }
}
