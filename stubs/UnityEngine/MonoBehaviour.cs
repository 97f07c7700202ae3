// Stand-in for Unity's MonoBehaviour: the base of the game's scripts. The host loop sends it Awake,
// OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable and OnDestroy, runs its coroutines and
// calls its Invokes.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;    // Awake has run
        internal bool live;      // OnEnable has run and OnDisable not since
        internal bool started;   // Start has run
        internal Action update, fixedUpdate, lateUpdate;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(this, routine);
        }

        public void Invoke(string methodName, float time)
        {
            Host.Invoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Host.Invoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Host.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Host.CancelInvoke(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
