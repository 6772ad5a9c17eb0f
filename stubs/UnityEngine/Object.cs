// Stand-in for the Unity engine: objects, game objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>Base of everything the engine owns; a destroyed object compares equal to null, as in Unity.</summary>
    public class Object
    {
        /// <summary>
        /// Imitates Unity's object model. Destroyed objects compare equal to null, and each game
        /// object holds its components and a transform. Behaviours are woken and told of enabling
        /// through the engine, and transforms nest with position and scale.
        /// </summary>
        public virtual string name { get; set; }
        [NonSerialized] internal bool _destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._destroyed, bNull = b is null || b._destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null);
        /// <summary>
        /// The rotation argument is dropped and only the position reaches the clone, whereas Unity
        /// also applies the rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, position);
        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

        /// <summary>The first component of type T on an active object.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in Engine._objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go._components)
                        if (c is T t) return t;
            return null;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        [NonSerialized] internal bool _activeSelf = true;
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !_destroyed && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);

        /// <summary>Pass typeof(RectTransform) for a UI object, as in Unity.</summary>
        public GameObject(string name = "GameObject", params Type[] components)
        {
            // Only RectTransform in components changes anything here; other listed types are not
            // added, whereas Unity adds a component for each one.
            this.name = name;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transform);
            Engine._objects.Add(this);
        }

        internal void Attach(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
            c.OnAttach();
        }

        public void SetActive(bool value)
        {
            if (value == _activeSelf) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            Engine.ActivationChanged(this, was);
        }

        public bool CompareTag(string value) => tag == value;

        public T GetComponent<T>()
        {
            foreach (var c in _components)
                if (c is T t && !c._destroyed) return t;
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adding to an active object wakes the component at once.</summary>
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            if (c is Behaviour b && activeInHierarchy) Engine.Wake(b);
            return c;
        }

        /// <summary>Calls the method on every script of this object that has it.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in _components.ToArray())
                if (c is MonoBehaviour m && !m._destroyed) Engine.Call(m, methodName, value);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;
        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public string tag => _gameObject.tag;
        public override string name { get => _gameObject.name; set => _gameObject.name = value; }
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public bool CompareTag(string value) => _gameObject.CompareTag(value);
        internal virtual void OnAttach() { }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        [NonSerialized] internal bool _awoken, _started, _enableSent;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_awoken && gameObject.activeInHierarchy) Engine.SendEnable(this, value);
            }
        }
        public bool isActiveAndEnabled => _enabled && !_destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, 0f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine._invokes.RemoveAll(i => i.Owner == this);
        public bool IsInvoking(string methodName) => Engine._invokes.Exists(i => i.Owner == this && i.Method == methodName);
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);
        public static void print(object message) => Debug.Log(message);
    }

    public class Coroutine
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal float WaitUntil;
        internal bool EndOfFrame;
        internal int StartFrame;
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Position and scale in a hierarchy; rotation stays identity.</summary>
    public class Transform : Component
    {
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
            set => localPosition = _parent == null ? value : Divide(value - _parent.position, _parent.lossyScale);
        }
        public Quaternion rotation { get => Quaternion.identity; set { } }
        public Transform parent { get => _parent; set => SetParent(value, true); }
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];

        /// <summary>Keeps the world position and scale unless told otherwise; a move under an inactive parent disables.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (ReferenceEquals(newParent, _parent)) return;
            bool was = gameObject.activeInHierarchy;
            Vector3 worldPosition = position, worldScale = lossyScale;
            _parent?._children.Remove(this);
            _parent = newParent;
            newParent?._children.Add(this);
            if (worldPositionStays)
            {
                localScale = newParent == null ? worldScale : Divide(worldScale, newParent.lossyScale);
                position = worldPosition;
            }
            Engine.ActivationChanged(gameObject, was);
        }

        public void SetAsFirstSibling()
        {
            // A root transform is left where it is here, whereas Unity moves it to the front of
            // the scene's root objects.
            if (_parent == null) return;
            _parent._children.Remove(this);
            _parent._children.Insert(0, this);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? a.x : a.x / b.x, b.y == 0 ? a.y : a.y / b.y, b.z == 0 ? a.z : a.z / b.z);
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            // Unity measures anchoredPosition from the anchors, which this stub lacks, so here it
            // is just localPosition's x and y, and a set keeps z.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}

namespace UnityEngine.Events
{
    /// <summary>Persistent calls by target and method name, so that a clone's calls point at the clone.</summary>
    public class UnityEvent
    {
        internal readonly List<(Object Target, string Method)> _calls = new List<(Object, string)>();
        /// <summary>
        /// Unity's AddListener takes a delegate; this stub takes a target and a method name
        /// instead.
        /// </summary>
        public void AddListener(Object target, string methodName) => _calls.Add((target, methodName));
        public void Invoke()
        {
            foreach (var (target, method) in _calls.ToArray())
                if (target is MonoBehaviour m && m != null) Engine.Call(m, method, null);
        }
    }
}
