// Stand-in for Unity's engine (UnityEngine): the frame loop over simulated time, coroutines and
// their yield instructions, Invoke and the end-of-frame Destroy. Unity itself is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waiting;
        float waitUntil;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
            Loop.coroutines.Add(this);
        }
        internal void Stop() { done = true; }

        bool Ready()
        {
            switch (waiting)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= waitUntil;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine co: return co.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        /// <summary>Runs the coroutine up to its next yield, as Unity does on StartCoroutine and
        /// then once a frame while the awaited instruction is done.</summary>
        internal void Step()
        {
            if (done) return;
            if (owner == null || owner.destroyed) { done = true; return; }
            if (!Ready()) return;
            waiting = null;
            while (stack.Count > 0)
            {
                IEnumerator e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    done = true;
                    return;
                }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                // Time.time here is not scaled by timeScale (it grows by FrameTime each frame), so
                // WaitForSeconds ignores timeScale, unlike Unity, where it waits in scaled time.
                if (y is WaitForSeconds w) waitUntil = Time.time + w.seconds;
                waiting = y;
                if (y is CustomYieldInstruction c && !c.keepWaiting) continue;
                return;
            }
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        volatile bool finished;
        Action<AsyncOperation> onCompleted;
        public virtual bool isDone { get { return finished; } }
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else onCompleted += value; }
            remove { onCompleted -= value; }
        }
        /// <summary>Marks the operation done and fires completed on the frame loop.</summary>
        internal void Finish()
        {
            finished = true;
            Loop.Post(() => onCompleted?.Invoke(this));
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Unlike Unity's measured frame time, this is a fixed step: with timeScale 0.5 it is
        /// always 1/60 of a second, and 0 while time is paused.
        /// </summary>
        public static float deltaTime { get { return Loop.FrameTime * timeScale; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    /// <summary>The frame loop. Each frame: Start for new behaviours, Update, coroutines, Invoke,
    /// LateUpdate, then the objects destroyed this frame go. Time advances by a fixed step.</summary>
    public static class Loop
    {
        public const float FrameTime = 1f / 30f;
        internal static float levelLoadTime;
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly List<(MonoBehaviour mb, string method, float at, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly Queue<Action> posted = new Queue<Action>();
        static readonly List<Task> pending = new List<Task>();
        internal static Action beforeFrame;

        static readonly List<(float at, Action a)> timers = new List<(float, Action)>();
        /// <summary>Runs an action on the frame loop once simulated time reaches the given time.</summary>
        internal static void At(float time, Action a) { timers.Add((time, a)); }
        internal static void Post(Action a) { lock (posted) posted.Enqueue(a); }
        /// <summary>A web request in flight: the loop waits for it in real time rather than
        /// letting simulated time run ahead of it.</summary>
        internal static void AddPending(Task t) { lock (pending) pending.Add(t); }

        internal static void ScheduleDestroy(Object obj, float delay) { destroyQueue.Add((obj, Time.time + delay)); }
        internal static void CancelInvoke(MonoBehaviour mb, string method) { invokes.RemoveAll(i => i.mb == mb && (method == null || i.method == method)); }

        internal static void Reset()
        {
            coroutines.Clear(); destroyQueue.Clear(); invokes.Clear(); timers.Clear();
            lock (posted) posted.Clear();
            lock (pending) pending.Clear();
            Time.time = 0; Time.frameCount = 0; Time.timeScale = 1f; levelLoadTime = 0;
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.SceneObjects(false))
                foreach (Component c in go.components)
                    if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed && mb.onEnabled) list.Add(mb);
            return list;
        }

        public static void Frame()
        {
            WaitPending();
            RunPosted();
            beforeFrame?.Invoke();
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (!mb.started && !mb.destroyed) { mb.started = true; mb.Call("Start"); }
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (mb.started && !mb.destroyed) mb.Call("Update");
            foreach (Coroutine co in coroutines.ToList()) co.Step();
            coroutines.RemoveAll(c => c.done);
            foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(inv);
                if (inv.mb == null) continue;
                if (inv.repeat > 0) invokes.Add((inv.mb, inv.method, inv.at + inv.repeat, inv.repeat));
                inv.mb.Call(inv.method);
            }
            foreach (var timer in timers.Where(t => t.at <= Time.time).ToList())
            {
                timers.Remove(timer);
                try { timer.a(); } catch (Exception ex) { Debug.LogException(ex); }
            }
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (mb.started && !mb.destroyed) mb.Call("LateUpdate");
            RunPosted();
            foreach (var d in destroyQueue.Where(d => d.at <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                d.obj.DestroyNow();
            }
            // Time.time always grows by FrameTime, whatever timeScale is, whereas Unity's
            // Time.time is scaled time and stops when timeScale is 0.
            Time.time += FrameTime;
            Time.frameCount++;
            SceneManagement.SceneManager.RunPendingLoad();
        }

        static void RunPosted()
        {
            while (true)
            {
                Action a;
                lock (posted) { if (posted.Count == 0) return; a = posted.Dequeue(); }
                try { a(); } catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        static void WaitPending()
        {
            Task[] tasks;
            lock (pending) { pending.RemoveAll(t => t.IsCompleted); tasks = pending.ToArray(); }
            if (tasks.Length > 0) Task.WaitAny(tasks, 10000);
        }

        /// <summary>Runs frames until the condition holds or the simulated time limit passes;
        /// returns whether the condition held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            float end = Time.time + maxSeconds;
            while (Time.time < end)
            {
                if (condition()) return true;
                if (Application.quitRequested) return condition();
                Frame();
            }
            return condition();
        }
        public static void RunFor(float seconds) { RunUntil(() => false, seconds); }
    }
}
