// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): the GameObject and Transform
// hierarchy with Unity's lifecycle, Instantiate, PlayerPrefs in memory, Resources over the host's assets,
// Application, Debug and the few helpers the game calls. Written from the game's callers; it is not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Copies the whole hierarchy as "name(Clone)" and points every reference to an object inside the
        /// original (fields, arrays, lists, persistent click calls) at its counterpart in the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var copy = original.Copy(map);
            copy.name += "(Clone)";
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                foreach (var f in Fields(c.GetType()))
                    f.SetValue(c, Remap(f.GetValue(c), map));
            copy.transform.SetParent(parent);
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Destroys at once and accepts only a GameObject, so passing a component makes the
            // cast throw. Unity destroys at the end of the frame and can destroy single
            // components.
            var go = (GameObject)obj;
            go.SetActive(false);
            foreach (var b in SceneManager.Components(go.transform).OfType<MonoBehaviour>())
            {
                b.destroyed = true;
                b.Send("OnDestroy");
            }
            (go.transform.parent?.children ?? SceneManager.roots).Remove(go.transform);
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var n) ? n : o;
                case Array a:
                    var array = (Array)a.Clone();
                    for (int i = 0; i < array.Length; i++)
                        array.SetValue(Remap(array.GetValue(i), map), i);
                    return array;
                case IList l:
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var x in l)
                        list.Add(Remap(x, map));
                    return list;
                case UnityEvent e:
                    return e.Copy(x => Remap(x, map));
                default:
                    return value;
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name) : this(name, true) { }

        GameObject(string name, bool inScene)
        {
            this.name = name;
            components.Add(transform = new Transform { gameObject = this });
            if (inScene)
                SceneManager.roots.Add(transform);
        }

        internal GameObject Copy(Dictionary<Object, Object> map)
        {
            var go = new GameObject(name, false) { activeSelf = activeSelf };
            map[this] = go;
            map[transform] = go.transform;
            foreach (var c in components.Skip(1))
                go.components.Add((Component)(map[c] = c.Clone(go)));
            foreach (var child in transform.children)
            {
                var copy = child.gameObject.Copy(map).transform;
                copy.parent = go.transform;
                go.transform.children.Add(copy);
            }
            return go;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            activeSelf = value;
            SceneManager.Refresh(transform);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            (c as MonoBehaviour)?.Refresh();
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual Component Clone(GameObject go)
        {
            // MemberwiseClone copies every field, private and unserialized ones included, whereas
            // Unity's Instantiate copies only serialized fields and leaves the rest at their
            // defaults.
            var c = (Component)MemberwiseClone();
            c.gameObject = go;
            return c;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; internal set; }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>A child by name, or a descendant by a path of names joined with '/'.</summary>
        public Transform Find(string path) => path.Split('/').Aggregate(this, (t, n) => t?.children.FirstOrDefault(c => c.name == n));

        public void SetParent(Transform newParent)
        {
            (parent?.children ?? SceneManager.roots).Remove(this);
            (newParent?.children ?? SceneManager.roots).Add(this);
            parent = newParent;
            SceneManager.Refresh(this);
        }

        /// <summary>
        /// Needs a parent: on a root object parent is null and this throws, whereas Unity can
        /// reorder roots too.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            parent.children.Remove(this);
            parent.children.Insert(index, this);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so changing it runs no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled = true;
    }

    /// <summary>
    /// Awake then OnEnable when first active in the hierarchy, OnEnable and OnDisable on later changes,
    /// Start before the first Update, OnDestroy when destroyed; Invoke runs after its delay in frame time.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started, destroyed;

        public static void print(object message) => Debug.Log(message);

        public void Invoke(string methodName, float time) => SceneManager.invokes.Add((this, methodName, SceneManager.time + time));

        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);

        internal void Refresh()
        {
            if (destroyed)
                return;
            if (!awoken && gameObject.activeInHierarchy)
            {
                awoken = true;
                SceneManager.behaviours.Add(this);
                Send("Awake");
            }
            bool on = enabled && gameObject.activeInHierarchy;
            if (on != live)
            {
                live = on;
                Send(on ? "OnEnable" : "OnDisable");
            }
        }

        internal override Component Clone(GameObject go)
        {
            var b = (MonoBehaviour)base.Clone(go);
            b.awoken = b.live = b.started = b.destroyed = false;
            return b;
        }
    }

    public class ScriptableObject : Object { }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        /// <summary>
        /// Only logs the clip's name; no sound is played.
        /// </summary>
        public void Play() => Debug.Log("sound: " + clip.name + (loop ? " (loop)" : ""));
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting;
        public string sortingLayerName;
        public int sortingOrder;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Held in memory and for ints only, so values are lost when the process ends. Unity's
        /// PlayerPrefs persist and also hold floats and strings.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key) => ints.TryGetValue(key, out var value) ? value : 0;

        public static void SetInt(string key, int value) => ints[key] = value;

        public static void DeleteAll() => ints.Clear();
    }

    /// <summary>The host registers the project's assets under their paths in <see cref="assets"/>.</summary>
    public static class Resources
    {
        public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => assets.GetValueOrDefault(path) as T;

        public static T[] LoadAll<T>(string path) where T : Object =>
            assets.Where(p => p.Key.StartsWith(path + "/")).Select(p => p.Value).OfType<T>().ToArray();
    }

    public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, Japanese }

    public enum RuntimePlatform { LinuxPlayer, IPhonePlayer, OSXPlayer }

    /// <summary>
    /// systemLanguage comes from LANG (zh, ja, else English) and platform from UNITY_PLATFORM; each start gets
    /// a new persistentDataPath, as PlayerPrefs start empty. All three can be set.
    /// </summary>
    public static class Application
    {
        static readonly string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
        public static SystemLanguage systemLanguage = lang.StartsWith("zh") ? SystemLanguage.ChineseSimplified
            : lang.StartsWith("ja") ? SystemLanguage.Japanese : SystemLanguage.English;
        public static RuntimePlatform platform =
            Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath = Directory.CreateTempSubdirectory("game").FullName;

        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Mathf
    {
        /// <summary>
        /// Uses a fixed absolute tolerance of 1e-5, whereas Unity scales its tolerance with the
        /// larger magnitude of the two values.
        /// </summary>
        public static bool Approximately(float a, float b) => Math.Abs(a - b) < 1e-5f;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The loaded scene: its root objects, and the frame step that the host calls.</summary>
    public static class SceneManager
    {
        public static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(MonoBehaviour behaviour, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static float time;

        internal static IEnumerable<GameObject> Tree(Transform t) => t.children.ToList().SelectMany(Tree).Prepend(t.gameObject);

        // The components of t's object and of all below it, taken before any callback can change them.
        internal static List<Component> Components(Transform t) => Tree(t).SelectMany(g => g.components).ToList();

        internal static IEnumerable<Component> AllComponents() => roots.ToList().SelectMany(Components).ToList();

        internal static void Refresh(Transform t)
        {
            foreach (var b in Components(t).OfType<MonoBehaviour>())
                b.Refresh();
        }

        /// <summary>One frame: pending Starts, then Updates, then the Invokes that have come due.</summary>
        public static void Step(float deltaTime)
        {
            behaviours.RemoveAll(b => b.destroyed);
            foreach (var b in behaviours.ToList())
                if (b.live && !b.started)
                {
                    b.started = true;
                    b.Send("Start");
                }
            foreach (var b in behaviours.ToList())
                if (b.live && b.started)
                    b.Send("Update");
            time += deltaTime;
            foreach (var i in invokes.Where(i => i.at <= time).ToList())
            {
                invokes.Remove(i);
                if (!i.behaviour.destroyed)
                    i.behaviour.Send(i.method);
            }
        }
    }
}
