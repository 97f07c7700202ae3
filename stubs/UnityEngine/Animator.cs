// Stand-in for Unity's Animator: it records the state last played and the parameters set; nothing
// is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>The state name of the last Play.</summary>
        public string state { get; private set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            state = stateName;
        }

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            return parameters.TryGetValue(name, out object v) && v is bool b && b;
        }

        public void SetTrigger(string name)
        {
            parameters[name] = true;
        }
    }
}
