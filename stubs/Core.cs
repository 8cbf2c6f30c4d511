// Stand-in for the Unity engine's object model (not Unity): objects, components, the transform
// hierarchy, coroutines and a frame loop that the host runs in place of the engine's player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;

        public virtual string name { get; set; }

        /// <summary>Unity's fake null: a destroyed object is false and equals null.</summary>
        public static implicit operator bool(Object o) => !(o is null) && !o._destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aLive = a, bLive = b;
            return (!aLive && !bLive) || ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null);

        /// <summary>
        /// The rotation argument is ignored in this stub, unlike Unity, which gives the copy that
        /// rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Clone(original, null, position);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => Clone(original, parent, position);

        /// <summary>Deep copy of the original's object and children; Awake runs at once on the active copies.</summary>
        private static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = source.Copy(map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
            }
            foreach (Component component in map.Values.OfType<Component>().Where(c => !(c is Transform)))
            {
                Remap(component, map);
            }
            foreach (MonoBehaviour behaviour in map.Values.OfType<MonoBehaviour>())
            {
                if (behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.CallAwake();
                }
            }
            return (T)map[original];
        }

        /// <summary>Points references into the copied tree at the copies; lists and events are made anew.</summary>
        private static void Remap(Component component, Dictionary<Object, Object> map)
        {
            for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(component);
                    if (value is Object o && map.TryGetValue(o, out Object copy))
                    {
                        field.SetValue(component, copy);
                    }
                    else if (value is UnityEventBase)
                    {
                        // Events come back empty here, unlike Unity, which copies an event's
                        // serialized persistent listeners to the copy.
                        field.SetValue(component, Activator.CreateInstance(value.GetType()));
                    }
                    else if (value is IList list && !(value is Array))
                    {
                        var fresh = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object item in list)
                        {
                            fresh.Add(item is Object io && map.TryGetValue(io, out Object itemCopy) ? itemCopy : item);
                        }
                        field.SetValue(component, fresh);
                    }
                }
            }
        }

        /// <summary>Destroys a game object and its children at once, calling OnDestroy.</summary>
        public static void Destroy(Object obj)
        {
            // Anything but a game object is ignored and destruction happens at once, unlike Unity,
            // which also destroys single components and defers either to the end of the frame.
            if (!(obj is GameObject go) || go._destroyed)
            {
                return;
            }
            foreach (Transform child in go.transform)
            {
                Destroy(child.gameObject);
            }
            go._destroyed = true;
            GameObject._all.Remove(go);
            go.transform.SetParent(null, true);
            foreach (Component component in go._components)
            {
                component._destroyed = true;
                if (component is MonoBehaviour behaviour)
                {
                    behaviour.StopAllCoroutines();
                    if (behaviour._awoken)
                    {
                        behaviour.Send("OnDestroy");
                    }
                }
            }
        }

        /// <summary>Live components of type T on objects active in the hierarchy, in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject._all.Where(go => go.activeInHierarchy).SelectMany(go => go._components).OfType<T>().ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is sent here, unlike Unity, whose CreateInstance calls both on the
        /// new object.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>A member-wise copy added to another object, not yet awoken or started.</summary>
        internal Component CloneOnto(GameObject go)
        {
            // MemberwiseClone leaves arrays and serializable class instances shared between copy
            // and original, unlike Unity, which gives the copy its own serialized data.
            var clone = (Component)MemberwiseClone();
            clone.gameObject = go;
            if (clone is MonoBehaviour behaviour)
            {
                behaviour._awoken = behaviour._started = false;
            }
            go._components.Add(clone);
            return clone;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Only a flag: changing it sends no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool _awoken;
        internal bool _started;

        /// <summary>Calls a message method (Awake, Start, Update, OnDestroy) found by name, private or not.</summary>
        internal void Send(string message)
        {
            var key = (GetType(), message);
            if (!_messages.TryGetValue(key, out MethodInfo method))
            {
                method = _messages[key] = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            }
            method?.Invoke(this, null);
        }

        internal void CallAwake()
        {
            _awoken = true;
            Send("Awake");
        }

        /// <summary>Runs the routine to its first yield at once; the frame loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            // The routine runs to its first yield even on an inactive object and is then dropped,
            // unlike Unity, which refuses to start a coroutine there and logs an error.
            if (coroutine.Step() && !coroutine._stopped && gameObject.activeInHierarchy)
            {
                _coroutines.Add(coroutine);
            }
            return coroutine;
        }

        public void StopAllCoroutines() => Stop(c => c._owner == this);

        /// <summary>Unity stops the coroutines of a behaviour whose object is deactivated.</summary>
        internal static void StopInactive() => Stop(c => !c._owner.gameObject.activeInHierarchy);

        private static void Stop(Predicate<Coroutine> match)
        {
            foreach (Coroutine coroutine in _coroutines.Where(c => match(c)))
            {
                coroutine._stopped = true;
            }
            _coroutines.RemoveAll(match);
        }

        internal static void ResumeCoroutines()
        {
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (!coroutine._stopped && coroutine._steppedFrame != Time.frameCount && Time.time >= coroutine._resumeAt && !coroutine.Step())
                {
                    _coroutines.Remove(coroutine);
                }
            }
        }
    }

    public class Coroutine
    {
        internal readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal float _resumeAt;
        internal int _steppedFrame;
        internal bool _stopped;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        /// <summary>Runs to the next yield; a yielded IEnumerator runs nested. False once finished.</summary>
        internal bool Step()
        {
            _steppedFrame = Time.frameCount;
            while (_stack.Count > 0 && !_stopped)
            {
                IEnumerator top = _stack.Peek();
                if (!top.MoveNext())
                {
                    _stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                // Any other yielded value, a Coroutine included, just waits a frame here, unlike
                // Unity, which waits for a yielded Coroutine to finish.
                _resumeAt = top.Current is WaitForSeconds wait ? Time.time + wait._seconds : 0f;
                return true;
            }
            return false;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> _all = new List<GameObject>();
        internal readonly List<Component> _components = new List<Component>();

        /// <summary>Joins the loaded scene; a RectTransform in components makes it a UI object.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Component types other than RectTransform are ignored here, unlike Unity, which adds
            // each given component.
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            _components.Add(transform);
            scene = SceneManager._loaded;
            _all.Add(this);
        }

        public Transform transform { get; }

        public int layer { get; set; }

        public Scene scene { get; internal set; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // No OnDisable or OnEnable is sent, and Awake for a newly active object waits for the
            // next Frame, unlike Unity, which sends them during SetActive.
            activeSelf = value;
            if (!value)
            {
                MonoBehaviour.StopInactive();
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake waits for the next Frame here, unlike Unity, which calls it during
            // AddComponent on an active object.
            var component = new T { gameObject = this };
            _components.Add(component);
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => _all.FirstOrDefault(go => go.name == name && go.activeInHierarchy);

        internal GameObject Copy(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { layer = layer, activeSelf = activeSelf };
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localEulerAngles = transform.localEulerAngles;
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (Component component in _components.Where(c => !(c is Transform)))
            {
                map[component] = component.CloneOnto(copy);
            }
            foreach (Transform child in transform)
            {
                child.gameObject.Copy(map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }
    }

    /// <summary>Translation only: a child's position is its parent's plus its local position.</summary>
    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        /// <summary>Kept, not applied to children.</summary>
        public Vector3 localEulerAngles { get; set; }

        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public int childCount => _children.Count;

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            parent?._children.Remove(this);
            parent = newParent;
            newParent?._children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }

        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
    }

    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        /// <summary>
        /// Unity's default is -1, the platform's own rate; here 60 sets the step by which Frame
        /// advances Time.
        /// </summary>
        public static int targetFrameRate { get; set; } = 60;
    }

    /// <summary>
    /// The host's frame loop: each frame advances Time, calls pending Awake on every active
    /// behaviour, then pending Start, then Update, then resumes coroutines.
    /// </summary>
    public static class EngineLoop
    {
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds * Application.targetFrameRate));
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            // Every frame is exactly one target-rate step, unlike Unity, where deltaTime is the
            // measured length of the last frame.
            Time.deltaTime = 1f / Application.targetFrameRate;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b._awoken))
            {
                if (behaviour && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.CallAwake();
                }
            }
            ForEachEnabled(behaviours.Where(b => b._awoken && !b._started), b =>
            {
                b._started = true;
                b.Send("Start");
            });
            // Only Update is sent each frame; FixedUpdate and LateUpdate are not, unlike Unity.
            ForEachEnabled(behaviours.Where(b => b._started), b => b.Send("Update"));
            MonoBehaviour.ResumeCoroutines();
        }

        private static void ForEachEnabled(IEnumerable<MonoBehaviour> behaviours, Action<MonoBehaviour> call)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    call(behaviour);
                }
            }
        }
    }
}
