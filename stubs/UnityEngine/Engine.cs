// Stand-in for the Unity engine's player loop, scene loading, asset database and object cloning.
// The host (example/, tests/) registers scenes and prefabs here and steps frames; the game's
// scripts never call it directly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static bool building_asset;
        internal static bool loading;
        internal static double time;
        internal static HashSet<KeyCode> keys_pending = new HashSet<KeyCode>(), keys_now = new HashSet<KeyCode>();
        private static List<Action> posted = new List<Action>();
        private static List<Coroutine> routines = new List<Coroutine>();
        private static List<Tuple<double, Object, Action>> timers = new List<Tuple<double, Object, Action>>();
        private static List<Object> to_destroy = new List<Object>();
        private static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static string scene_to_load;
        private static Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();

        /// <summary>True once Application.Quit was called: the host's loop ends.</summary>
        public static bool quit;

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Builds a prefab into the asset database: it is not in the scene and runs no script.</summary>
        public static GameObject RegisterPrefab(string path, Action<GameObject> build)
        {
            building_asset = true;
            try
            {
                var root = new GameObject(path);
                build(root);
                prefabs[path] = root;
                return root;
            }
            finally { building_asset = false; }
        }

        /// <summary>Loads a scene at once, as the first scene of the player does.</summary>
        public static void LoadScene(string name)
        {
            scene_to_load = name;
            LoadPendingScene();
        }

        public static void PressKey(KeyCode key) { keys_pending.Add(key); }

        /// <summary>Posts a callback of a network or sign-in stand-in to the next frame.</summary>
        public static void Post(Action action) { posted.Add(action); }

        /// <summary>Sends a message by name to every active script, as network callbacks are.</summary>
        public static void Broadcast(string method, params object[] args)
        {
            foreach (Behaviour b in Running()) Call(b, method, args);
        }

        /// <summary>Forgets every scene object, timer and posted callback (a fresh player).</summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects().Where(g => g.transform.parent == null)) DestroyNow(go);
            objects.Clear(); routines.Clear(); timers.Clear(); to_destroy.Clear(); posted.Clear();
            keys_pending.Clear(); keys_now.Clear();
            scene_to_load = null; quit = false;
            Application.loadedLevelName = "";
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
        }

        /// <summary>Runs one frame of the given length.</summary>
        public static void Step(float dt = 0.02f)
        {
            Time.frameCount++;
            time += dt;
            Time.deltaTime = dt;
            keys_now = keys_pending;
            keys_pending = new HashSet<KeyCode>();
            var callbacks = posted;
            posted = new List<Action>();
            foreach (Behaviour b in Running().Where(b => !b.started && b is MonoBehaviour))
            {
                if (!b.running || b.started) continue;
                b.started = true;
                Call(b, "Start", new object[0]);
            }
            foreach (Action callback in callbacks) Guard(callback);
            // FixedUpdate and the physics step run exactly once per Step, using the frame's dt.
            // Unity instead runs them zero or more times per frame at its fixed timestep. For
            // example, Step(0.05f) gives one FixedUpdate here, where Unity's default 0.02 s step
            // would give two or three.
            Loop("FixedUpdate");
            Guard(() => Physics.Step(dt));
            Loop("Update");
            // Unity calls OnAnimatorIK only for Animator layers with IK Pass turned on, once per
            // such layer with that layer's index. This stub calls it once per frame with layer 0
            // for every script whose object has an enabled Animator.
            foreach (Behaviour b in Running().Where(b => b.started && b.GetComponent<Animator>()?.enabled == true))
                Call(b, "OnAnimatorIK", new object[] { 0 });
            foreach (Coroutine r in routines.ToArray())
            {
                if (r.done || !r.owner || !r.owner.gameObject.activeInHierarchy) { r.done = true; continue; }
                var co = r.waiting as Coroutine;
                bool ready = co != null ? co.done : r.waiting is WaitForSeconds ? time + 1e-6 >= r.until : r.frame < Time.frameCount;
                if (ready) Advance(r);
            }
            routines.RemoveAll(r => r.done);
            foreach (var timer in timers.Where(t => t.Item1 <= time + 1e-6).ToArray())
            {
                timers.Remove(timer);
                if (timer.Item2 == null || !timer.Item2.destroyed) Guard(timer.Item3);
            }
            Loop("LateUpdate");
            while (to_destroy.Count > 0)
            {
                var list = to_destroy.ToArray();
                to_destroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            LoadPendingScene();
        }

        /// <summary>Runs frames for the given game time.</summary>
        public static void Run(float seconds, float dt = 0.02f)
        {
            for (float t = 0f; t < seconds - 1e-4f && !quit; t += dt) Step(dt);
        }

        /// <summary>The objects of the loaded scene, for the host to show and drive.</summary>
        public static GameObject[] SceneObjects() { return Objects().ToArray(); }

        internal static IEnumerable<GameObject> Objects() { return objects.Where(g => !g.destroyed).ToArray(); }

        internal static IEnumerable<Behaviour> Running()
        {
            return Objects().SelectMany(g => g.components.ToArray()).OfType<Behaviour>().Where(b => b.running).ToArray();
        }

        private static void Loop(string method)
        {
            foreach (Behaviour b in Running())
            {
                if (b.running && b.started) Call(b, method, new object[0]);
            }
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
        }

        /// <summary>Calls a script method by name at any access level, with or without its parameters.</summary>
        internal static object Call(object target, string method, object[] args)
        {
            string key = target.GetType().FullName + "." + method;
            MethodInfo[] found;
            if (!methods.TryGetValue(key, out found))
            {
                var list = new List<MethodInfo>();
                for (Type t = target.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == method));
                methods[key] = found = list.ToArray();
            }
            MethodInfo chosen = found.FirstOrDefault(m => m.GetParameters().Length == args.Length) ?? found.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (chosen == null) return null;
            object result = null;
            Guard(() => result = chosen.Invoke(target, chosen.GetParameters().Length == 0 ? new object[0] : args));
            // Only Start and Awake results are run as coroutines here. Unity refuses to run Awake
            // as a coroutine, but it does run coroutine forms of other messages such as collision
            // events, which this stub never starts.
            if (result is IEnumerator && (method == "Start" || method == "Awake")) StartRoutine((MonoBehaviour)target, (IEnumerator)result, method);
            return result;
        }

        internal static void Wake(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            Call(c, "Awake", new object[0]);
            var b = c as Behaviour;
            if (b != null && b.enabled && !b.running && !c.destroyed && c.game_object.activeInHierarchy) SetRunning(b, true);
        }

        internal static void SetRunning(Behaviour b, bool run)
        {
            if (b.running == run) return;
            b.running = run;
            Call(b, run ? "OnEnable" : "OnDisable", new object[0]);
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!c.awoken) Wake(c);
                else if (c is Behaviour && ((Behaviour)c).enabled && go.activeInHierarchy) SetRunning((Behaviour)c, true);
            }
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour) SetRunning((Behaviour)c, false);
            foreach (Transform child in go.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var r = new Coroutine { owner = owner, routine = routine, method = method };
            Advance(r);
            if (!r.done) routines.Add(r);
            return r;
        }

        private static void Advance(Coroutine r)
        {
            r.frame = Time.frameCount;
            try
            {
                if (!r.routine.MoveNext()) { r.done = true; return; }
            }
            catch (Exception e) { r.done = true; Debug.LogException(e); return; }
            r.waiting = r.routine.Current is IEnumerator ? StartRoutine(r.owner, (IEnumerator)r.routine.Current, null) : r.routine.Current;
            var wait = r.waiting as WaitForSeconds;
            if (wait != null) r.until = time + wait.seconds;
        }

        internal static void StopRoutines(MonoBehaviour owner, string method)
        {
            foreach (Coroutine r in routines.Where(r => r.owner == owner && (method == null || r.method == method))) r.done = true;
        }

        internal static void AddTimer(float delay, Object owner, Action action)
        {
            timers.Add(Tuple.Create(time + delay, owner, action));
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null) return;
            if (t > 0f) AddTimer(t, null, () => to_destroy.Add(obj));
            else to_destroy.Add(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            var go = obj as GameObject;
            if (go == null)
            {
                var c = obj as Component;
                if (c != null)
                {
                    if (c is Behaviour) SetRunning((Behaviour)c, false);
                    if (c.awoken) Call(c, "OnDestroy", new object[0]);
                    c.game_object.components.Remove(c);
                }
                obj.destroyed = true;
                return;
            }
            if (go.in_scene && go.activeInHierarchy) Deactivate(go);
            Ruin(go);
            go.transform.SetParent(null, false);
            objects.Remove(go);
        }

        private static void Ruin(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c.awoken) Call(c, "OnDestroy", new object[0]);
            foreach (Transform child in go.transform.children.ToArray()) Ruin(child.gameObject);
            foreach (Component c in go.components) c.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
        }

        internal static void LoadScene(string name, bool at_end_of_frame) { scene_to_load = name; }

        private static void LoadPendingScene()
        {
            if (scene_to_load == null) return;
            string name = scene_to_load;
            scene_to_load = null;
            foreach (GameObject go in Objects().Where(g => g.transform.parent == null)) DestroyNow(go);
            objects.Clear();
            Application.loadedLevelName = name;
            Action build;
            if (!scenes.TryGetValue(name, out build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return; }
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (GameObject go in Objects().Where(g => g.transform.parent == null)) Activate(go);
        }

        /// <summary>Copies an object's hierarchy field by field; references inside it point at the copies.</summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, bool awaken)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            // Anything that is neither a GameObject nor a Component comes back as the same object.
            // Unity's Instantiate would return a copy, for example of a ScriptableObject.
            if (source == null) return original;
            var map = new Dictionary<object, object>();
            GameObject copy = CopyTree(source, map);
            CopyFields(map);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position ?? source.transform.position;
            copy.transform.rotation = rotation ?? source.transform.rotation;
            if (awaken) Awaken(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        internal static void Awaken(GameObject go)
        {
            if (go.in_scene && !loading) Activate(go);
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, active_self = source.active_self };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.game_object = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        private static void CopyFields(Dictionary<object, object> map)
        {
            foreach (var pair in map.ToArray())
                if (pair.Key is Component && !(pair.Key is Transform)) CopyObject(pair.Key, pair.Value, map);
        }

        private static void CopyObject(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly;
                    if (serialized) f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            object mapped;
            if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
            if (value is Array)
            {
                var array = (Array)((Array)value).Clone();
                for (int i = 0; i < array.Length; i++) array.SetValue(CopyValue(array.GetValue(i), map), i);
                return array;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            if (value is Events.UnityEventBase) return ((Events.UnityEventBase)value).Copy(map);
            if (value.GetType().IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate))
            {
                object copy = Activator.CreateInstance(value.GetType(), true);
                CopyObject(value, copy, map);
                return copy;
            }
            // A field holding any other reference type, such as a Dictionary or a delegate, is set
            // to null in the copy. In Unity, such a field is not serialized and keeps the value
            // its field initializer gave the new object.
            return null;
        }
    }
}
