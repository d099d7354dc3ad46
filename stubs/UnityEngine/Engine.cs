// Stand-in for the game engine's player loop (UnityEngine). The host (the example, the tests)
// registers what builds each scene, loads one, sets the input and plays frames; the engine sends
// the scripts their messages (Awake, Start, Update, OnDestroy, the 2D trigger messages) by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Object> _destroyQueue = new List<Object>();
        private static readonly Dictionary<int, Action> _scenes = new Dictionary<int, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static int? _pendingScene;
        private static bool _building;

        /// <summary>Empties the scene, the timers, the input and the registered scenes.</summary>
        public static void Reset()
        {
            foreach (var go in _objects.ToList()) go._destroyed = true;
            _objects.Clear();
            _destroyQueue.Clear();
            _scenes.Clear();
            _pendingScene = null;
            Physics2D.Clear();
            Input.Clear();
            Timers.TimersManager.Clear();
            UnityEngine.Advertisements.Advertisement.NextResult = UnityEngine.Advertisements.ShowResult.Finished;
        }

        public static void RegisterScene(int buildIndex, Action build) => _scenes[buildIndex] = build;

        /// <summary>
        /// Destroys every object, builds the scene, then sends Awake to each of its active objects
        /// before any Start.
        /// </summary>
        public static void LoadScene(int buildIndex)
        {
            foreach (var go in _objects.Where(go => go.transform.parent is null).ToList()) DestroyNow(go);
            _objects.Clear();
            Physics2D.Clear();
            _building = true;
            try { _scenes[buildIndex](); }
            finally { _building = false; }
            foreach (var go in SceneObjects().Where(go => go.transform.parent is null).ToList()) AwakeTree(go);
        }

        /// <summary>Prefabs stay out of the running scene: no messages, not found.</summary>
        public static void MakePrefab(GameObject root)
        {
            root._prefab = true;
            foreach (var child in root.transform._children) MakePrefab(child.gameObject);
        }

        public static void PressKey(KeyCode key) => Input._keys.Add(key);

        public static void Click(Vector3 screenPoint)
        {
            Input._mouseDown = true;
            Input.mousePosition = screenPoint;
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            var behaviours = SceneObjects().SelectMany(go => go._components).OfType<MonoBehaviour>()
                .Where(b => b._awoken).ToList();
            foreach (var b in behaviours.Where(b => !b._started))
            {
                if (!IsRunning(b)) continue;
                b._started = true;
                Send(b, "Start");
            }
            foreach (var b in behaviours)
            {
                if (b._started && IsRunning(b)) Send(b, "Update");
            }
            Timers.TimersManager.Tick(deltaTime);
            // Trigger messages come after Update and the timers here, whereas Unity sends them in
            // its physics step before Update.
            Physics2D.SendTriggerMessages();
            Input.Clear();
            foreach (var obj in _destroyQueue.ToList()) DestroyNow(obj);
            _destroyQueue.Clear();
            if (_pendingScene is int index)
            {
                _pendingScene = null;
                LoadScene(index);
            }
        }

        internal static void RequestScene(int buildIndex) => _pendingScene = buildIndex;

        internal static void Register(GameObject go) => _objects.Add(go);

        internal static IEnumerable<GameObject> SceneObjects() => _objects.Where(go => !go._prefab && !go._destroyed).ToList();

        private static bool IsRunning(MonoBehaviour b) => !b._destroyed && b.enabled && b.gameObject.activeInHierarchy;

        internal static void AwakeTree(GameObject go)
        {
            if (_building || go._prefab || !go.activeInHierarchy) return;
            foreach (var b in go._components.OfType<MonoBehaviour>().Where(b => !b._awoken).ToList())
            {
                b._awoken = true;
                Send(b, "Awake");
            }
            foreach (var child in go.transform._children.ToList()) AwakeTree(child.gameObject);
        }

        internal static void Send(MonoBehaviour target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!_messages.TryGetValue(key, out var method))
            {
                for (var type = target.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                }
                _messages[key] = method;
            }
            // An exception from a message leaves Frame here, while Unity logs it and goes on with
            // the other scripts.
            try { method?.Invoke(target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        internal static void DestroyAtFrameEnd(Object obj) => _destroyQueue.Add(obj);

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj._destroyed) return;
            if (obj is Component component)
            {
                component._destroyed = true;
                component.gameObject._components.Remove(component);
                if (component is MonoBehaviour b && b._awoken) Send(b, "OnDestroy");
                return;
            }
            var go = (GameObject)obj;
            foreach (var child in go.transform._children.ToList()) DestroyNow(child.gameObject);
            go._destroyed = true;
            foreach (var c in go._components)
            {
                c._destroyed = true;
                if (c is MonoBehaviour b && b._awoken) Send(b, "OnDestroy");
            }
            go.transform.SetParent(null);
            _objects.Remove(go);
        }

        /// <summary>
        /// Clones the whole tree: each component a new instance with its fields copied, and
        /// references that point inside the original tree pointed at the clones.
        /// </summary>
        internal static GameObject Clone(GameObject original, Transform parent, (Vector3, Quaternion)? placement)
        {
            var map = new Dictionary<object, object>();
            var clone = CloneObject(original, map);
            // Unlike Unity's Instantiate, which copies only serialized fields, every declared
            // field is copied here, private unserialized ones too. The walk stops at
            // MonoBehaviour, so a script's enabled flag is not copied and a disabled script comes
            // out enabled, while Unity keeps it disabled.
            foreach (var pair in map.Where(pair => pair.Key is Component && !(pair.Key is Transform)))
            {
                for (var type = pair.Key.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), map));
                    }
                }
            }
            if (placement is (Vector3 position, Quaternion rotation))
            {
                clone.transform.position = position;
                clone.transform.rotation = rotation;
            }
            clone.transform.SetParent(parent);
            AwakeTree(clone);
            return clone;
        }

        private static GameObject CloneObject(GameObject original, Dictionary<object, object> map)
        {
            var clone = new GameObject(original.name) { tag = original.tag, _active = original._active };
            clone.transform.position = original.transform.position;
            clone.transform.rotation = original.transform.rotation;
            clone.transform.localScale = original.transform.localScale;
            map[original] = clone;
            map[original.transform] = clone.transform;
            foreach (var component in original._components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.Attach(copy);
                map[component] = copy;
            }
            foreach (var child in original.transform._children)
            {
                CloneObject(child.gameObject, map).transform.SetParent(clone.transform);
            }
            return clone;
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            // A List or serializable-class field ends up shared by the original and the clone,
            // whereas Unity gives the clone its own copy of a serialized one.
            return value != null && map.TryGetValue(value, out var mapped) ? mapped : value;
        }
    }
}
