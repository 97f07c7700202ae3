// Stand-in for Unity's player loop: keeps the live objects, builds the registered scenes, and runs
// frames of 1/60 s of simulated time (fixed steps with physics, Start, Update, coroutines, Invokes,
// LateUpdate, then the destroys and scene load of the end of the frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Every frame advances time by exactly this amount; in Unity a frame lasts as long as it
        /// really took to run.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        // Every GameObject not yet destroyed (scene objects and prefab parts), in creation order.
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(Object target, double time)> destroys = new List<(Object, double)>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();

        // While a scene is built or a clone is made, Awake/OnEnable wait here.
        static int deferDepth;
        static List<MonoBehaviour> deferred = new List<MonoBehaviour>();

        static bool inFrame;
        static bool loading;
        static int activeScene = -1;
        static int pendingLoad = -1;
        static AsyncOperation pendingAsync;

        // Found objects per type, kept until anything is added, removed, moved or (de)activated.
        static int version;
        static int cacheVersion = -1;
        static readonly Dictionary<Type, Object[]> found = new Dictionary<Type, Object[]>();

        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double time;
            public float repeatRate;
            public int frame = -1;
            public bool cancelled;
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes.Add((name, build));
        }

        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            go.prefabRoot = true;
            version++;
            return go;
        }

        public static void Frame()
        {
            inFrame = true;
            Time.BeginFrame();
            Input.BeginFrame(keysPressed);
            keysPressed.Clear();

            RunStarts();
            while (Time.fixedTimeValue + Time.fixedDeltaTime <= Time.timeValue + 1e-6)
            {
                Time.fixedTimeValue += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                for (int i = 0; i < behaviours.Count; i++)
                {
                    MonoBehaviour b = behaviours[i];
                    if (b.live && b.started && b.fixedUpdate != null)
                    {
                        Call(b.fixedUpdate);
                    }
                }
                Physics2D.Simulate(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            RunStarts();
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.live && b.started && b.update != null)
                {
                    Call(b.update);
                }
            }
            RunCoroutines();
            RunInvokes();
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.live && b.started && b.lateUpdate != null)
                {
                    Call(b.lateUpdate);
                }
            }

            RunDestroys();
            if (pendingLoad >= 0)
            {
                int index = pendingLoad;
                pendingLoad = -1;
                LoadNow(index);
            }
            else if (pendingAsync != null)
            {
                AsyncOperation op = pendingAsync;
                if (Time.frameCount > op.frame && op.allowSceneActivation)
                {
                    pendingAsync = null;
                    LoadNow(op.sceneIndex);
                    op.progress = 1f;
                    op.isDone = true;
                }
                else
                {
                    op.progress = 0.9f;
                }
            }
            Input.EndFrame();
            inFrame = false;
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        public static void Seconds(float s)
        {
            Frames((int)Math.Ceiling(s / FrameTime - 1e-3));
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            int frames = (int)Math.Ceiling(maxSeconds / FrameTime - 1e-3);
            for (int i = 0; i < frames; i++)
            {
                if (done())
                {
                    return true;
                }
                Frame();
            }
            return done();
        }

        public static void PressKey(KeyCode k)
        {
            keysPressed.Add(k);
        }

        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            scenes.Clear();
            keysPressed.Clear();
            deferDepth = 0;
            deferred = new List<MonoBehaviour>();
            inFrame = false;
            loading = false;
            activeScene = -1;
            pendingLoad = -1;
            pendingAsync = null;
            version++;
            Time.Reset();
            Input.Reset();
            AndroidJavaClass.Calls.Clear();
        }

        // ---- scenes ----

        internal static int SceneCount => scenes.Count;

        internal static Scene ActiveScene => activeScene < 0 ? new Scene(null) : new Scene(scenes[activeScene].name);

        internal static int SceneIndex(string name)
        {
            int index = scenes.FindIndex(s => s.name == name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            }
            return index;
        }

        internal static void LoadScene(int index)
        {
            // An index outside the registered scenes is dropped without a message, where Unity
            // logs an error.
            if (index < 0 || index >= scenes.Count)
            {
                return;
            }
            if (inFrame || loading)
            {
                pendingLoad = index;
            }
            else
            {
                LoadNow(index);
            }
        }

        internal static AsyncOperation LoadSceneAsync(int index)
        {
            AsyncOperation op = new AsyncOperation();
            if (index < 0 || index >= scenes.Count)
            {
                // The operation returned for a scene that cannot be loaded is never done; Unity
                // returns null for such a call.
                return op;
            }
            op.sceneIndex = index;
            op.frame = Time.frameCount;
            pendingAsync = op;
            return op;
        }

        static void LoadNow(int index)
        {
            loading = true;
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad && !go.prefabRoot)
                {
                    DestroyNow(go);
                }
            }
            activeScene = index;
            deferDepth++;
            try
            {
                scenes[index].build();
            }
            finally
            {
                deferDepth--;
                loading = false;
            }
            Flush();
            // What the new scene's Awakes destroyed (a second singleton) is gone before any Start.
            RunDestroys();
        }

        // ---- objects ----

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            version++;
        }

        // Components of the active objects of the loaded scenes (prefabs never), in creation order.
        internal static Object[] FindAll(Type type)
        {
            if (cacheVersion != version)
            {
                found.Clear();
                cacheVersion = version;
            }
            if (!found.TryGetValue(type, out Object[] result))
            {
                List<Object> list = new List<Object>();
                foreach (GameObject go in objects)
                {
                    if (go.destroyed || !go.activeInScene)
                    {
                        continue;
                    }
                    if (type == typeof(GameObject))
                    {
                        list.Add(go);
                        continue;
                    }
                    foreach (Component c in go.components)
                    {
                        if (!c.destroyed && type.IsInstanceOfType(c))
                        {
                            list.Add(c);
                        }
                    }
                }
                result = list.ToArray();
                found[type] = result;
            }
            return result;
        }

        internal static GameObject[] SceneObjects()
        {
            return Array.ConvertAll(FindAll(typeof(GameObject)), o => (GameObject)o);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            version++;
            if (c is MonoBehaviour b)
            {
                b.update = Message<Action>(b, "Update");
                b.fixedUpdate = Message<Action>(b, "FixedUpdate");
                b.lateUpdate = Message<Action>(b, "LateUpdate");
                behaviours.Add(b);
                if (go.activeInScene)
                {
                    if (deferDepth > 0)
                    {
                        deferred.Add(b);
                    }
                    else
                    {
                        Wake(b);
                    }
                }
            }
            return c;
        }

        // Awake (once), then OnEnable if the script is enabled on an active object.
        static void Wake(MonoBehaviour b)
        {
            if (b.destroyed || !b.go.activeInScene)
            {
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.isEnabled && !b.live && !b.destroyed && b.go.activeInScene)
            {
                b.live = true;
                Send(b, "OnEnable");
            }
        }

        static void Flush()
        {
            while (deferDepth == 0 && deferred.Count > 0)
            {
                List<MonoBehaviour> list = deferred;
                deferred = new List<MonoBehaviour>();
                foreach (MonoBehaviour b in list)
                {
                    Wake(b);
                }
            }
        }

        static List<MonoBehaviour> Scripts(GameObject go, List<MonoBehaviour> list)
        {
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour b && !b.destroyed)
                {
                    list.Add(b);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                if (child.gameObject.active)
                {
                    Scripts(child.gameObject, list);
                }
            }
            return list;
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.active == value)
            {
                return;
            }
            bool was = go.activeInScene;
            go.active = value;
            version++;
            ActiveChanged(go, was);
        }

        internal static void ParentChanged(Transform t, bool wasActive)
        {
            version++;
            ActiveChanged(t.gameObject, wasActive);
        }

        static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInScene;
            if (was == now)
            {
                return;
            }
            if (now)
            {
                foreach (MonoBehaviour b in Scripts(go, new List<MonoBehaviour>()))
                {
                    if (deferDepth > 0)
                    {
                        deferred.Add(b);
                    }
                    else
                    {
                        Wake(b);
                    }
                }
            }
            else
            {
                // The object's own scripts, and those of its children that were active with it.
                Deactivate(Scripts(go, new List<MonoBehaviour>()));
            }
        }

        static void Deactivate(List<MonoBehaviour> list)
        {
            foreach (MonoBehaviour b in list)
            {
                StopCoroutines(b);
                if (b.live)
                {
                    b.live = false;
                    Send(b, "OnDisable");
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (behaviour is MonoBehaviour b && b.awoken && !b.destroyed)
            {
                if (b.isEnabled && !b.live && b.go.activeInScene)
                {
                    b.live = true;
                    Send(b, "OnEnable");
                }
                else if (!b.isEnabled && b.live)
                {
                    b.live = false;
                    Send(b, "OnDisable");
                }
            }
        }

        internal static void Destroy(Object target, float t)
        {
            if (target != null)
            {
                destroys.Add((target, Time.timeValue + t));
            }
        }

        static void RunDestroys()
        {
            foreach ((Object target, double time) in destroys.ToArray())
            {
                if (time <= Time.timeValue + 1e-6)
                {
                    destroys.Remove((target, time));
                    DestroyNow(target);
                }
            }
        }

        static void DestroyNow(Object target)
        {
            if (target == null)
            {
                return;
            }
            // A Transform passed here matches none of the branches and is left as it is, without
            // the error Unity logs when a Transform is destroyed.
            if (target is GameObject go)
            {
                List<MonoBehaviour> list = new List<MonoBehaviour>();
                if (go.activeInScene)
                {
                    Scripts(go, list);
                    Deactivate(list);
                }
                DestroyTree(go);
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (target is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b)
                {
                    Deactivate(new List<MonoBehaviour> { b });
                    if (b.awoken)
                    {
                        Send(b, "OnDestroy");
                    }
                    behaviours.Remove(b);
                    CancelInvoke(b, null);
                }
                c.destroyed = true;
                c.go.components.Remove(c);
                version++;
            }
            else if (!(target is Component))
            {
                target.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && b.awoken && !b.destroyed)
                {
                    Send(b, "OnDestroy");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour b)
                {
                    behaviours.Remove(b);
                    StopCoroutines(b);
                    CancelInvoke(b, null);
                }
            }
            objects.Remove(go);
            version++;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            deferDepth++;
            try
            {
                GameObject root = CloneTree(source, map);
                root.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        CopyFields(from, pair.Value, map, 0);
                    }
                }
                Transform t = root.transform;
                Transform s = source.transform;
                if (placed)
                {
                    t.SetParent(parent, false);
                    t.position = position;
                    t.rotation = rotation;
                }
                else if (parent != null && !worldPositionStays)
                {
                    t.SetParent(parent, false);
                }
                else
                {
                    t.localPosition = s.position;
                    t.localRotation = s.rotation;
                    t.SetParent(parent, true);
                }
            }
            finally
            {
                deferDepth--;
            }
            Flush();
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.active = source.active;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.ToArray())
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = AddComponent(go, c.GetType());
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).isEnabled = b.isEnabled;
                }
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children.ToArray())
            {
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> copyable = new Dictionary<Type, bool>();

        // The fields that the engine serializes and so copies: of the game's types the public and
        // [SerializeField] ones; of the engine's own types all. Only values the serializer can hold.
        static FieldInfo[] CopiedFields(Type type)
        {
            if (!copiedFields.TryGetValue(type, out FieldInfo[] fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    bool engine = t.Assembly == typeof(Host).Assembly;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !IsCopyable(f.FieldType))
                        {
                            continue;
                        }
                        if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        {
                            list.Add(f);
                        }
                    }
                }
                fields = list.ToArray();
                copiedFields[type] = fields;
            }
            return fields;
        }

        static bool IsCopyable(Type t)
        {
            if (!copyable.TryGetValue(t, out bool result))
            {
                copyable[t] = false;
                // Any struct counts as copyable here, while Unity serializes only its built-in
                // structs and those marked [Serializable], so a field of another struct keeps its
                // value in a clone here but is not copied by Unity.
                if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
                {
                    result = true;
                }
                else if (t.IsArray)
                {
                    // Only the element type is checked, so an array or List whose elements are
                    // themselves arrays or Lists passes too; Unity serializes no nested
                    // collections, so such a field is not copied there.
                    result = t.GetArrayRank() == 1 && IsCopyable(t.GetElementType());
                }
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    result = IsCopyable(t.GetGenericArguments()[0]);
                }
                else
                {
                    result = t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                        && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
                        && (t.Namespace == null || !t.Namespace.StartsWith("System"));
                }
                copyable[t] = result;
            }
            return result;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in CopiedFields(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field of a serializable class stays null in the clone; Unity's serializer has
            // no null for such fields and gives the clone a new instance.
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (depth > 10)
            {
                return null;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            Type type = value.GetType();
            object result = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        // ---- messages ----

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // The method of that name, private or public, declared by the type or a base of it.
        static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                        {
                            if (method == null || m.GetParameters().Length == 0)
                            {
                                method = m;
                            }
                        }
                    }
                }
                methods[(type, name)] = method;
            }
            return method;
        }

        static T Message<T>(MonoBehaviour b, string name) where T : Delegate
        {
            MethodInfo m = Method(b.GetType(), name);
            return m != null && m.GetParameters().Length == 0 && m.ReturnType == typeof(void) ? (T)m.CreateDelegate(typeof(T), b) : null;
        }

        // Awake, OnEnable, Start (a coroutine too), OnDisable, OnDestroy.
        static void Send(MonoBehaviour b, string name)
        {
            MethodInfo m = Method(b.GetType(), name);
            if (m == null || m.GetParameters().Length != 0)
            {
                return;
            }
            object result = Invoke(m, b, null);
            // Any message that returns an IEnumerator runs as a coroutine here, Awake included,
            // whereas Unity reports an error for an Awake written as a coroutine and does not run
            // it as one.
            if (result is IEnumerator routine)
            {
                StartCoroutine(b, routine);
            }
        }

        // SendMessage and Invoke: true when the script has the method.
        internal static bool CallByName(MonoBehaviour b, string name, object value)
        {
            MethodInfo m = Method(b.GetType(), name);
            if (m == null)
            {
                return false;
            }
            Invoke(m, b, m.GetParameters().Length == 0 ? null : new[] { value });
            return true;
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                return null;
            }
        }

        static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static void RunStarts()
        {
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.live && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (b.destroyed || !b.go.activeInScene)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = b, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs the coroutine to its next yield and notes what it waits for.
        static void Step(Coroutine c)
        {
            while (true)
            {
                c.until = null;
                c.inner = null;
                c.operation = null;
                c.resumeTime = double.NaN;
                c.resumeRealtime = double.NaN;
                bool more;
                try
                {
                    more = !c.done && c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (!more)
                {
                    c.done = true;
                    Coroutine waiting = c.continueWhenFinished;
                    if (waiting != null && !waiting.done && waiting.inner == c)
                    {
                        Step(waiting);
                    }
                    return;
                }
                if (c.done)
                {
                    return;
                }
                c.yieldFrame = Time.frameCount;
                switch (c.routine.Current)
                {
                    case WaitForSeconds w:
                        c.resumeTime = Time.timeValue + w.seconds;
                        break;
                    case WaitForSecondsRealtime w:
                        c.resumeRealtime = Time.unscaledTimeValue + w.waitTime;
                        break;
                    case WaitUntil w:
                        c.until = w.predicate;
                        break;
                    case AsyncOperation op:
                        c.operation = op;
                        break;
                    case Coroutine inner:
                        c.inner = inner;
                        break;
                    case IEnumerator nested:
                        c.inner = StartCoroutine(c.owner, nested);
                        break;
                }
                if (c.inner != null)
                {
                    if (!c.inner.done)
                    {
                        c.inner.continueWhenFinished = c;
                        return;
                    }
                    continue;
                }
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            if (Time.frameCount <= c.yieldFrame)
            {
                return false;
            }
            if (!double.IsNaN(c.resumeTime))
            {
                return Time.timeValue >= c.resumeTime - 1e-6;
            }
            if (!double.IsNaN(c.resumeRealtime))
            {
                return Time.unscaledTimeValue >= c.resumeRealtime - 1e-6;
            }
            if (c.until != null)
            {
                try
                {
                    return c.until();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return false;
                }
            }
            if (c.operation != null)
            {
                return c.operation.isDone;
            }
            if (c.inner != null)
            {
                return c.inner.done;
            }
            return true;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && Ready(c))
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void StopCoroutines(MonoBehaviour b)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == b)
                {
                    c.done = true;
                }
            }
        }

        // ---- Invoke ----

        internal static void Invoke(MonoBehaviour b, string method, float time, float repeatRate)
        {
            if (Method(b.GetType(), method) == null)
            {
                Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            invokes.Add(new Invocation { owner = b, method = method, time = Time.timeValue + time, repeatRate = repeatRate });
        }

        internal static void CancelInvoke(MonoBehaviour b, string method)
        {
            foreach (Invocation i in invokes)
            {
                if (i.owner == b && (method == null || i.method == method))
                {
                    i.cancelled = true;
                }
            }
            invokes.RemoveAll(i => i.cancelled);
        }

        // Each due call runs once a frame at most; a repeating one is then due again repeatRate later.
        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.cancelled || i.time > Time.timeValue + 1e-6 || i.frame == Time.frameCount)
                {
                    continue;
                }
                if (i.repeatRate > 0f)
                {
                    i.time += i.repeatRate;
                    i.frame = Time.frameCount;
                }
                else
                {
                    i.cancelled = true;
                }
                CallByName(i.owner, i.method, null);
            }
            invokes.RemoveAll(i => i.cancelled);
        }
    }
}
