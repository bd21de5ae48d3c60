// Stand-in for UnityEngine.MonoBehaviour, Coroutine and the yield instructions (Unity engine):
// coroutines run by the frame loop, Invoke, and the message hooks. Own implementation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken, m_Started, m_StartPending, m_Enabled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            EngineLoop.AddCoroutine(c);
            c.Step();
            return c;
        }

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_WaitUntil;
        internal bool m_Done;
        internal Coroutine m_Parent;
        internal readonly IEnumerator m_Routine;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Stack.Clear();
        }

        /// <summary>True when the coroutine may resume now (phase: 0 after Update, 1 end of frame).</summary>
        internal bool Ready(int phase)
        {
            if (m_Done) return false;
            object w = m_Wait;
            if (w is WaitForEndOfFrame) return phase == 1;
            if (phase == 1) return false;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= m_WaitUntil;
            if (w is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= m_WaitUntil;
            if (w is Coroutine c) return c.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            return true;
        }

        internal void Step()
        {
            while (!m_Done)
            {
                if (m_Stack.Count == 0) { Finish(); return; }
                IEnumerator e = m_Stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Finish();
                    return;
                }
                if (!more) { m_Stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { m_Stack.Push(nested); continue; }
                m_Wait = y;
                if (y is WaitForSeconds ws) m_WaitUntil = Time.time + ws.m_Seconds;
                else if (y is WaitForSecondsRealtime wr) m_WaitUntil = Time.realtimeSinceStartup + wr.m_Seconds;
                else if (y is Coroutine child && !child.m_Done) child.m_Parent = this;
                return;
            }
        }

        void Finish()
        {
            m_Done = true;
            m_Stack.Clear();
            Coroutine p = m_Parent;
            m_Parent = null;
            if (p != null && !p.m_Done && ReferenceEquals(p.m_Wait, this)) p.Step();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Unity's CustomYieldInstruction implements IEnumerator, with MoveNext returning keepWaiting;
    /// this one implements no interface.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }
    /// <summary>
    /// Unity's constructor that takes seconds is missing here, so m_Seconds stays 0 and keepWaiting
    /// is always false: the coroutine waits no time, while Unity waits the given unscaled seconds.
    /// </summary>
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        internal readonly float m_Seconds;
        public override bool keepWaiting { get { return false; } }
    }

    /// <summary>An asynchronous load; here the work is done at once and the yield resumes next frame.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;
        public float progress { get { return isDone ? 1f : 0f; } }
        /// <summary>
        /// Ignored in this stub, since loads finish at once whatever its value; in Unity, false
        /// holds a scene load back from completing.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
    }
}
