// Stand-in for the Unity engine (MonoBehaviour, coroutines and yield instructions) — not the engine; see README.md.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnableCalled;

        /// <summary>Runs the routine at once up to its first yield; the rest is resumed by Host.Frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine { owner = this };
            coroutine.stack.Push(routine);
            Host.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        internal void StopCoroutines()
        {
            foreach (Coroutine c in Host.coroutines) if (c.owner == (object)this) c.done = true;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal int yieldFrame;
        internal float resumeTime;
        internal bool done;

        /// <summary>Whether it may go on in this phase of the frame (endOfFrame: the WaitForEndOfFrame phase).</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (waitingFor is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= yieldFrame) return false;
            if (waitingFor is WaitForSeconds) return Time.time >= resumeTime;
            if (waitingFor is Coroutine c) return c.done;
            return true;
        }

        /// <summary>Runs until the next yield; a yielded IEnumerator (a CustomYieldInstruction too) runs nested.</summary>
        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more = false;
                if (!Host.Guard(() => more = top.MoveNext())) done = true;
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = top.Current;
                yieldFrame = Time.frameCount;
                if (waitingFor is WaitForSeconds w) resumeTime = Time.time + w.seconds;
                return;
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    /// <summary>Waits while keepWaiting holds, checked once a frame after Update.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting { get { return Time.unscaledTime < until; } }
    }
}
