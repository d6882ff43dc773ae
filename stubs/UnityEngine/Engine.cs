// Stand-in for the Unity engine: the frame loop, messages, coroutines, scene loading, time, input,
// and the small static services the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new();
        internal static readonly List<Object> pendingDestroy = new();
        internal static readonly List<AsyncOperation> loads = new();
        internal static Action<int> buildScene;
        internal static int activeScene = -1, pendingScene = -1;
        internal static bool quit;
        // While a scene is built or an object cloned, messages wait until it is whole.
        internal static int suspended;
        private static double s_time, s_realtime;

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double until;
            public bool realtime;
            public int frame;
        }
        private static readonly List<Routine> s_routines = new();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new();

        /// <summary>Starts afresh: every object gone, then the start-up methods of the game, then scene 0.</summary>
        internal static void Start(Assembly game, Action<int> sceneBuilder)
        {
            foreach (GameObject go in roots.ToArray())
                DestroyNow(go);
            pendingDestroy.Clear();
            loads.Clear();
            s_routines.Clear();
            Input.keys.Clear();
            Input.mouse = quit = false;
            pendingScene = -1;
            s_time = s_realtime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Cursor.visible = true;
            Random.Reset();
            buildScene = sceneBuilder;
            foreach (MethodInfo m in game.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null)
                    m.Invoke(null, null);
            Load(0);
        }

        internal static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (GameObject g in Tree(child.gameObject))
                    yield return g;
        }

        internal static IEnumerable<GameObject> All() => roots.ToArray().SelectMany(Tree);

        internal static MethodInfo Method(Type type, string name)
        {
            if (!s_methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_methods[(type, name)] = method;
            }
            return method;
        }

        // An exception in a message is reported and the frame goes on, as in the engine.
        private static void Send(Component c, string message)
        {
            try { Method(c.GetType(), message)?.Invoke(c, null); }
            catch (TargetInvocationException e) { Console.Error.WriteLine($"{c.GetType().Name}.{message}: {e.InnerException}"); }
        }

        /// <summary>Sends Awake, OnEnable and OnDisable to whatever the change of activity concerns.</summary>
        internal static void Refresh(GameObject root)
        {
            if (suspended > 0 || root.asset || root.destroyed)
                return;
            foreach (GameObject go in Tree(root))
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is Behaviour b) || b.destroyed)
                        continue;
                    if (go.activeInHierarchy && !b.awoken)
                    {
                        b.awoken = true;
                        Send(b, "Awake");
                    }
                    bool on = go.activeInHierarchy && b.enabled && !b.destroyed;
                    if (on == b.on)
                        continue;
                    b.on = on;
                    // A behaviour whose enabled flag alone is cleared loses its coroutines here
                    // too, unlike Unity, which stops coroutines only when the game object goes
                    // inactive or is destroyed.
                    if (!on)
                        s_routines.RemoveAll(r => r.owner == b);
                    Send(b, on ? "OnEnable" : "OnDisable");
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            if (owner.gameObject.activeInHierarchy && Step(routine))
                s_routines.Add(routine);
            return new Coroutine { routine = routine };
        }

        internal static void StopCoroutine(Coroutine coroutine) => s_routines.RemoveAll(r => r == coroutine.routine);

        private static bool Step(Routine r)
        {
            try
            {
                if (!r.body.MoveNext())
                    return false;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"{r.owner.GetType().Name} coroutine: {e}");
                return false;
            }
            r.frame = Time.frameCount;
            r.realtime = r.body.Current is WaitForSecondsRealtime;
            // A yielded Coroutine, IEnumerator or AsyncOperation is not waited on here: like null
            // or any other value it gives 0, so the routine resumes on the next frame. Unity waits
            // for the nested coroutine or the operation to finish.
            r.until = r.body.Current switch
            {
                WaitForSeconds w => s_time + w.seconds,
                WaitForSecondsRealtime w => s_realtime + w.seconds,
                _ => 0,
            };
            return true;
        }

        /// <summary>One frame of dt seconds of real time.</summary>
        internal static void Frame(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            s_time += Time.deltaTime;
            s_realtime += dt;

            foreach (AsyncOperation load in loads.ToArray())
            {
                if (load.progress < 0.9f)
                    load.progress = 0.9f;
                else if (load.allowSceneActivation)
                {
                    loads.Remove(load);
                    load.progress = 1f;
                    load.isDone = true;
                    Load(load.scene);
                }
            }

            List<Behaviour> behaviours = All().SelectMany(go => go.components).OfType<Behaviour>().ToList();
            foreach (Behaviour b in behaviours)
            {
                if (b.on && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (Behaviour b in behaviours)
                if (b.on)
                    Send(b, "Update");
            foreach (Routine r in s_routines.ToArray())
                if (s_routines.Contains(r) && r.frame < Time.frameCount && (r.realtime ? s_realtime : s_time) >= r.until && !Step(r))
                    s_routines.Remove(r);
            foreach (Behaviour b in behaviours)
                if (b.on)
                    Send(b, "LateUpdate");

            foreach (Object obj in pendingDestroy.ToArray())
                DestroyNow(obj);
            pendingDestroy.Clear();
            if (pendingScene >= 0)
            {
                int scene = pendingScene;
                pendingScene = -1;
                Load(scene);
            }
        }

        private static void Load(int scene)
        {
            foreach (GameObject go in roots.ToArray())
                if (!go.dontDestroy)
                    DestroyNow(go);
            activeScene = scene;
            suspended++;
            try { buildScene(scene); }
            finally { suspended--; }
            foreach (GameObject go in roots.ToArray())
                Refresh(go);
            SceneManager.OnLoaded(scene);
        }

        private static void DestroyNow(Object obj)
        {
            // Destroying a Transform takes its whole game object here, unlike Unity, which refuses
            // to destroy a Transform and reports an error.
            if (obj is Component c && !(c is Transform))
            {
                if (!c.destroyed)
                {
                    Kill(c);
                    c.gameObject.components.Remove(c);
                }
                return;
            }
            GameObject root = obj as GameObject ?? (obj as Component)?.gameObject;
            if (root == null)
                return;
            foreach (GameObject go in Tree(root).ToList())
            {
                foreach (Component component in go.components)
                    Kill(component);
                go.destroyed = true;
            }
            if (root.transform.parent != null)
                root.transform.parent.children.Remove(root.transform);
            roots.Remove(root);
        }

        private static void Kill(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.on)
                {
                    b.on = false;
                    s_routines.RemoveAll(r => r.owner == b);
                    Send(b, "OnDisable");
                }
                if (b.awoken)
                    Send(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        /// <summary>Takes a hierarchy out of the scene: a prefab, which only Instantiate brings in.</summary>
        internal static GameObject MakeAsset(GameObject root)
        {
            roots.Remove(root);
            foreach (GameObject go in Tree(root))
                go.asset = true;
            return root;
        }

        /// <summary>
        /// Clones the whole hierarchy of the original. Fields of the clones that point into the
        /// original's hierarchy, also inside lists, point at the matching clones.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            // Only a game object or a component can be cloned here, and other objects fail at the
            // cast. Unity's Instantiate also copies objects such as a ScriptableObject.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            suspended++;
            try
            {
                copy = Copy(source, parent, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component c && !(c is Transform))
                        CopyFields(c, (Component)pair.Value, map);
            }
            finally { suspended--; }
            Refresh(copy);
            return (T)map[original];
        }

        private static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            // Clones keep the original's name here, unlike Unity, which adds a "(Clone)" suffix,
            // so GameObject.Find by name can match either one.
            var go = new GameObject(source.name);
            if (!source.activeSelf)
                go.SetActive(false);
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null)
                go.transform.SetParent(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.rotation = source.transform.rotation;
            go.transform.eulerAngles = source.transform.eulerAngles;
            foreach (Component c in source.components)
                if (!(c is Transform))
                    map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject, go.transform, map);
            return go;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b)
                ((Behaviour)to).enabled = b.enabled;
            // Every field that is not readonly is copied here, private ones without SerializeField
            // included, unlike Unity, which copies only serialized fields and leaves the rest at
            // their initial values.
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly)
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            // Only generic lists whose element type derives from Object get a new list. Arrays and
            // every other reference are shared between the original and the clone, unlike Unity,
            // which gives the clone its own copies of serialized arrays and classes.
            if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }

    public class Coroutine { internal object routine; }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation
    {
        internal int scene;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation = true;
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { None, Space, Escape, Q, W, E, A, D, Alpha1, Alpha2, Alpha3 }

    /// <summary>Keys and the left mouse button are down for the one frame the player presses them in.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new();
        internal static bool mouse;
        public static bool anyKeyDown => keys.Count > 0 || mouse;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && mouse;
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;
    }

    /// <summary>Kept in a key=value file; the player can point it elsewhere.</summary>
    public static class PlayerPrefs
    {
        internal static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        private static Dictionary<string, int> Read() => File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Read().TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public enum RuntimeInitializeLoadType { BeforeSplashScreen }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName, fileName;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        /// <summary>
        /// Objects kept by DontDestroyOnLoad come back here as well, unlike Unity, which keeps them
        /// in a separate scene outside this list.
        /// </summary>
        public GameObject[] GetRootGameObjects() => Engine.roots.ToArray();
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void OnLoaded(int scene) => sceneLoaded?.Invoke(new Scene { buildIndex = scene }, LoadSceneMode.Single);

        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var load = new AsyncOperation { scene = sceneBuildIndex };
            Engine.loads.Add(load);
            return load;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>A listener added twice is called twice.</summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> m_calls = new();
        public void AddListener(UnityAction call) => m_calls.Add(call);
        public void RemoveListener(UnityAction call) => m_calls.RemoveAll(c => c == call);
        public void RemoveAllListeners() => m_calls.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in m_calls.ToArray())
                call();
        }
    }
}
