// Stand-in for the Unity engine's objects, hierarchy and life cycle (UnityEngine): written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; } = "";

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// Reference equality only: a destroyed object does not Equal null here, while Unity's
        /// Equals treats it as null just as == does.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copies = new Dictionary<object, object>();
            GameObject copy = CopyTree(source, copies);
            copy.transform.SetParent(parent);
            foreach (Component component in copies.Values.OfType<Component>())
                foreach (FieldInfo field in CopiedFields(component.GetType()))
                    field.SetValue(component, Retarget(field.GetValue(component), copies));
            if (copy.activeInHierarchy) EngineHost.Activate(copy);
            return (T)copies[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> copies)
        {
            // The copy keeps the source's name, whereas Unity appends "(Clone)" to the name of the
            // root copy.
            var copy = new GameObject(source.name) { active = source.activeSelf };
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source.components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType());
                foreach (FieldInfo field in CopiedFields(component.GetType())) field.SetValue(clone, field.GetValue(component));
                copy.Attach(clone);
                copies[component] = clone;
            }
            foreach (Transform child in source.transform) CopyTree(child.gameObject, copies).transform.SetParent(copy.transform);
            return copy;
        }

        /// <summary>
        /// The walk stops below MonoBehaviour and Component, so a clone's enabled flag is not
        /// copied and it starts enabled, whereas Unity copies it. Private fields that are not
        /// serialized are copied too, while Unity leaves them at their defaults.
        /// </summary>
        static IEnumerable<FieldInfo> CopiedFields(Type type)
        {
            for (; type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return field;
        }

        // References into the copied tree point at the copies; lists are copied, as the engine serializes them.
        static object Retarget(object value, Dictionary<object, object> copies)
        {
            if (value != null && copies.TryGetValue(value, out object copy)) return copy;
            if (value is IList list && value.GetType().IsGenericType)
            {
                var newList = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) newList.Add(Retarget(item, copies));
                return newList;
            }
            return value;
        }

        public static void Destroy(Object obj) => EngineHost.destroyAtEndOfFrame.Add(obj);
        public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object obj) { }
        public static T FindObjectOfType<T>() where T : Object =>
            EngineHost.ActiveObjects().SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            EngineHost.roots.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) EngineHost.Activate(this);
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            Attach(component);
            if (activeInHierarchy) EngineHost.Wake(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// Matches an exact name only, whereas Unity's GameObject.Find also takes a path through
        /// the hierarchy written with '/'.
        /// </summary>
        public static GameObject Find(string name) => EngineHost.ActiveObjects().FirstOrDefault(g => g.name == name);

        /// <summary>
        /// Reaches inactive objects and stays silent when no component has the method, whereas
        /// Unity skips inactive objects and by default logs an error when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in components.ToList())
            {
                MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method != null) EngineHost.Call(() => method.Invoke(component, new[] { value }));
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public override string ToString() => GetType().Name;
    }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localEulerAngles;

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform newParent)
        {
            if (parent is null) EngineHost.roots.Remove(gameObject);
            else parent.children.Remove(this);
            parent = newParent;
            if (parent is null) EngineHost.roots.Add(gameObject);
            else parent.children.Add(this);
        }
        public override string ToString() => localEulerAngles.z == 0 ? "" : "rotation " + localEulerAngles.z;
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so changing it sends no OnEnable or OnDisable, unlike Unity's enabled
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void Invoke(string methodName, float time) => EngineHost.invokes.Add((this, methodName, Time.time + time));
        public static void print(object message) => Debug.Log(message);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal bool done;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float until;
        /// <summary>
        /// The deadline is fixed when the object is made, so a reused instance waits only once,
        /// whereas Unity counts the seconds from each yield.
        /// </summary>
        public WaitForSeconds(float seconds) { until = Time.time + seconds; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }
}
