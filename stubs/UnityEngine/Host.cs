// Stand-in for the Unity engine: the frame loop, time, input, logging, resources and scene loading.
// Host is the stand-in-only part that a host program (the example, the tests) drives. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Stand-in only: what Unity's player loop does, driven by the host.</summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<KeyValuePair<double, Action>> invokes = new List<KeyValuePair<double, Action>>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly List<KeyValuePair<string, GameObject>> resources = new List<KeyValuePair<string, GameObject>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        internal static int frame;
        static AsyncOperation loading;
        static string loadingScene;
        internal static string activeScene = "";

        /// <summary>Every line logged through Debug, errors with an "[Error] " prefix.</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>Destroys every object at once and starts again with an empty scene of that name.</summary>
        public static void Reset(string sceneName = "")
        {
            UnloadScene();
            destroyQueue.Clear();
            invokes.Clear();
            keys.Clear();
            resources.Clear();
            Log.Clear();
            loading = null;
            frame = 0;
            Time.time = 0f;
            Time.deltaTime = 0f;
            activeScene = sceneName;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) keys.Add(key);
            else keys.Remove(key);
        }

        /// <summary>Makes a GameObject loadable from Resources under that path ("Folder/Name").</summary>
        public static void RegisterResource(string path, GameObject go)
        {
            resources.Add(new KeyValuePair<string, GameObject>(path, go));
        }

        /// <summary>Runs frames of deltaTime until that many seconds have passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (int i = (int)Math.Round(seconds / deltaTime); i > 0; i--) Step(deltaTime);
        }

        /// <summary>One frame: Starts, Updates, Invokes, coroutines, animators, LateUpdates, destroys.</summary>
        public static void Step(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (MonoBehaviour mb in Live<MonoBehaviour>())
            {
                if (mb.started || !Alive(mb)) continue;
                mb.started = true;
                mb.Send("Start");
            }
            Message("Update");
            foreach (var due in invokes.Where(i => i.Key <= Time.time + 1e-5).ToArray())
            {
                invokes.Remove(due);
                due.Value();
            }
            foreach (Coroutine c in Live<MonoBehaviour>().SelectMany(mb => mb.routines).ToArray())
                if (!c.stopped && c.stepFrame != frame && Ready(c)) Advance(c);
            foreach (Component c in Live<Component>())
                if (Alive(c)) c.Tick(deltaTime);
            Message("LateUpdate");
            foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
            FinishLoading();
        }

        static IEnumerable<T> Live<T>() where T : Component
        {
            return objects.ToArray().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
        }

        static bool Alive(Component c)
        {
            return !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        static void Message(string methodName)
        {
            foreach (MonoBehaviour mb in Live<MonoBehaviour>())
                if (mb.started && Alive(mb)) mb.Send(methodName);
        }

        static bool Ready(Coroutine c)
        {
            switch (c.routine.Current)
            {
                case WaitForSeconds _:
                case WaitForSecondsRealtime _: return Time.time >= c.resumeAt - 1e-5;
                case Coroutine inner: return inner.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        /// <summary>Runs the coroutine to its next yield; a finished one resumes the one waiting on it.</summary>
        internal static void Advance(Coroutine c)
        {
            c.stepFrame = frame;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (c.stopped) return;
            if (!more)
            {
                c.done = true;
                c.owner.routines.Remove(c);
                if (c.waiter != null && !c.waiter.stopped) Advance(c.waiter);
                return;
            }
            object wait = c.routine.Current;
            if (wait is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
            // A realtime wait counts Time.time here, the same clock as WaitForSeconds. Unity
            // measures WaitForSecondsRealtime in unscaled real time.
            if (wait is WaitForSecondsRealtime r) c.resumeAt = Time.time + r.seconds;
            if (wait is Coroutine inner) inner.waiter = c;
        }

        internal static void DestroyNow(Object o)
        {
            // A component passed to Destroy takes its whole GameObject down here. In Unity,
            // Destroy on a component removes only that component and leaves the GameObject in
            // place.
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            if (go == null) return;
            if (go.activeInHierarchy) go.Propagate(false);
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>())
                if (mb.awoken) mb.Send("OnDestroy");
            go.transform.Attach(null);
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            objects.Remove(go);
        }

        static void UnloadScene()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
        }

        internal static AsyncOperation Load(string sceneName)
        {
            loadingScene = sceneName;
            return loading = new AsyncOperation();
        }

        // Progress 0.9 the frame after the call, 1 the next; the frame after that the scene changes.
        static void FinishLoading()
        {
            if (loading == null) return;
            if (loading.progress >= 1f)
            {
                UnloadScene();
                activeScene = loadingScene;
                loading.isDone = true;
                loading = null;
                Console.WriteLine("[Host] scene '" + activeScene + "' loaded, progress 1");
            }
            else loading.progress = loading.progress > 0f ? 1f : 0.9f;
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            string key = type.FullName + ":" + name + ":" + parameterCount;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
            }
            return methods[key] = found;
        }

        /// <summary>The fields Instantiate copies: public ones of serializable types and [SerializeField] ones.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fields.TryGetValue(type, out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != typeof(Component); t = t.BaseType)
            {
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsInitOnly && (f.IsDefined(typeof(SerializeField)) || (f.IsPublic && Serializable(f.FieldType)))));
            }
            return fields[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)
                || t == typeof(AnimationCurve) || (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t));
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }
    }

    /// <summary>
    /// Only the keys the scripts use are declared, and they are numbered from zero. In Unity the
    /// KeyCode values follow character codes, so KeyCode.A is 97 there and 0 here.
    /// </summary>
    public enum KeyCode { A, C, D, Q, S, W, X, Z, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5 }

    public static class Input
    {
        /// <summary>
        /// Key state comes only from what the host set through Host.SetKey, not from a keyboard as
        /// in Unity.
        /// </summary>
        public static bool GetKey(KeyCode key) { return Host.keys.Contains(key); }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(Convert.ToString(message, System.Globalization.CultureInfo.InvariantCulture)); }

        public static void LogError(object message) { Write("[Error] " + message); }

        static void Write(string line)
        {
            Host.Log.Add(line);
            Console.WriteLine(line);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
    }

    public static class Resources
    {
        /// <summary>The GameObjects the host registered under that folder.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Host.resources.Where(r => r.Key.StartsWith(path.TrimEnd('/') + "/")).Select(r => r.Value).OfType<T>().ToArray();
        }

        /// <summary>A registered GameObject, or a TextAsset from a file under Resources/ beside the program.</summary>
        public static T Load<T>(string path) where T : Object
        {
            T registered = Host.resources.Where(r => r.Key == path).Select(r => r.Value).OfType<T>().FirstOrDefault();
            if (registered != null || !typeof(T).IsAssignableFrom(typeof(TextAsset))) return registered;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public float progress { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Host.Load(sceneName); }

        public static Scene GetActiveScene() { return new Scene { name = Host.activeScene }; }
    }
}
