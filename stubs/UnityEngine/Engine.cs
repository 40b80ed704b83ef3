// Stand-in for the Unity host: the part that the editor's scene and the player loop play.
// Engine is not an engine API: it loads the scene, runs frames and sets serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private const BindingFlags k_Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public int frame;
            public float due;
            public bool realtime;
        }

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<Routine> s_Routines = new List<Routine>();
        private static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
        private static HashSet<(SphereCollider, SphereCollider)> s_Contacts = new HashSet<(SphereCollider, SphereCollider)>();
        private static bool s_Loaded;
        private static int s_Frame;
        private static float s_FixedTime;

        // An empty scene at time 0.
        public static void Reset()
        {
            s_Objects.ToList().ForEach(Kill);
            s_Routines.Clear();
            s_Destroys.Clear();
            s_Contacts.Clear();
            s_Loaded = false;
            Time.time = Time.s_Realtime = s_FixedTime = 0f;
            Time.timeScale = 1f;
        }

        // Sets a serialized field by name, as a scene file would.
        public static void Set(Object target, string field, object value) =>
            Find(target.GetType(), t => t.GetField(field, k_Declared)).SetValue(target, value);

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60f); i > 0; i--)
            {
                Step();
            }
        }

        public static void Step(float deltaTime = 1f / 60f)
        {
            s_Frame++;
            // Before the first Step nothing is woken, whereas Unity calls Awake as soon as an
            // active component is created.
            Components().ForEach(Wake);
            s_Loaded = true;
            foreach (Component c in Components().Where(c => !c.m_Started))
            {
                c.m_Started = true;
                Send(c, "Start");
            }

            float end = Time.time + deltaTime * Time.timeScale;
            Time.s_Realtime += deltaTime;
            Time.deltaTime = Time.fixedDeltaTime;
            while (s_FixedTime + Time.fixedDeltaTime <= end + 1e-5f)
            {
                Time.time = s_FixedTime += Time.fixedDeltaTime;
                Call("FixedUpdate");
                Physics();
            }

            Time.time = end;
            Time.deltaTime = deltaTime * Time.timeScale;
            Call("Update");

            foreach (Routine r in s_Routines.ToList())
            {
                if (!r.owner)
                {
                    s_Routines.Remove(r);
                }
                else if (r.frame < s_Frame && (r.realtime ? Time.s_Realtime : Time.time) >= r.due - 1e-4f && !Advance(r))
                {
                    s_Routines.Remove(r);
                }
            }

            var due = s_Destroys.Where(d => d.time <= Time.time + 1e-4f).ToList();
            s_Destroys.RemoveAll(due.Contains);
            due.ForEach(d => Kill(d.obj));
        }

        internal static List<Component> Components() =>
            s_Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components).ToList();

        internal static void Added(Component component)
        {
            if (s_Loaded && component.gameObject.activeInHierarchy)
            {
                Wake(component);
            }
        }

        // Messages are found by name on the class and its bases, whatever their access.
        internal static void Send(Component component, string message, params object[] args)
        {
            MethodInfo method = Find(component.GetType(), t => t.GetMethod(message, k_Declared));
            if (method != null && component)
            {
                // Exceptions from game code leave Step at once; Unity instead logs them and goes
                // on with the other components.
                method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            Routine routine = new Routine { owner = owner, steps = steps };
            if (Advance(routine))
            {
                s_Routines.Add(routine);
            }
        }

        internal static void Destroy(Object obj, float t) => s_Destroys.Add((obj, Time.time + t));

        // Copies the object with its children and components; references inside point at the copy.
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = Copy(original, null, map);
            clone.name = original.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(k_Declared))
                    {
                        object value = field.GetValue(pair.Key);
                        // Every declared field is copied, serialized or not, and lists and arrays
                        // are shared with the original; Unity's Instantiate copies serialized data
                        // only, as separate collections.
                        field.SetValue(pair.Value, value is Object obj && map.TryGetValue(obj, out Object copy) ? copy : value);
                    }
                }
            }
            clone.Hierarchy().SelectMany(g => g.m_Components).ToList().ForEach(Added);
            return clone;
        }

        private static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, m_Active = original.m_Active };
            copy.transform.SetParent(parent);
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component component in original.m_Components.Skip(1))
            {
                Component added = (Component)Activator.CreateInstance(component.GetType());
                added.gameObject = copy;
                copy.m_Components.Add(added);
                map[component] = added;
            }
            foreach (Transform child in original.transform.m_Children)
            {
                Copy(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        private static T Find<T>(Type type, Func<Type, T> get) where T : class
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                T member = get(t);
                if (member != null)
                {
                    return member;
                }
            }
            return null;
        }

        private static void Wake(Component component)
        {
            if (!component.m_Awoken)
            {
                component.m_Awoken = true;
                Send(component, "Awake");
            }
        }

        private static void Call(string message)
        {
            foreach (Component c in Components().Where(c => c.m_Started))
            {
                Send(c, message);
            }
        }

        private static void SendAll(GameObject target, string message, object arg) =>
            target.m_Components.ToList().ForEach(c => Send(c, message, arg));

        // null or 0 waits a frame, WaitForSeconds scaled time, WaitForSecondsRealtime real time.
        private static bool Advance(Routine routine)
        {
            if (!routine.steps.MoveNext())
            {
                return false;
            }
            routine.frame = s_Frame;
            routine.realtime = routine.steps.Current is WaitForSecondsRealtime;
            routine.due = (routine.realtime ? Time.s_Realtime : Time.time) + ((routine.steps.Current as WaitForSeconds)?.m_Seconds ?? 0f);
            return true;
        }

        // Bodies move by their velocity; overlapping spheres send trigger or collision messages.
        private static void Physics()
        {
            List<Component> components = Components();
            foreach (Rigidbody body in components.OfType<Rigidbody>())
            {
                // There is no gravity and no pushing apart here; in Unity, rigidbodies fall by
                // default and solid colliders push each other out.
                body.position += body.velocity * Time.fixedDeltaTime;
            }

            var spheres = components.OfType<SphereCollider>().ToList();
            var contacts = new HashSet<(SphereCollider, SphereCollider)>();
            for (int i = 0; i < spheres.Count; i++)
            {
                for (int j = i + 1; j < spheres.Count; j++)
                {
                    SphereCollider a = spheres[i], b = spheres[j];
                    // Any two spheres qualify, with scale ignored; Unity sends these messages only
                    // when one of the pair has a Rigidbody.
                    if (a.gameObject == b.gameObject || Vector3.Distance(a.transform.position, b.transform.position) >= a.radius + b.radius)
                    {
                        continue;
                    }
                    contacts.Add((a, b));
                    bool stay = s_Contacts.Contains((a, b));
                    if (a.isTrigger || b.isTrigger)
                    {
                        // Unity also sends OnTriggerStay, OnTriggerExit and OnCollisionExit, which
                        // never come from here.
                        if (!stay)
                        {
                            SendAll(a.gameObject, "OnTriggerEnter", b);
                            SendAll(b.gameObject, "OnTriggerEnter", a);
                        }
                    }
                    else
                    {
                        string message = stay ? "OnCollisionStay" : "OnCollisionEnter";
                        SendAll(a.gameObject, message, new Collision(b.gameObject));
                        SendAll(b.gameObject, message, new Collision(a.gameObject));
                    }
                }
            }
            s_Contacts = contacts;
        }

        private static void Kill(Object obj)
        {
            obj.m_Destroyed = true;
            if (obj is GameObject gameObject)
            {
                foreach (GameObject g in gameObject.Hierarchy().ToList())
                {
                    if (g.activeInHierarchy) g.m_Components.ToList().ForEach(c => Send(c, "OnDestroy"));
                    g.m_Destroyed = true;
                    g.m_Components.ForEach(c => c.m_Destroyed = true);
                    s_Objects.Remove(g);
                }
                gameObject.transform.m_Parent?.m_Children.Remove(gameObject.transform);
            }
            else if (obj is Component component)
            {
                component.gameObject.m_Components.Remove(component);
            }
        }
    }
}
