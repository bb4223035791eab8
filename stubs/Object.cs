// A stand-in for Unity's object model (Object, GameObject, Component, MonoBehaviour, Transform), not Unity:
// just what Hubert Land's scripts call, with Unity's fake null, Instantiate's hierarchy clone and its messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None }

    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        static bool Gone(Object o) => o is null || o.destroyed;

        // Unity's fake null: a destroyed object equals null
        public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Only a GameObject is accepted, while Unity's Destroy also takes a component or asset and
        /// an optional delay.
        /// </summary>
        public static void Destroy(GameObject obj) => Engine.doomed.Add(obj);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Clone(original, null, root => { root.localPosition = position; root.localRotation = rotation; });

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, root => { });

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Component => Engine.Live<T>().ToArray();

        static T Clone<T>(T original, Transform parent, Action<Transform> place) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var copy = Copy(original as GameObject ?? (original as Component).gameObject, parent, map);
            foreach (var (from, to) in map.Where(pair => pair.Key is Component))
                for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        {
                            var value = field.GetValue(from);
                            // References to objects inside the copied hierarchy are redirected to
                            // their copies, and other values are copied as they are. A List or
                            // array is therefore shared with the original, whereas Unity gives the
                            // clone its own copy of a serialized list.
                            field.SetValue(to, value is Object o && map.TryGetValue(o, out var counterpart) ? counterpart : value);
                        }
            place(copy.transform);
            Engine.Wake(copy);
            return (T)map[original];
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.activeSelf = original.activeSelf;
            copy.transform.Attach(parent);
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var component in original.components.Skip(1)) map[component] = copy.Add(component.GetType());
            foreach (var child in original.transform.children) Copy(child.gameObject, copy.transform, map);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool inScene = true;

        // new GameObject(name, typeof(RectTransform)) gives a RectTransform
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Only RectTransform is looked for among the listed types. Other types are not added,
            // unlike Unity, which adds each listed component.
            Add(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; internal set; } = true;
        internal bool activeInHierarchy => activeSelf && (transform.parentTransform is null || transform.parentTransform.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes here: no OnEnable or OnDisable is sent, as Unity would send.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Add(typeof(T));
            Engine.Wake(this);
            return component;
        }

        internal Component Add(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => Engine.Tree(gameObject).SelectMany(g => g.components.OfType<T>()).FirstOrDefault();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is not null; t = t.parentTransform)
                if (t.GetComponent<T>() is T found) return found;
            return default;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so switching it off sends no OnDisable, unlike Unity's enabled property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new();
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        internal void Wake()
        {
            if (awoken) return;
            awoken = true;
            Send("Awake");
        }

        // Unity's messages are methods found by name, private ones too
        internal void Send(string message, params object[] args)
        {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out var method))
                messages[key] = method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new();

        // setting the parent keeps the world placement
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var (p, r) = (position, rotation);
                Attach(value);
                (position, rotation) = (p, r);
            }
        }

        internal void Attach(Transform parent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
        }

        Vector3 lossyScale => parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform is null ? localPosition
                : parentTransform.position + parentTransform.rotation.Rotate(Vector3.Scale(parentTransform.lossyScale, localPosition));
            set
            {
                if (parentTransform is null) { localPosition = value; return; }
                var scale = parentTransform.lossyScale;
                localPosition = Vector3.Scale(parentTransform.rotation.Inverse().Rotate(value - parentTransform.position), new Vector3(1 / scale.x, 1 / scale.y, 1 / scale.z));
            }
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : parentTransform.rotation.Inverse() * value;
        }

        public Vector3 localEulerAngles { set => localRotation = Quaternion.Euler(value.x, value.y, value.z); }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            // Returns the local position's x and y, ignoring the anchors and pivot that Unity
            // measures anchoredPosition against.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public sealed class SelectionBaseAttribute : Attribute { }
}
