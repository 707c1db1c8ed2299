// Stand-in for the Unity engine (not rebuilt): objects, components, scenes and the main loop, so the
// game's scripts run headless on .NET. Written from what the scripts under src/ call.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public enum Space { World, Self }

    public class Object
    {
        internal bool _destroyed;
        public string name { get; set; }

        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj._destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object obj && this == obj;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Clones the object's GameObject with all its components and runs Awake on the clone.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var source = original as GameObject ?? ((Component)(object)original).gameObject;
            var clone = new GameObject(source.name + "(Clone)");
            clone.activeSelf = source.activeSelf;
            foreach (var component in source._components.Skip(1))
            {
                // A shallow copy, so reference fields such as lists and UnityEvents stay shared
                // with the original; Unity's cloning deep-copies serialized fields.
                var copy = (Component)component.MemberwiseClone();
                copy.gameObject = clone;
                if (copy is MonoBehaviour behaviour)
                    behaviour._awoken = behaviour._started = false;
                clone._components.Add(copy);
            }

            clone.transform.position = source.transform.position;
            clone.transform.rotation = source.transform.rotation;
            // Awake runs even when the clone is inactive; Unity waits until the object is
            // activated.
            clone.Awake();
            return original is GameObject ? (T)(object)clone : (T)(object)clone.GetComponent(original.GetType());
        }

        public static void Destroy(Object obj)
        {
            var gameObject = obj as GameObject ?? (obj as Component)?.gameObject;
            if (!gameObject)
                return;
            // Destruction is immediate here; Unity defers it to the end of the frame, so the
            // object still answers as alive until then.
            gameObject._destroyed = true;
            gameObject.scene?._objects.Remove(gameObject);
            foreach (var component in gameObject._components)
            {
                component._destroyed = true;
                (component as MonoBehaviour)?.Call("OnDestroy");
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var gameObject = target as GameObject ?? ((Component)target).gameObject;
            gameObject.scene._objects.Remove(gameObject);
            gameObject.scene = SceneManager._dontDestroyOnLoad;
            gameObject.scene._objects.Add(gameObject);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new();
        public bool activeSelf { get; internal set; } = true;
        public Scene scene { get; internal set; }
        public Transform transform => (Transform)_components[0];

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            scene = SceneManager._building ?? SceneManager.GetActiveScene();
            scene._objects.Add(this);
            AddComponent<Transform>();
        }

        /// <summary>
        /// As Unity's serializer does, null UnityEvent fields that are public or [SerializeField]
        /// are created; outside a scene build the new behaviour wakes at once.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this, name = name };
            foreach (var field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (typeof(Events.UnityEventBase).IsAssignableFrom(field.FieldType) && field.GetValue(component) == null &&
                    (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
            _components.Add(component);
            if (SceneManager._building == null && activeSelf)
                (component as MonoBehaviour)?.Awake();
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value && SceneManager._building == null)
                Awake();
        }

        internal void Awake()
        {
            foreach (var behaviour in _components.OfType<MonoBehaviour>().ToList())
                behaviour.Awake();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;

        /// <summary>
        /// With no parent objects here, local and world rotation are one value.
        /// </summary>
        public Quaternion localRotation
        {
            get => rotation;
            set => rotation = value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var turn = Quaternion.Euler(eulers.x, eulers.y, eulers.z);
            rotation = relativeTo == Space.Self ? rotation * turn : turn * rotation;
        }
    }

    public class MonoBehaviour : Component
    {
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new();
        internal bool _awoken, _started;

        /// <summary>
        /// Only Awake, Start, Update, OnGUI and OnDestroy are sent in this code; Unity also sends
        /// OnEnable, OnDisable, LateUpdate and others.
        /// </summary>
        internal void Awake()
        {
            if (_awoken)
                return;
            _awoken = true;
            Call("Awake");
        }

        /// <summary>
        /// Runs a message such as Update by name; as in Unity, an exception is logged and the frame
        /// goes on.
        /// </summary>
        internal void Call(string message)
        {
            var key = (GetType(), message);
            if (!s_methods.TryGetValue(key, out var method))
                s_methods[key] = method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                // The return value is dropped, so a Start written as a coroutine runs none of its
                // body; Unity would run it as one.
                method?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public static class ComponentExtensions
    {
        /// <summary>
        /// Sets a serialized field by name, as the scene file does in Unity.
        /// </summary>
        public static T SetField<T>(this T target, string field, object value) where T : Object
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
            return target;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception exception) => Console.WriteLine(exception);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at a sixtieth of a second whatever the real frame took; Unity measures each frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
    }

    /// <summary>
    /// The main loop: runs frames and, between them, the continuations that awaits posted back to
    /// the main thread.
    /// </summary>
    public static class Engine
    {
        private sealed class MainThreadContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback, object)> _queue = new();
            public override void Post(SendOrPostCallback d, object state) => _queue.Enqueue((d, state));
        }

        private static MainThreadContext s_context;
        private static bool s_quit;

        /// <summary>
        /// Unloads every scene and starts a new main-thread queue.
        /// </summary>
        public static void Reset()
        {
            foreach (var scene in SceneManager._all.ToList())
                SceneManager.Unload(scene);
            SceneManager._active = null;
            Reflex.Core.SceneInjector._project = null;
            s_context = new MainThreadContext();
        }

        /// <summary>
        /// Frames and commands run with the main-thread context, so what they await comes back to
        /// a later frame.
        /// </summary>
        private static void OnMainThread(Action work)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(s_context);
            try
            {
                work();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>
        /// As in Unity: scenes asked for last frame load first, then Start and Update run, then the
        /// continuations posted before this frame, then OnGUI.
        /// </summary>
        public static void Frame() => OnMainThread(RunFrame);

        private static void RunFrame()
        {
            var posted = s_context._queue.Count;
            SceneManager.LoadPending();
            foreach (var behaviour in Behaviours())
            {
                if (behaviour._destroyed || !behaviour.gameObject.activeSelf)
                    continue;
                if (!behaviour._started)
                {
                    behaviour._started = true;
                    behaviour.Call("Start");
                }

                if (!behaviour._destroyed && behaviour.gameObject.activeSelf)
                    behaviour.Call("Update");
            }

            for (; posted > 0 && s_context._queue.TryDequeue(out var work); posted--)
            {
                try
                {
                    work.Item1(work.Item2);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            // Only labels from this frame's single OnGUI pass are kept; Unity calls OnGUI more
            // than once a frame, once per GUI event.
            GUI._labels.Clear();
            foreach (var behaviour in Behaviours())
                behaviour.Call("OnGUI");
        }

        /// <summary>
        /// Runs frames until the condition holds; false when the time runs out first.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    return false;
                Frame();
                Thread.Sleep(5);
            }

            return true;
        }

        /// <summary>
        /// Runs frames at about 60 a second, reading the typed devices and screen commands from
        /// standard input, until quit or the end of input.
        /// </summary>
        public static void Run()
        {
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    s_context.Post(l => Command((string)l), line);
                s_context.Post(_ => Command("quit"), null);
            }) { IsBackground = true }.Start();
            while (!s_quit)
            {
                Frame();
                Thread.Sleep(16);
            }
        }

        internal static IEnumerable<T> Objects<T>() =>
            SceneManager._all.SelectMany(s => s._objects).ToList()
                .Where(o => o.activeSelf).SelectMany(o => o._components.OfType<T>());

        private static List<MonoBehaviour> Behaviours() => Objects<MonoBehaviour>().ToList();

        private static IEnumerable<UIElements.VisualElement> ShownElements() =>
            Objects<UIElements.UIDocument>().SelectMany(d => d.rootVisualElement.Shown());

        public static void Command(string line) => OnMainThread(() => Execute(line));

        private static void Execute(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            var arg = words.Length > 1 ? words[1] : "";
            float Number(int i) => words.Length > i ? float.Parse(words[i], CultureInfo.InvariantCulture) : 0f;
            switch (words[0])
            {
                case "click":
                    var button = ShownElements()
                        .OfType<UIElements.Button>().FirstOrDefault(b => b.name == arg || b.text == arg);
                    if (button != null)
                        button.Click();
                    else
                        Objects<UI.Button>().FirstOrDefault(b => b.name == arg)?.onClick.Invoke();
                    break;
                case "type":
                    foreach (var field in Objects<TMPro.TMP_InputField>().Where(f => f.name == arg))
                        field.text = string.Join(' ', words.Skip(2));
                    break;
                case "join":
                    foreach (var manager in Objects<InputSystem.PlayerInputManager>())
                        manager.Join(arg);
                    break;
                case "press":
                case "hold":
                    foreach (var input in Objects<InputSystem.PlayerInput>().Select(p => p.actions).Distinct())
                        if (words[0] == "press")
                            input[arg].Perform();
                        else
                            input[arg]._value = new Vector2(Number(2), Number(3));
                    break;
                case "mouse":
                    InputSystem.Mouse.current.position._value = new Vector2(Number(1), Number(2));
                    break;
                case "screen":
                    Console.WriteLine(Screen());
                    break;
                case "quit":
                    Reset();
                    s_quit = true;
                    break;
                default:
                    Console.WriteLine("Commands: click NAME, type NAME TEXT, join SCHEME, press ACTION, hold ACTION X [Y], mouse X Y, screen, quit");
                    break;
            }
        }

        /// <summary>
        /// What a player would see: shown UI Toolkit elements, active uGUI objects, OnGUI labels and
        /// mesh sizes.
        /// </summary>
        public static string Screen()
        {
            var lines = ShownElements()
                .Where(e => e.name != null || e is UIElements.TextElement)
                .Select(e => $"[ui] {(e.focused ? "*" : "")}{e.name} {(e as UIElements.TextElement)?.text}".TrimEnd()).ToList();
            lines.AddRange(Objects<UI.Button>().Select(b => $"[button] {b.name}"));
            lines.AddRange(Objects<TMPro.TMP_InputField>().Select(f => $"[input] {f.name}: {f.text}"));
            lines.AddRange(Objects<TMPro.TextMeshProUGUI>().Select(t => $"[text] {t.name}: {t.text}"));
            lines.AddRange(GUI._labels.Select(l => $"[label] {l}"));
            lines.AddRange(Objects<Camera>().Select(c => $"[camera] {c.name} at {c.transform.position}, turned {c.transform.eulerAngles}"));
            lines.AddRange(Objects<MeshFilter>().Where(f => f.mesh != null)
                .Select(f => $"[mesh] {f.name}: {f.mesh.vertices.Length} vertices, {f.mesh.triangles.Length / 3} triangles"));
            return string.Join(Environment.NewLine, lines);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>
    /// A class here, so a missing scene is null; Unity's Scene is a struct, and a missing one is an
    /// invalid value.
    /// </summary>
    public class Scene
    {
        internal readonly List<GameObject> _objects = new();
        public string name { get; }
        internal Scene(string name) => this.name = name;
        public GameObject[] GetRootGameObjects() => _objects.ToArray();
    }

    /// <summary>
    /// Loads happen at the start of the next frame, as in Unity: all scenes asked for by then are
    /// built, then injected, then woken.
    /// </summary>
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> s_builders = new();
        private static readonly List<(string, LoadSceneMode)> s_pending = new();
        internal static readonly List<Scene> _loaded = new();
        internal static Scene _dontDestroyOnLoad = new("DontDestroyOnLoad");
        internal static IEnumerable<Scene> _all => _loaded.Append(_dontDestroyOnLoad);
        internal static Scene _active, _building;

        /// <summary>
        /// The builder composes the scene's objects, as the scene file does in Unity.
        /// </summary>
        public static void Register(string name, Action builder) => s_builders[name] = builder;

        public static Scene GetActiveScene() => _active;

        /// <summary>
        /// The loaded scene of that name, or null.
        /// </summary>
        public static Scene GetSceneByName(string name) => _loaded.Find(s => s.name == name);

        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (s_builders.ContainsKey(name))
                s_pending.Add((name, mode));
            else
                Debug.Log($"Scene '{name}' couldn't be loaded: no builder is registered under that name.");
        }

        /// <summary>
        /// Unloads at once and returns nothing; Unity's version returns an AsyncOperation and
        /// finishes later.
        /// </summary>
        public static void UnloadSceneAsync(string name)
        {
            var scene = _loaded.Find(s => s.name == name);
            if (scene != null)
                Unload(scene);
        }

        internal static void Unload(Scene scene)
        {
            // The active scene is left as is even if this was it; Unity makes another loaded scene
            // active.
            _loaded.Remove(scene);
            foreach (var gameObject in scene._objects.ToList())
                Object.Destroy(gameObject);
        }

        internal static void LoadPending()
        {
            var batch = s_pending.ToList();
            s_pending.Clear();
            var scenes = new List<Scene>();
            foreach (var (name, mode) in batch)
            {
                if (mode == LoadSceneMode.Single)
                    _loaded.ToList().ForEach(Unload);
                var scene = new Scene(name);
                _loaded.Add(scene);
                scenes.Add(scene);
                if (mode == LoadSceneMode.Single || _active == null)
                    _active = scene;
                _building = scene;
                s_builders[name]();
                _building = null;
            }

            scenes.ForEach(Reflex.Core.SceneInjector.Inject);
            foreach (var gameObject in scenes.Append(_dontDestroyOnLoad).SelectMany(s => s._objects).ToList())
                if (gameObject.activeSelf)
                    gameObject.Awake();
        }
    }
}
