// Stand-in for the Unity engine's MonoBehaviour, coroutines and yield instructions, written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        /// <summary>
        /// Progress jumps straight from 0 to 1 on completion, whereas Unity reports intermediate
        /// values while the operation runs.
        /// </summary>
        public virtual float progress => isDone ? 1 : 0;
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        internal object waitingOn;
        internal float resumeAt;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; this.methodName = methodName; stack.Push(routine);
        }

        /// <summary>Runs the routine until its next yield; returns false when it has finished.</summary>
        internal bool Step()
        {
            while (stack.Count > 0)
            {
                if (waitingOn != null && !Ready()) return true;
                waitingOn = null;
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return false; }
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                switch (y)
                {
                    case null: waitingOn = PlayerLoopStandIn.NextFrame; return true;
                    case WaitForSeconds w: resumeAt = Time.time + w.seconds; waitingOn = w; return true;
                    case CustomYieldInstruction c: if (c.keepWaiting) { waitingOn = c; return true; } continue;
                    case IEnumerator nested: stack.Push(nested); continue;
                    case Coroutine c: if (!c.done) { waitingOn = c; return true; } continue;
                    default: waitingOn = y; return true; // WaitForEndOfFrame: after this frame's destroys; AsyncOperation: when done; others: next frame
                }
            }
            done = true;
            return false;
        }

        bool Ready() => waitingOn switch
        {
            WaitForSeconds _ => Time.time >= resumeAt,
            WaitForEndOfFrame _ => PlayerLoopStandIn.endOfFrame,
            CustomYieldInstruction c => !c.keepWaiting,
            Coroutine c => c.done,
            AsyncOperation op => op.isDone,
            _ => true,
        };
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        readonly List<(string name, float at, float rate)> invokes = new List<(string, float, float)>();

        internal void Awaken()
        {
            awoken = true;
            SerializedFields.FillSceneReferences(this);
            CallMessage("Awake");
            if (enabled && !destroyed && go.activeInHierarchy) CallMessage("OnEnable");
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Start(routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Start(routine, methodName);
        }
        Coroutine Start(IEnumerator routine, string name)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + gameObject.name + "' is inactive!");
                return new Coroutine(this, routine, name) { done = true };
            }
            var co = new Coroutine(this, routine, name);
            coroutines.Add(co);
            if (!co.Step()) coroutines.Remove(co);
            return co;
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
            coroutines.Remove(routine);
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.Where(c => c.stack.Contains(routine)).ToList()) StopCoroutine(c);
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.Where(c => c.methodName == methodName).ToList()) StopCoroutine(c);
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines) c.done = true;
            coroutines.Clear();
        }

        /// <summary>Resumes the coroutines whose wait is over; at the end of the frame only those waiting for it.</summary>
        internal void StepCoroutines(bool endOfFrame = false)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || destroyed) { coroutines.Remove(c); continue; }
                if (endOfFrame && !(c.waitingOn is WaitForEndOfFrame)) continue;
                if (!c.Step()) coroutines.Remove(c);
            }
        }

        public void Invoke(string methodName, float time) => invokes.Add((methodName, Time.time + time, -1));
        public void InvokeRepeating(string methodName, float time, float repeatRate) => invokes.Add((methodName, Time.time + time, repeatRate));
        public void CancelInvoke() => invokes.Clear();
        public void CancelInvoke(string methodName) => invokes.RemoveAll(i => i.name == methodName);
        public bool IsInvoking() => invokes.Count > 0;
        public bool IsInvoking(string methodName) => invokes.Any(i => i.name == methodName);

        internal void RunInvokes()
        {
            foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList())
            {
                int index = invokes.IndexOf(inv);
                if (index < 0) continue; // cancelled by an earlier call
                if (inv.rate >= 0) invokes[index] = (inv.name, inv.at + Math.Max(inv.rate, 0.0001f), inv.rate);
                else invokes.RemoveAt(index);
                if (!CallMessage(inv.name)) Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + inv.name + " couldn't be called.");
                if (destroyed) return;
            }
        }
    }
}
