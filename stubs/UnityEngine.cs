// Stand-in for the Unity engine (UnityEngine): objects, components, the script lifecycle, game time,
// coroutines, invokes and scene loading, so the game's scripts run as the engine calls them.
// Physics, rendering and sound are not simulated: what they would show stays as state, and a sound
// that starts is logged. The class Engine at the end is the stand-in's own part, for the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Every GameObject joins Engine.live when it is constructed and leaves it when destroyed; its
    /// components sit in its comps list with the transform kept at the front; and script methods
    /// such as Awake or Start are found by name through reflection and called from Engine's frame
    /// loop, from loads, SetActive and AddComponent.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in the engine, a destroyed object compares equal to null.
        static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : (object)a == b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        internal Object Copy() => (Object)MemberwiseClone();

        // A deep copy: every field that pointed inside the original points at the same part of the copy.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>();
            bool wasLoading = Engine.loading;
            Engine.loading = true;
            var copy = Engine.CopyTree(original, null, map);
            Engine.loading = wasLoading;
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                for (var t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var v = f.GetValue(c);
                        if (v is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
                        else if (v is Object[] items)
                        {
                            items = (Object[])items.Clone();
                            for (int i = 0; i < items.Length; i++)
                                if ((object)items[i] != null && map.TryGetValue(items[i], out var item)) items[i] = (Object)item;
                            f.SetValue(c, items);
                        }
                    }
            copy.name += "(Clone)";
            // Only the position is applied and the rotation argument is ignored, whereas Unity
            // also sets the clone's rotation from it.
            copy.transform.position = position;
            if (!wasLoading) foreach (var o in copy.Tree()) Engine.Awaken(o);
            return copy;
        }

        /// <summary>
        /// Destruction takes effect at once here, so the object reads as null and drops out of
        /// FindObjectsOfType straight away; Unity holds back the actual destruction until after the
        /// current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is Component c) { c.destroyed = true; c.gameObject.comps.Remove(c); return; }
            var go = (GameObject)obj;
            go.transform.SetParent(null);
            foreach (var o in go.Tree().ToArray())
            {
                o.destroyed = true;
                o.comps.ForEach(x => x.destroyed = true);
                Engine.live.Remove(o);
            }
        }

        /// <summary>
        /// The root of any object is marked kept here, while Unity applies DontDestroyOnLoad only
        /// to root objects and components on them.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => (target as GameObject ?? ((Component)target).gameObject).Root.kept = true;

        public static T[] FindObjectsOfType<T>() =>
            Engine.live.Where(o => o.activeInHierarchy).SelectMany(o => o.comps.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal readonly List<Component> comps = new List<Component>();
        internal bool self = true, kept;

        public GameObject(string name)
        {
            this.name = name;
            Add(new Transform());
            Engine.live.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => self;
        public bool activeInHierarchy => self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal GameObject Root => transform.parent == null ? this : transform.parent.gameObject.Root;
        internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));

        public void SetActive(bool value)
        {
            self = value;
            if (value && !Engine.loading) foreach (var o in Tree()) Engine.Awaken(o);
        }

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        internal Component Add(Component c)
        {
            c.go = this;
            if (c is Transform t)
            {
                // A new transform, such as a RectTransform, takes the place of the one there.
                if (transform != null)
                {
                    t.SetParent(transform.parent);
                    transform.SetParent(null);
                    comps.Remove(transform);
                }
                transform = t;
                comps.Insert(0, t);
            }
            else comps.Add(c);
            if (c is MonoBehaviour && !Engine.loading && activeInHierarchy) Engine.Awaken(this);
            return c;
        }

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => InChildren<T>().FirstOrDefault();
        internal IEnumerable<T> InChildren<T>() => Tree().Where(o => o.activeInHierarchy).SelectMany(o => o.comps.OfType<T>());

        public void SendMessage(string methodName, object value)
        {
            // A method name that no script defines is skipped silently, while Unity's SendMessage
            // by default logs an error when nothing receives it.
            foreach (var b in comps.OfType<MonoBehaviour>().ToArray()) Engine.Call(b, methodName, value);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag => go.tag;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.InChildren<T>().ToArray();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine)
        {
            var r = new Engine.Routine { owner = this };
            r.stack.Push(routine);
            Engine.Step(r);
            if (r.stack.Count > 0) Engine.routines.Add(r);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Invocation { owner = this, name = methodName, next = Engine.frame + Engine.Frames(time), rate = Engine.Frames(repeatRate) });

        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.name == methodName);
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 eulerAngles;
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => eulerAngles = eulerAngles + new Vector3(xAngle, yAngle, zAngle);
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin, offsetMax;
    }

    public class Camera : Behaviour { }
    public class CanvasGroup : Behaviour { public float alpha; }
    public class AudioClip : Object { }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;
        public void AddForce(Vector3 force, ForceMode mode) =>
            velocity = velocity + (mode == ForceMode.Impulse ? force : force * Time.fixedDeltaTime) * (1 / mass);
    }

    public class Renderer : Component { public bool enabled = true; }
    public class SkinnedMeshRenderer : Renderer { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true from here on, even for a clip that is not looped, whereas in
            // Unity it turns false once the clip ends.
            isPlaying = true;
            Debug.Log("Sound: " + clip.name + (loop ? " (loop)" : ""));
        }

        public void PlayOneShot(AudioClip clip) => Debug.Log("Sound: " + clip.name);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        /// <summary>
        /// All four components are zero here, unlike Unity's identity, whose w is 1.
        /// </summary>
        public static Quaternion identity => new Quaternion();
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public static class Time
    {
        /// <summary>
        /// Always the fixed 0.02 s of Engine's frame, while Unity's deltaTime varies from frame to
        /// frame.
        /// </summary>
        public static float deltaTime => Engine.FrameTime;
        public static float fixedDeltaTime => Engine.FrameTime;
        public static int frameCount => Engine.frame;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum RuntimePlatform { Android }
    public enum KeyCode { Escape }

    public static class Input
    {
        // A key that the host holds goes down for one frame.
        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
    }

    public static class Application
    {
        /// <summary>
        /// Always Android, whatever machine runs the code, unlike Unity, which reports the actual
        /// platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string productName = "Party Game";
        public static string persistentDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), productName);
        // The stand-in's own: set by Quit, and the host's run ends.
        public static bool HasQuit;
        public static void Quit() { Debug.Log("Application.Quit"); HasQuit = true; }
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// Public properties are written too, as System.Text.Json includes them, and private
        /// SerializeField fields are not, while Unity's serializer writes those fields and no
        /// properties.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            // A public field missing from the JSON is reset to the value a newly constructed
            // object has, whereas Unity leaves such fields as they were.
            var read = JsonSerializer.Deserialize(json, objectToOverwrite.GetType(), options);
            foreach (var f in objectToOverwrite.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                f.SetValue(objectToOverwrite, f.GetValue(read));
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        public float progress;
        public bool isDone;
        public bool allowSceneActivation = true;
        internal string scene;
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : Attribute { }

    /// <summary>
    /// The stand-in's own part, for the host: scenes registered as code that builds them, prefabs,
    /// and the frame loop. Game time advances only through Frame.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
        internal static bool loading;
        internal static int frame;
        internal static string pending;
        internal static AsyncOperation operation;

        internal class Routine { public MonoBehaviour owner; public Stack<IEnumerator> stack = new Stack<IEnumerator>(); public int wake; public AsyncOperation op; }
        internal class Invocation { public MonoBehaviour owner; public string name; public int next, rate; }

        public static string Scene { get; private set; }
        /// <summary>The loaded scene's objects, without those kept across loads.</summary>
        public static GameObject[] Objects => live.Where(o => !o.Root.kept).ToArray();

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>A prefab: an asset that is never updated nor destroyed by a load, only copied.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            loading = true;
            var go = new GameObject(name);
            build(go);
            loading = false;
            foreach (var o in go.Tree()) live.Remove(o);
            return Prefabs[name] = go;
        }

        public static void Hold(KeyCode key) => keys.Add(key);

        /// <summary>Destroys every object, kept ones too, and drops what was pending.</summary>
        public static void Reset()
        {
            live.ToList().ForEach(Object.Destroy);
            routines.Clear();
            invokes.Clear();
            pending = null;
            operation = null;
            Application.HasQuit = false;
        }

        /// <summary>Destroys what is not kept, builds the scene, then wakes its active components.</summary>
        public static void Load(string name)
        {
            foreach (var o in live.ToArray()) if (!o.destroyed && !o.Root.kept) Object.Destroy(o);
            loading = true;
            try { scenes[name](); } finally { loading = false; }
            Scene = name;
            foreach (var o in live.ToArray()) Awaken(o);
        }

        /// <summary>One frame of 0.02 s.</summary>
        public static void Frame()
        {
            frame++;
            var all = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (var b in all) if (!b.started && Runs(b)) { b.started = true; Call(b, "Start"); }
            foreach (var b in all) if (Runs(b)) Call(b, "FixedUpdate");
            foreach (var b in all) if (Runs(b)) Call(b, "Update");
            foreach (var r in routines.ToArray())
                if (r.owner.destroyed) routines.Remove(r);
                else if (frame >= r.wake && (r.op == null || r.op.isDone)) { Step(r); if (r.stack.Count == 0) routines.Remove(r); }
            invokes.RemoveAll(i => i.owner.destroyed);
            foreach (var i in invokes.ToArray())
                if (invokes.Contains(i) && frame >= i.next) { i.next += i.rate; Call(i.owner, i.name); }
            var op = operation;
            if (op != null && op.progress < 0.9f) op.progress = Math.Min(0.9f, op.progress + 0.1f);
            else if (op != null && op.allowSceneActivation) { operation = null; Load(op.scene); op.progress = 1; op.isDone = true; }
            if (pending != null) { var s = pending; pending = null; Load(s); }
            keys.Clear();
        }

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        public static int Frames(float seconds) => (int)Math.Ceiling(seconds / FrameTime - 0.001);

        internal static void Awaken(GameObject o)
        {
            foreach (var b in o.comps.OfType<MonoBehaviour>().ToArray())
                if (!b.awoken && !b.destroyed && o.activeInHierarchy) { b.awoken = true; Call(b, "Awake"); }
        }

        internal static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, self = source.self };
            map[source] = go;
            foreach (var c in source.comps)
            {
                var copy = go.Add(c is Transform ? (Component)Activator.CreateInstance(c.GetType()) : (Component)c.Copy());
                if (copy is MonoBehaviour m) m.awoken = m.started = false;
                if (copy is Transform t) t.position = ((Transform)c).position;
                map[c] = copy;
            }
            go.transform.SetParent(parent);
            foreach (var child in source.transform.children) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        internal static void Step(Routine r)
        {
            r.op = null;
            while (r.stack.Count > 0)
            {
                var top = r.stack.Peek();
                bool moved = false;
                if (!Run(() => moved = top.MoveNext())) { r.stack.Clear(); return; }
                if (!moved) { r.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case IEnumerator inner: r.stack.Push(inner); continue;
                    case WaitForSeconds w: r.wake = frame + Frames(w.seconds); break;
                    case AsyncOperation op: r.op = op; break;
                    default: r.wake = frame + 1; break;
                }
                return;
            }
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var m))
                methods[(type, name)] = m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m;
        }

        internal static void Call(object target, string name, params object[] args)
        {
            var m = Method(target.GetType(), name);
            if (m != null) Run(() => m.Invoke(target, args));
        }

        /// <summary>As in the engine, an exception that a script throws is logged and the frame goes on.</summary>
        internal static bool Run(Action action)
        {
            try { action(); return true; }
            catch (Exception e)
            {
                var inner = e is TargetInvocationException ? e.InnerException : e;
                Debug.Log(inner.GetType().Name + ": " + inner.Message);
                return false;
            }
        }
    }
}
