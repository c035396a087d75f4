// Stands in for the Unity engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool _destroyed;

        public string name
        {
            get => this is Component c ? c.gameObject.name : _name;
            set
            {
                if (this is Component c)
                {
                    c.gameObject.name = value;
                }
                else
                {
                    _name = value;
                }
            }
        }

        internal static bool Dead(Object o) => o is null || o._destroyed;

        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !Dead(o);

        public override bool Equals(object other) => this == other as Object;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal Object Copy()
        {
            var o = (Object)MemberwiseClone();
            o._destroyed = false;
            return o;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)EngineHost.Clone(original, null, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)EngineHost.Clone(original, position, rotation, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)EngineHost.Clone(original, null, null, parent);

        public static void Destroy(Object obj, float t = 0f)
        {
            if (!Dead(obj))
            {
                EngineHost._destroys.Add((obj, Time._time + t));
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (!Dead(g))
            {
                g.transform.root.gameObject._dontDestroy = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (var g in EngineHost._objects)
            {
                if (EngineHost.InScene(g) && g.activeInHierarchy)
                {
                    foreach (var c in g._components)
                    {
                        if (type.IsInstanceOfType(c))
                        {
                            return c;
                        }
                    }
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> _components = new List<Component>();
        internal bool _activeSelf = true, _pending, _prefab, _dontDestroy, _dying;

        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            _components.Add(transform);
            _pending = EngineHost._building;
            EngineHost._objects.Add(this);
            foreach (var t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform { get; private set; }

        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when a tag that is not
        /// defined in the project is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (transform._parent is null || transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf != value)
            {
                _activeSelf = value;
                EngineHost.Sync(this, true);
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T GetComponent<T>()
        {
            foreach (var c in _components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type) => _components.Find(type.IsInstanceOfType);

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in _components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var t in r._types)
                {
                    if (t != null && GetComponent(t) is null)
                    {
                        AddComponent(t);
                    }
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform))
                {
                    MakeRect();
                }
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            _components.Add(c);
            EngineHost.Sync(this, false);
            return c;
        }

        internal void MakeRect()
        {
            var old = transform;
            var r = new RectTransform
            {
                gameObject = this, _localPosition = old._localPosition, _localScale = old._localScale,
                _rotation = old._rotation, _parent = old._parent, _children = old._children
            };
            foreach (var child in r._children)
            {
                child._parent = r;
            }
            if (!(r._parent is null))
            {
                r._parent._children[r._parent._children.IndexOf(old)] = r;
            }
            _components[0] = r;
            transform = r;
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in _components.ToArray())
            {
                if (c is MonoBehaviour b && !b._destroyed)
                {
                    if (EngineHost.FindMethod(b.GetType(), methodName, 1) != null)
                    {
                        EngineHost.Send(b, methodName, value);
                    }
                    else
                    {
                        EngineHost.Send(b, methodName);
                    }
                }
            }
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, whereas Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            EngineHost._objects.FindAll(g => g.tag == tag && EngineHost.InScene(g) && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        internal bool _enabled = true, _awoken, _started, _onEnabled;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public bool CompareTag(string tag) => gameObject.tag == tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    EngineHost.Sync(gameObject, false);
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.Start(this, routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            var m = EngineHost.FindMethod(GetType(), methodName, 0);
            return m == null ? null : EngineHost.Start(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName) => EngineHost.StopCoroutines(this, methodName);

        public void StopAllCoroutines() => EngineHost.StopCoroutines(this, null);

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            EngineHost._invokes.Add(new EngineHost.Invocation { Owner = this, Name = methodName, Due = Time._time + time, Rate = repeatRate });

        public void CancelInvoke() => CancelInvoke(null);

        public void CancelInvoke(string methodName) =>
            EngineHost._invokes.ForEach(i => i.Dead |= ReferenceEquals(i.Owner, this) && (methodName == null || i.Name == methodName));

        public bool IsInvoking(string methodName) => EngineHost._invokes.Exists(i => !i.Dead && ReferenceEquals(i.Owner, this) && i.Name == methodName);
    }

    public class Transform : Component
    {
        internal Vector3 _localPosition, _localScale = Vector3.one;
        internal Quaternion _rotation = Quaternion.identity;
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }

        public Vector3 localScale { get => _localScale; set => _localScale = value; }

        /// <summary>
        /// Scales are multiplied axis by axis and parent rotations are ignored, whereas Unity's
        /// lossyScale also takes rotated parents into account.
        /// </summary>
        public Vector3 lossyScale => _parent is null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 position
        {
            // Only the parents' positions and scales are combined, and their rotations are
            // ignored, whereas Unity also rotates the local position by each parent's rotation; a
            // child at local (1,0,0) under a parent at (5,0,0) with scale (2,2,2) sits at (7,0,0)
            // whatever that parent's rotation is.
            get => _parent is null ? _localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, _localPosition);
            set => _localPosition = _parent is null ? value : Divide(value - _parent.position, _parent.lossyScale);
        }

        /// <summary>
        /// This is the transform's own stored rotation and is not combined with any parent's,
        /// whereas Unity's rotation is the world rotation and localRotation is the one relative to
        /// the parent.
        /// </summary>
        public Quaternion rotation { get => _rotation; set => _rotation = value; }

        public void Rotate(float xAngle, float yAngle, float zAngle) => _rotation *= Quaternion.Euler(xAngle, yAngle, zAngle);

        public Transform parent { get => _parent; set => SetParent(value, true); }

        public Transform root => _parent is null ? this : _parent.root;

        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        /// <summary>
        /// Only direct children whose name matches exactly are found, whereas Unity also accepts a
        /// path such as "a/b" to reach deeper children.
        /// </summary>
        public Transform Find(string n) => _children.Find(c => c.gameObject.name == n);

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                _localScale = p is null ? scale : Divide(scale, p.lossyScale);
            }
            EngineHost.Sync(gameObject, true);
        }

        private static Vector3 Divide(Vector3 a, Vector3 s) =>
            new Vector3(s.x == 0 ? 0 : a.x / s.x, s.y == 0 ? 0 : a.y / s.y, s.z == 0 ? 0 : a.z / s.z);
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => new Vector2(_localPosition.x, _localPosition.y);
            set => _localPosition = new Vector3(value.x, value.y, _localPosition.z);
        }

        public Vector2 sizeDelta { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height = 8f)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type[] _types;

        public RequireComponent(Type requiredComponent, Type requiredComponent2 = null, Type requiredComponent3 = null) =>
            _types = new[] { requiredComponent, requiredComponent2, requiredComponent3 };
    }

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad,
        BeforeSceneLoad
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType = RuntimeInitializeLoadType.AfterSceneLoad)
        {
        }
    }
}
