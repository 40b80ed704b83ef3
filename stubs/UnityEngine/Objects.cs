// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// MonoBehaviour, Transform and the inspector attributes): only what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool m_Destroyed;

        private static bool Alive(Object obj) => !(obj is null) && !obj.m_Destroyed;

        // A destroyed object compares equal to null and is false, as in the engine.
        public static implicit operator bool(Object obj) => Alive(obj);
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

        public static GameObject Instantiate(GameObject original) => Engine.Clone(original);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = Engine.Clone(original);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object => Engine.Components().OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool m_Active = true;
        internal readonly List<Component> m_Components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            m_Components.Add(transform);
            Engine.s_Objects.Add(this);
        }

        public Transform transform { get; }

        internal bool activeInHierarchy => m_Active && (!transform.m_Parent || transform.m_Parent.gameObject.activeInHierarchy);

        /// <summary>
        /// This only sets the flag, whereas Unity also calls OnEnable and OnDisable on the object's
        /// scripts.
        /// </summary>
        public void SetActive(bool value) => m_Active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            m_Components.Add(component);
            Engine.Added(component);
            return component;
        }

        public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Inactive objects are searched too, whereas Unity by default returns only components on
        /// active objects.
        /// </summary>
        public T GetComponentInChildren<T>() => Hierarchy().SelectMany(g => g.m_Components).OfType<T>().FirstOrDefault();

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// An undefined tag gives null in this stub, whereas Unity throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.s_Objects.FirstOrDefault(g => g.activeInHierarchy && g.CompareTag(tag));

        internal IEnumerable<GameObject> Hierarchy() =>
            transform.m_Children.SelectMany(c => c.gameObject.Hierarchy()).Prepend(this);
    }

    public class Component : Object
    {
        internal bool m_Awoken, m_Started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void Invoke(string methodName, float time) => StartCoroutine(Invoking(methodName, time));

        private IEnumerator Invoking(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Engine.Send(this, methodName);
        }
    }

    // A child keeps its offset when its parent moves; rotation is its own.
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        private Vector3 m_LocalPosition;

        public Vector3 position
        {
            get => m_Parent ? m_Parent.position + m_LocalPosition : m_LocalPosition;
            set => m_LocalPosition = m_Parent ? value - m_Parent.position : value;
        }

        public Quaternion rotation { get; set; }

        public Quaternion localRotation { get => rotation; set => rotation = value; }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value.x, value.y, value.z); }

        public Vector3 localEulerAngles { get => eulerAngles; set => eulerAngles = value; }

        public void SetParent(Transform parent)
        {
            Vector3 world = position;
            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
            position = world;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) => m_Seconds = seconds;
    }

    /// <summary>
    /// In this stub it is a subclass of WaitForSeconds, which it is not in Unity.
    /// </summary>
    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float time) : base(time) { }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// min and max are dropped, whereas Unity's RangeAttribute keeps them as public fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public class SpaceAttribute : Attribute { }
}
