// A stand-in for the engine's scene graph: objects, components and transforms, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// No == operator is defined here, so a destroyed object never compares equal to null, unlike
    /// Unity, where == null is true once the object is destroyed.
    /// </summary>
    public class Object
    {
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();

        public string name { get; set; }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = (GameObject)Instantiate(original);
            copy.transform.position = position;
            copy.transform.localRotation = rotation;
            return copy;
        }

        /// <summary>
        /// Copies the whole hierarchy into the scene; references inside it (fields, arrays, lists and
        /// button listeners) point at the copies. Scripts keep their public fields only, as the
        /// engine serialises them.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            var map = new Dictionary<object, object>();
            // Only a GameObject can be cloned here, because a component throws on this cast; Unity
            // clones the component's GameObject and returns the copied component.
            GameObject copy = Copy((GameObject)original, map);
            copy.name = original.name + "(Clone)";
            // Private fields marked SerializeField are not copied, unlike in Unity.
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    field.SetValue(pair.Value, Map(field.GetValue(pair.Key), map));
            return copy;
        }

        private static GameObject Copy(GameObject original, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
                map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, map).transform.Attach(copy.transform);
            return copy;
        }

        private static object Map(object value, Dictionary<object, object> map)
        {
            if (value != null && map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Map(array.GetValue(i), map), i);
                return copy;
            }

            if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Map(item, map));
                return copy;
            }

            if (value is UnityEvent unityEvent)
            {
                var copy = new UnityEvent();
                foreach (UnityAction action in unityEvent.listeners)
                    copy.AddListener(action.Target != null && map.TryGetValue(action.Target, out object target)
                                         ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, action.Method)
                                         : action);
                return copy;
            }

            return value;
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // A component passed in is ignored here; Unity's Destroy removes that component from
            // its object.
            if (obj is GameObject gameObject) destroyQueue.Add(gameObject);
        }

        /// <summary>
        /// A component throws on this cast, whereas Unity applies this to the component's
        /// GameObject. This stub also doesn't check that the object is a root, which Unity
        /// requires.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).keep = true;
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Every object of the scene, in the order made; prefabs are not in it.
        /// </summary>
        public static readonly List<GameObject> Scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        internal bool destroyed;
        public string tag = "Untagged";

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Scene.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes; Unity also calls OnEnable or OnDisable on the scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// Matches the whole name only, while Unity's Find also accepts a path with slashes.
        /// </summary>
        public static GameObject Find(string name) => Scene.Find(g => g.name == name && g.activeInHierarchy);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Scene.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        /// <summary>
        /// For the host: takes the object and its children out of the scene, so that it only serves
        /// as a prefab to Instantiate.
        /// </summary>
        public GameObject Prefab()
        {
            Scene.Remove(this);
            foreach (Transform child in transform.children) child.gameObject.Prefab();
            return this;
        }

        /// <summary>
        /// No Awake runs here, unlike Unity's AddComponent.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => ActiveTree().SelectMany(g => g.components.OfType<T>()).ToArray();

        private IEnumerable<GameObject> ActiveTree()
        {
            if (!activeSelf) return Enumerable.Empty<GameObject>();
            return new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.ActiveTree()));
        }

        /// <summary>
        /// Calls OnDestroy on the scripts of the object and its children and takes them out of the scene.
        /// </summary>
        internal void DestroyNow()
        {
            if (destroyed) return;
            destroyed = true;
            foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyNow();
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>()) behaviour.Call("OnDestroy");
            transform.Attach(null);
            Scene.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Camera camera => GetComponent<Camera>();

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>
        /// Calls one of the script's messages (Start, Update, OnGUI, OnDestroy) where it has one; an
        /// exception is logged, as the engine does, and the frame goes on.
        /// </summary>
        internal void Call(string message)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get => parentTransform;
            // localScale stays as it was, unlike Unity, which also keeps the world scale when
            // parent is set.
            set
            {
                // Keeps the position and rotation in the world, as the engine does.
                Vector3 world = position;
                Quaternion worldRotation = rotation;
                Attach(value);
                position = world;
                localRotation = value == null ? worldRotation : Quaternion.Inverse(value.rotation) * worldRotation;
            }
        }

        public Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;
        private Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
            set
            {
                if (parent == null)
                    localPosition = value;
                else
                {
                    Vector3 scale = parent.lossyScale;
                    Vector3 local = Quaternion.Inverse(parent.rotation) * (value - parent.position);
                    localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
                }
            }
        }

        public int childCount => children.Count;

        internal void Attach(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public Transform GetChild(int index) => children[index];

        public Transform FindChild(string name) => children.Find(c => c.gameObject.name == name);

        /// <summary>
        /// Moves along the object's own axes.
        /// </summary>
        public void Translate(Vector3 translation) => position += rotation * translation;

        /// <summary>
        /// Turns about an axis of the object's own.
        /// </summary>
        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
    }
}
