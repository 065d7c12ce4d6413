// Stand-in for the Unity engine's scene objects (UnityEngine.Object, GameObject, Component, Transform, MonoBehaviour): no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// == is not overloaded here, so a destroyed object still compares unequal to null and only the
    /// internal destroyed flag records it. In Unity a destroyed object equals null.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject _source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> _copies = new Dictionary<Object, Object>();
            GameObject _copy = _source.CloneInto(_copies);
            foreach (KeyValuePair<Object, Object> _pair in _copies)
            {
                if (_pair.Key is Component && !(_pair.Key is Transform)) CopyFields(_pair.Key, _pair.Value, _copies);
            }
            _copy.name = _source.name + "(Clone)";
            if (_copy.activeSelf) _copy.Broadcast(true);
            return (T)_copies[original];
        }

        static void CopyFields(Object _from, Object _to, Dictionary<Object, Object> _copies)
        {
            for (Type _type = _from.GetType(); _type != typeof(Component); _type = _type.BaseType)
            {
                foreach (FieldInfo _field in _type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (_field.IsPublic || _field.IsDefined(typeof(SerializeField)))
                        _field.SetValue(_to, CopyValue(_field.GetValue(_from), _copies));
                }
            }
        }

        /// <summary>
        /// An instance of a plain class comes back as the same reference, so the clone and the
        /// original share it. Unity gives the clone its own copy of a serializable class.
        /// </summary>
        static object CopyValue(object _value, Dictionary<Object, Object> _copies)
        {
            if (_value is Object _object) return _copies.TryGetValue(_object, out Object _copy) ? _copy : _object;
            if (_value is Array _array)
            {
                Array _newArray = (Array)_array.Clone();
                for (int _i = 0; _i < _array.Length; _i++) _newArray.SetValue(CopyValue(_array.GetValue(_i), _copies), _i);
                return _newArray;
            }
            if (_value is IList _list && _value.GetType().IsGenericType)
            {
                IList _newList = (IList)Activator.CreateInstance(_value.GetType());
                foreach (object _item in _list) _newList.Add(CopyValue(_item, _copies));
                return _newList;
            }
            return _value;
        }

        /// <summary>
        /// Takes effect at once and sends neither OnDisable nor OnDestroy. Unity delays Destroy to
        /// the end of the frame and sends both.
        /// </summary>
        public static void Destroy(Object _obj)
        {
            if (_obj is GameObject _go)
            {
                _go.transform.SetParent(null);
                _go.MarkDestroyed();
            }
            else if (_obj is Component _component)
            {
                _component.gameObject.components.Remove(_component);
                _component.destroyed = true;
            }
        }

        public static void DestroyImmediate(Object _obj)
        {
            Destroy(_obj);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool _before = activeInHierarchy;
            active = value;
            if (_before != activeInHierarchy) Broadcast(value);
        }

        // Awake (the first time) and OnEnable, or OnDisable, down the part of the hierarchy that changed.
        internal void Broadcast(bool _enabled)
        {
            foreach (MonoBehaviour _behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                if (_enabled) _behaviour.Wake();
                else if (_behaviour.enabled) _behaviour.Send("OnDisable");
            }
            foreach (Transform _child in transform.children.ToArray())
            {
                if (_child.gameObject.active) _child.gameObject.Broadcast(_enabled);
            }
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Inactive children are searched too. Unity's GetComponentInChildren skips inactive
        /// GameObjects unless asked to include them.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T _found = GetComponent<T>();
            for (int _i = 0; _found == null && _i < transform.childCount; _i++)
                _found = transform.GetChild(_i).gameObject.GetComponentInChildren<T>();
            return _found;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T _component = new T();
            Attach(_component);
            if (activeInHierarchy && _component is MonoBehaviour _behaviour) _behaviour.Wake();
            return _component;
        }

        void Attach(Component _component)
        {
            _component.gameObject = this;
            components.Add(_component);
            if (_component is MonoBehaviour _behaviour) Host.behaviours.Add(_behaviour);
        }

        internal GameObject CloneInto(Dictionary<Object, Object> _copies)
        {
            GameObject _copy = new GameObject(name) { active = active };
            _copies[this] = _copy;
            _copies[transform] = _copy.transform;
            _copy.transform.localPosition = transform.localPosition;
            _copy.transform.localScale = transform.localScale;
            foreach (Component _component in components.Where(_c => !(_c is Transform)))
            {
                Component _new = (Component)Activator.CreateInstance(_component.GetType(), true);
                _copy.Attach(_new);
                _copies[_component] = _new;
            }
            foreach (Transform _child in transform.children)
            {
                _child.gameObject.CloneInto(_copies).transform.Attach(_copy.transform);
            }
            return _copy;
        }

        internal void MarkDestroyed()
        {
            destroyed = true;
            foreach (Component _component in components)
            {
                _component.destroyed = true;
                if (_component is MonoBehaviour _behaviour) Host.behaviours.Remove(_behaviour);
            }
            foreach (Transform _child in transform.children) _child.gameObject.MarkDestroyed();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: setting it sends no OnEnable or OnDisable, whereas setting Unity's
        /// enabled property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator _routine) => Host.StartCoroutine(this, _routine);

        public static void print(object _message) => Debug.Log(_message);

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (enabled) Send("OnEnable");
        }

        // Calls a message method by name, as the engine does; an exception is logged and play goes on.
        internal void Send(string _message, params object[] _args)
        {
            MethodInfo _method = Host.FindMessage(GetType(), _message);
            if (_method == null) return;
            try { _method.Invoke(this, _args); }
            catch (TargetInvocationException _e) { Host.LogException(_e.InnerException); }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int _index) => children[_index];
        /// <summary>
        /// Matches a direct child by name only. Unity's Find also accepts a slash-separated path to
        /// a deeper child.
        /// </summary>
        public Transform Find(string _name) => children.FirstOrDefault(_c => _c.name == _name);
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
            set => localPosition = parentTransform == null ? value : Vector3.Unscale(value - parentTransform.position, parentTransform.lossyScale);
        }

        // Keeps the world position and scale, as Unity's SetParent does.
        public void SetParent(Transform _parent)
        {
            Vector3 _position = position;
            Vector3 _scale = lossyScale;
            Attach(_parent);
            localScale = _parent == null ? _scale : Vector3.Unscale(_scale, _parent.lossyScale);
            position = _position;
        }

        internal void Attach(Transform _parent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = _parent;
            _parent?.children.Add(this);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingOn;
        internal float resumeAt;
        internal int lastFrame;
        internal bool done;
    }
}
