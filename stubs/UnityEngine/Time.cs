// Stand-in for the Unity engine (Unity 4.x API as src/ calls it): Time on a simulated clock, the yield
// instructions, and the coroutine scheduler behind MonoBehaviour.StartCoroutine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Time
    {
        internal static double s_Time;
        internal static double s_FixedTime;
        internal static double s_Realtime;
        internal static float s_DeltaTime;
        internal static float s_TimeScale = 1f;
        internal static float s_FixedDeltaTime = 0.02f;
        internal static int s_FrameCount;
        internal static bool s_InFixedStep;
        internal static int s_FixedStepCount;

        public static float time { get { return s_InFixedStep ? (float)s_FixedTime : (float)s_Time; } }
        public static float deltaTime { get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; } }
        public static float fixedTime { get { return (float)s_FixedTime; } }
        public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }

        internal static void Reset()
        {
            s_Time = 0;
            s_FixedTime = 0;
            s_Realtime = 0;
            s_DeltaTime = 0f;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
            s_FrameCount = 0;
            s_InFixedStep = false;
            s_FixedStepCount = 0;
        }

        /// <summary>
        /// dt is not clamped; Unity caps deltaTime at Time.maximumDeltaTime.
        /// </summary>
        internal static void BeginFrame(float dt)
        {
            s_FrameCount++;
            s_DeltaTime = dt * s_TimeScale;
            s_Time += s_DeltaTime;
            s_Realtime += dt;
        }

        internal static bool NextFixedStepDue()
        {
            return s_FixedTime + s_FixedDeltaTime <= s_Time + 1e-9;
        }

        internal static void BeginFixedStep()
        {
            s_FixedTime += s_FixedDeltaTime;
            s_FixedStepCount++;
            s_InFixedStep = true;
        }

        internal static void EndFixedStep()
        {
            s_InFixedStep = false;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal bool m_Done;
        internal Coroutine m_ImplicitParent;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        // What the coroutine waits for.
        internal int m_WaitKind;
        internal int m_ReadyFrame;
        internal double m_ResumeAt;
        internal int m_ReadyFixedStep;
        internal Coroutine m_Child;

        internal Coroutine() { }
    }

    // Runs coroutines: a yield of null resumes on the next frame (after Update), WaitForSeconds when the
    // scaled clock has passed, WaitForFixedUpdate after the next physics step, a Coroutine or nested
    // IEnumerator when it ends, and a WWW blocks until its request completes (then next frame).
    internal static class Scheduler
    {
        private const int WaitFrame = 0;
        private const int WaitSeconds = 1;
        private const int WaitFixed = 2;
        private const int WaitChild = 3;

        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static void Clear()
        {
            foreach (Coroutine co in s_Running) co.m_Done = true;
            s_Running.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!Object.IsAlive(owner) || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (Object.IsAlive(owner) ? owner.name : "null") + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Routine = routine;
            co.m_MethodName = methodName;
            s_Running.Add(co);
            Step(co);
            return co;
        }

        internal static Coroutine StartByName(MonoBehaviour owner, string methodName, object value)
        {
            MethodInfo mi = null;
            for (Type t = owner.GetType(); t != null && mi == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == methodName && m.GetParameters().Length <= 1 && typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) { mi = m; break; }
                }
            }
            if (mi == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine;
            try
            {
                routine = (IEnumerator)mi.Invoke(owner, mi.GetParameters().Length == 1 ? new object[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                Engine.LogException(e.InnerException ?? e);
                return null;
            }
            return Start(owner, routine, methodName);
        }

        private static void Step(Coroutine co)
        {
            if (co.m_Done) return;
            bool moved;
            try
            {
                moved = co.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Engine.LogException(e);
                moved = false;
            }
            if (co.m_Done) return;
            if (!moved)
            {
                Finish(co);
                return;
            }
            object y = co.m_Routine.Current;
            co.m_Child = null;
            if (y is WaitForSeconds)
            {
                co.m_WaitKind = WaitSeconds;
                co.m_ResumeAt = Time.s_Time + ((WaitForSeconds)y).m_Seconds;
                co.m_ReadyFrame = Time.s_FrameCount + 1;
            }
            else if (y is WaitForFixedUpdate)
            {
                co.m_WaitKind = WaitFixed;
                co.m_ReadyFixedStep = Time.s_FixedStepCount + 1;
            }
            else if (y is Coroutine)
            {
                WaitOn(co, (Coroutine)y);
            }
            else if (y is IEnumerator)
            {
                Coroutine child = new Coroutine();
                child.m_Owner = co.m_Owner;
                child.m_Routine = (IEnumerator)y;
                child.m_ImplicitParent = co;
                s_Running.Add(child);
                co.m_WaitKind = WaitChild;
                co.m_Child = child;
                Step(child);
                if (child.m_Done) NextFrame(co);
                else child.m_Waiters.Add(co);
            }
            else
            {
                WWW www = y as WWW;
                // A yielded WWW stalls the whole frame until its request ends; Unity keeps running
                // frames and resumes the coroutine once the download is done.
                if (www != null) www.WaitUntilDone();
                NextFrame(co);
            }
        }

        private static void WaitOn(Coroutine co, Coroutine child)
        {
            if (child.m_Done)
            {
                NextFrame(co);
                return;
            }
            co.m_WaitKind = WaitChild;
            co.m_Child = child;
            child.m_Waiters.Add(co);
        }

        private static void NextFrame(Coroutine co)
        {
            co.m_WaitKind = WaitFrame;
            co.m_ReadyFrame = Time.s_FrameCount + 1;
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Running.Remove(co);
            foreach (Coroutine w in co.m_Waiters.ToArray())
            {
                if (!w.m_Done && w.m_Child == co) Step(w);
            }
            co.m_Waiters.Clear();
        }

        private static void Stop(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            s_Running.Remove(co);
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_ImplicitParent == co) Stop(c);
            }
        }

        internal static void RunFrame()
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_WaitKind == WaitFrame && co.m_ReadyFrame <= Time.s_FrameCount) Step(co);
                else if (co.m_WaitKind == WaitSeconds && co.m_ReadyFrame <= Time.s_FrameCount && co.m_ResumeAt <= Time.s_Time + 1e-9) Step(co);
            }
        }

        internal static void RunFixed()
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (!co.m_Done && co.m_WaitKind == WaitFixed && co.m_ReadyFixedStep <= Time.s_FixedStepCount) Step(co);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (ReferenceEquals(co.m_Owner, owner)) Stop(co);
            }
        }

        internal static void StopByName(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (ReferenceEquals(co.m_Owner, owner) && co.m_MethodName == methodName) Stop(co);
            }
        }

    }
}
