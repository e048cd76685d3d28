// Stand-in for the Unity engine: objects, game objects, components, behaviours and coroutines.
// Scene objects get the engine's message calls (see Engine.cs); a prefab runs nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object { return (T)original.Clone(); }
        /// <summary>
        /// Only game objects and textures can be copied in this stub; any other object, including a
        /// component, throws. In Unity, instantiating a component copies its whole game object and
        /// returns the matching component on the copy.
        /// </summary>
        internal virtual Object Clone() { throw new NotSupportedException("Cannot instantiate " + GetType().Name); }

        public static void Destroy(Object obj) { Engine.QueueDestroy(obj); }

        // Scenes are never unloaded here, so every object already outlives a load.
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.scene == null || go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is T t) return t;
            }
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type argument is ignored in this stub, so adding a component never adds the
        /// components it requires. Unity adds any missing required components when the component is
        /// added.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    /// <summary>
    /// Only Cube exists in this stub. Unity's enum also has Sphere, Capsule, Cylinder, Plane and
    /// Quad.
    /// </summary>
    public enum PrimitiveType { Cube }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Engine.Scene scene;
        bool active = true;

        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            transform = Array.IndexOf(componentTypes, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            scene = Engine.NewObjectScene();
            Engine.objects.Add(this);
            foreach (Type t in componentTypes)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == active) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        // The searched object itself always counts; below it, inactive objects only when asked.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            foreach (Component c in t.gameObject.components)
                if (c is T item) found.Add(item);
            foreach (Transform child in t.children)
                if (includeInactive || child.gameObject.activeSelf) Collect(child, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // The cube gets only a renderer and a box collider in this stub. Unity's primitive
            // also has a MeshFilter that holds the cube mesh.
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshRenderer>();
            go.AddComponent<BoxCollider>();
            return go;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.FindAll(go => go.scene != null && !go.destroyed && go.activeInHierarchy && go.tag == tag).ToArray();
        }

        internal override Object Clone() { return Engine.CloneHierarchy(this); }
    }

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (value == enabledValue) return;
                enabledValue = value;
                if (this is MonoBehaviour && awoken && gameObject.activeInHierarchy)
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal object waitingFor;
        internal int resumeFrame;
        internal float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
    }
}
