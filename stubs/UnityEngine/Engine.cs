// Stand-in for the Unity engine's player loop, scene loading, time and pointer input.
// Engine is the host's side: the start registers scene builders, moves the pointer and runs
// frames. A frame advances Time, runs pending Starts, Update, coroutines, LateUpdate, then the
// frame's destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class Scene { }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        static Scene activeScene, buildingScene;
        static bool cloning;
        static int frame;

        // ---- the host's calls ----

        public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }

        // Takes a hierarchy built in a scene out of it: it runs nothing and is never found, and
        // Object.Instantiate copies it into the scene.
        public static void MakePrefab(GameObject prefab) { MoveToScene(prefab, null); }

        // The root objects of the loaded scenes, in the order they were made.
        public static GameObject[] Roots()
        {
            return objects.FindAll(go => go.scene != null && !go.destroyed && go.transform.parent == null).ToArray();
        }

        public static void SetPointer(Vector2 screenPosition, bool pressed) { Input.Set(screenPosition, pressed); }

        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds * 60); i > 0; i--) Step();
        }

        public static void Step()
        {
            frame++;
            Time.Advance();
            Input.BeginFrame();
            RunPendingStarts();
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && IsLive(b)) Send(b, "Update");
            RunCoroutines();
            RunTimers();
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && IsLive(b)) Send(b, "LateUpdate");
            FlushDestroys();
        }

        // Ends everything that runs, as quitting would, so a new start begins from nothing.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.destroyed) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            timers.Clear();
            activeScene = buildingScene = null;
            frame = 0;
            Time.Reset();
            Input.Set(Vector2.zero, false);
            Input.BeginFrame();
            Random.Reset();
        }

        // ---- scenes ----

        // A single load first ends the scenes already loaded.
        internal static void LoadScene(string name, bool single)
        {
            Action build;
            if (!sceneBuilders.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            if (single)
            {
                foreach (GameObject go in objects.ToArray())
                    if (go.scene != null && go.transform.parent == null && !go.destroyed) DestroyNow(go);
                activeScene = null;
            }
            Scene scene = new Scene();
            if (activeScene == null) activeScene = scene;
            buildingScene = scene;
            try { build(); }
            finally { buildingScene = null; }
            foreach (GameObject go in objects.ToArray())
                if (go.scene == scene && go.activeInHierarchy) Wake(go);
        }

        internal static Scene NewObjectScene() { return cloning ? null : buildingScene ?? activeScene; }

        internal static void MoveToScene(GameObject go, Scene scene)
        {
            go.scene = scene;
            foreach (Transform child in go.transform.children) MoveToScene(child.gameObject, scene);
        }

        // ---- components and messages ----

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour b) behaviours.Add(b);
            GameObject go = c.gameObject;
            if (go.scene != null && buildingScene == null && !cloning && go.activeInHierarchy) Wake(c);
        }

        static void Wake(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Wake(c);
        }

        static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.destroyed) Send(c, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (go.scene == null || buildingScene != null) return;
            foreach (Component c in go.components.ToArray())
            {
                if (nowActive) Wake(c);
                else if (c is Behaviour b && b.enabled && c.awoken) Send(c, "OnDisable");
            }
            if (!nowActive) StopCoroutines(go);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, nowActive);
        }

        static bool IsLive(MonoBehaviour b)
        {
            return !b.destroyed && b.gameObject.scene != null && b.enabled && b.gameObject.activeInHierarchy;
        }

        static void RunPendingStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    if (b.started || !b.awoken || !IsLive(b)) continue;
                    b.started = true;
                    any = true;
                    Send(b, "Start");
                }
            }
        }

        // Calls a message method by name on the most-derived type that declares it; an exception
        // is printed and the frame goes on, as in the engine.
        internal static void Send(Component c, string message)
        {
            if (!(c is MonoBehaviour)) return;
            MethodInfo method = FindMessage(c.GetType(), message);
            if (method == null) return;
            // A Start or other message that returns an IEnumerator is only called here, so its
            // body never runs, whereas Unity runs such a Start as a coroutine.
            try { method.Invoke(c, null); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        static MethodInfo FindMessage(Type type, string message)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, message);
            MethodInfo found;
            if (messages.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            messages[key] = found;
            return found;
        }

        internal static void LogException(Exception e) { Debug.LogError(e.ToString()); }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                c.done = true;
                LogException(e);
                return;
            }
            c.waitingFor = c.routine.Current;
            // Only WaitForSeconds and a Coroutine are really waited on. Anything else yielded,
            // such as null, WaitForEndOfFrame, a nested IEnumerator or a CustomYieldInstruction,
            // resumes on the next frame. Unity instead resumes WaitForEndOfFrame within the same
            // frame, runs a nested IEnumerator to its end and waits on keepWaiting.
            if (c.waitingFor is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
            else c.resumeFrame = frame + 1;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                bool ready;
                if (c.waitingFor is WaitForSeconds) ready = Time.time >= c.resumeTime;
                else if (c.waitingFor is Coroutine other) ready = other.done;
                else ready = frame >= c.resumeFrame;
                if (ready) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == owner && (routine == null || c.routine == routine)) c.done = true;
        }

        static void StopCoroutines(GameObject go)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner.gameObject == go) c.done = true;
        }

        // The other stand-ins answer later through this, on scaled game time.
        internal static void After(float seconds, Action action)
        {
            timers.Add(new KeyValuePair<float, Action>(Time.time + seconds, action));
        }

        static void RunTimers()
        {
            foreach (KeyValuePair<float, Action> timer in timers.ToArray())
            {
                if (Time.time < timer.Key) continue;
                timers.Remove(timer);
                try { timer.Value(); }
                catch (Exception e) { LogException(e); }
            }
        }

        // ---- destroying ----

        internal static void QueueDestroy(Object obj)
        {
            if (!(obj is null) && !destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void FlushDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyNow(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is silently ignored here; Unity refuses it too, but logs
                // an error.
                if (c is Transform) return;
                if (c.awoken && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Send(c, "OnDisable");
                if (c.awoken) Send(c, "OnDestroy");
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour m)
                {
                    behaviours.Remove(m);
                    StopCoroutines(m, null);
                }
            }
            obj.destroyed = true;
        }

        // ---- Instantiate: copies a hierarchy; references into it point into the copy ----

        internal static GameObject CloneHierarchy(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy;
            cloning = true;
            try
            {
                copy = CopyTree(original, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            }
            finally { cloning = false; }
            copy.name = original.name + "(Clone)";
            MoveToScene(copy, activeScene);
            if (copy.activeInHierarchy) WakeTree(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.tag = original.tag;
            copy.SetActive(original.activeSelf);
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components)
                if (!(c is Transform)) map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in original.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform);
            return copy;
        }

        static void WakeTree(GameObject go)
        {
            Wake(go);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) WakeTree(child.gameObject);
        }

        // The engine's own components copy all their state; a script copies its public fields.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A script's private field marked SerializeField is not copied, unlike in
                    // Unity. A public field is copied whatever its type, whereas Unity leaves
                    // fields of types it cannot serialize, such as dictionaries, at their initial
                    // values in the clone.
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || (!engineType && !f.IsPublic)) continue;
                    f.SetValue(to, MapValue(f.GetValue(from), map));
                }
            }
        }

        static object MapValue(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object o) return map.TryGetValue(o, out mapped) ? mapped : o;
            if (value is Events.UnityEvent e) return e.Copy(d => MapValue(d, map));
            if (value is Delegate d && d.Target is Object target && map.TryGetValue(target, out mapped))
                return Delegate.CreateDelegate(d.GetType(), mapped, d.Method);
            // Arrays, lists and other plain objects are passed on as the same reference. The copy
            // therefore shares them with the original, and objects held inside them are not mapped
            // into the copy. Unity instead gives the clone its own serialized arrays and lists.
            return value;
        }
    }
}
