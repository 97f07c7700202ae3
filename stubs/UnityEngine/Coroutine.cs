// Stand-in for Unity's coroutine types: what StartCoroutine returns and what a coroutine may yield.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal Coroutine continueWhenFinished;

        // What the coroutine waits for since its last yield.
        internal int yieldFrame;
        internal double resumeTime = double.NaN;
        internal double resumeRealtime = double.NaN;
        internal Func<bool> until;
        internal Coroutine inner;
        internal AsyncOperation operation;
    }

    /// <summary>Waits the given seconds of scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Waits the given seconds of unscaled time.</summary>
    public class WaitForSecondsRealtime : YieldInstruction
    {
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }
    }

    /// <summary>Waits until the predicate is true, checked once a frame.</summary>
    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }
}
