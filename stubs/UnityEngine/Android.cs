// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject, AndroidJavaRunnable) with
// no Java behind it: the activity runs a runnable at once when asked to run it on its UI thread, and
// every static call (the ad plugin's calls) is only recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            ClassName = className;
        }

        internal string ClassName { get; }

        public void Call(string methodName, params object[] args)
        {
            if (methodName == "runOnUiThread" && args.Length == 1 && args[0] is AndroidJavaRunnable runnable)
            {
                runnable();
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>Each CallStatic as "className.method", in call order.</summary>
        public static readonly List<string> Calls = new List<string>();

        public AndroidJavaClass(string className) : base(className)
        {
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Calls.Add(ClassName + "." + methodName);
        }

        // The only static field asked for is UnityPlayer.currentActivity.
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return (FieldType)(object)new AndroidJavaObject(ClassName + "." + fieldName);
        }
    }
}
