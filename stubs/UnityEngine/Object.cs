// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour and
// MonoBehaviour, with the lifecycle calls the engine makes. Written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string object_name = "";

        public virtual string name { get { return object_name; } set { object_name = value; } }

        // A destroyed object reads as null, as in Unity.
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool a_null = a is null || a.destroyed, b_null = b is null || b.destroyed;
            return a_null || b_null ? a_null && b_null : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object u ? this == u : o == null && !this; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj, float t = 0f) { Engine.Destroy(obj, t); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null, true); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Clone(original, position, rotation, true);
        }
        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool in_scene;
        internal bool active_self = true;
        /// <summary>
        /// Any string is accepted here, whereas Unity throws when a tag is assigned that is not
        /// defined in its tag list.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.game_object = this;
            components.Add(transform);
            in_scene = !Engine.building_asset;
            if (in_scene) Engine.objects.Add(this);
            foreach (Type type in types.Where(t => t != typeof(RectTransform))) AddComponent(type);
        }

        public bool activeSelf { get { return active_self; } }
        public bool activeInHierarchy
        {
            get { return active_self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        public void SetActive(bool value)
        {
            if (active_self == value) return;
            bool was = activeInHierarchy;
            active_self = value;
            if (!in_scene || Engine.loading || destroyed) return;
            bool now = activeInHierarchy;
            if (!was && now) Engine.Activate(this);
            if (was && !now) Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in req.types) if (t != null && GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            c.game_object = this;
            components.Add(c);
            if (in_scene && !Engine.loading && activeInHierarchy) Engine.Wake(c);
            return c;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (!includeInactive && !activeInHierarchy) return found.ToArray();
            found.AddRange(components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in transform.children) found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            return found.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string method, object value = null)
        {
            foreach (Component c in components.ToArray()) Engine.Call(c, method, value == null ? new object[0] : new[] { value });
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, and null from FindWithTag, whereas
        /// Unity throws for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.Objects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
    }

    public class Component : Object
    {
        internal GameObject game_object;
        internal bool awoken;

        public GameObject gameObject { get { return game_object; } }
        public Transform transform { get { return game_object.transform; } }
        public string tag { get { return game_object.tag; } set { game_object.tag = value; } }
        public override string name { get { return game_object.name; } set { game_object.name = value; } }

        public T GetComponent<T>() { return game_object.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return game_object.GetComponentInChildren<T>(includeInactive); }
        /// <summary>
        /// Unity also offers an overload here with an includeInactive flag; this stub has only the
        /// default form, which skips objects inactive in the hierarchy.
        /// </summary>
        public T[] GetComponentsInChildren<T>() { return game_object.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return game_object.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool is_enabled = true;
        internal bool running;
        internal bool started;

        public bool enabled
        {
            get { return is_enabled; }
            set
            {
                if (is_enabled == value) return;
                is_enabled = value;
                if (awoken && game_object.in_scene && game_object.activeInHierarchy && !destroyed) Engine.SetRunning(this, value);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }
        public Coroutine StartCoroutine(string method, object value = null)
        {
            var routine = Engine.Call(this, method, value == null ? new object[0] : new[] { value }) as IEnumerator;
            return routine == null ? null : Engine.StartRoutine(this, routine, method);
        }
        public void StopCoroutine(string method) { Engine.StopRoutines(this, method); }
        public void Invoke(string method, float time) { Engine.AddTimer(time, this, () => Engine.Call(this, method, new object[0])); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal object waiting;
        internal double until;
        internal int frame;
        internal bool done;
    }
}
