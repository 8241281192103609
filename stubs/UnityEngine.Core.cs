// Stand-in for Unity's engine (UnityEngine): objects, components, the hierarchy and their life cycle,
// run on one thread by EngineLoop.Frame, which the host calls once a frame. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        public virtual string name { get => objectName; set => objectName = value; }

        static readonly List<(GameObject obj, float time)> destroyList = new List<(GameObject, float)>();

        /// <summary>
        /// Only GameObjects can be passed here: a component fails the cast, while Unity removes
        /// just that component.
        /// </summary>
        public static void Destroy(Object obj, float t = 0)
        {
            destroyList.Add(((GameObject)obj, Time.time + t));
        }

        internal static void DestroyDue()
        {
            foreach (var d in destroyList.Where(d => d.time <= Time.time).ToList())
            {
                destroyList.Remove(d);
                d.obj.DestroyNow();
            }
        }

        public static void DontDestroyOnLoad(Object obj) => ((GameObject)obj).dontDestroy = true;

        /// <summary>
        /// Only components are gathered, so asking for GameObject gives an empty array here, while
        /// Unity returns the active GameObjects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            var copy = original.Copy(parent);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.Activate();
            return copy;
        }

        // Like Unity's serializer: null serializable fields (lists, arrays, [Serializable] classes) get new instances.
        internal static void Fill(object o)
        {
            foreach (var f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var t = f.FieldType;
                if (f.GetValue(o) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) ||
                    typeof(Object).IsAssignableFrom(t)) continue;
                if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    var v = Activator.CreateInstance(t);
                    Fill(v);
                    f.SetValue(o, v);
                }
            }
        }

        internal object Clone() => MemberwiseClone();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            var o = new T();
            Fill(o);
            return o;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        readonly List<Component> components = new List<Component>();
        internal bool dontDestroy, destroyed;
        internal event Action disabled, destroying;

        public string tag = "Untagged";
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy =>
            !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (c is MonoBehaviour) Fill(c);
            if (activeInHierarchy) c.Activated();
            return c;
        }

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>() =>
            !activeInHierarchy ? new T[0]
                : GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            var was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Changed(!was);
        }

        internal void Changed(bool on)
        {
            foreach (var c in components.ToArray())
                if (on) c.Activated();
                else c.Deactivated();
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.activeSelf) child.gameObject.Changed(on);
            if (!on) disabled?.Invoke();
        }

        internal void Activate()
        {
            if (activeInHierarchy) Changed(true);
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) Changed(false);
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyNow();
            destroyed = true;
            foreach (var c in components.OfType<MonoBehaviour>()) if (c.awoken) c.Call("OnDestroy");
            destroying?.Invoke();
            transform.SetParent(null);
            all.Remove(this);
        }

        // Unity scene loads: every root object not kept by DontDestroyOnLoad goes.
        internal static void DestroyScene()
        {
            foreach (var g in all.Where(g => g.transform.parent == null && !g.dontDestroy).ToList()) g.DestroyNow();
        }

        internal GameObject Copy(Transform parent)
        {
            var children = transform.children.ToArray();
            var copy = new GameObject(name) { tag = tag, activeSelf = false };
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (var c in components.Where(c => c != transform))
            {
                // MemberwiseClone is shallow, so the copy shares lists, arrays and serialized
                // class instances with its original, and references into the copied hierarchy
                // still point at the originals; Unity copies serialized data and remaps those
                // references.
                var cc = (Component)c.Clone();
                cc.gameObject = copy;
                if (cc is Behaviour b) b.awoken = false;
                copy.components.Add(cc);
            }
            foreach (var child in children) child.gameObject.Copy(copy.transform);
            copy.activeSelf = activeSelf;
            return copy;
        }

        public void SendMessage(string methodName, object value)
        {
            // Methods whose parameter count differs are skipped, and a missing receiver is silent
            // here; Unity also calls a parameterless method and by default logs an error when
            // nothing receives the message.
            foreach (var c in components.OfType<MonoBehaviour>()) c.Call(methodName, value);
        }

        /// <summary>
        /// Only exact names match here; Unity's Find also takes a path with slashes.
        /// </summary>
        public static GameObject Find(string name) => all.FirstOrDefault(g => g.activeInHierarchy && g.name == name);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        internal virtual void Activated() { }
        internal virtual void Deactivated() { }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy) Call(value ? "OnEnable" : "OnDisable");
            }
        }

        internal override void Activated()
        {
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
            }
            if (isEnabled && gameObject.activeInHierarchy) Call("OnEnable");
        }

        internal override void Deactivated()
        {
            if (awoken && isEnabled) Call("OnDisable");
        }

        internal void Call(string methodName, params object[] args)
        {
            var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null && m.GetParameters().Length == args.Length)
                m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            // Parent scale is not applied here, unlike Unity, where the parent's scale changes
            // world position.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var (pos, rot, was) = (position, rotation, gameObject.activeInHierarchy);
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            if (was != gameObject.activeInHierarchy) gameObject.Changed(!was);
        }

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
    }

    // The host's frame call: one frame of game time, everything on this thread.
    public static class EngineLoop
    {
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.timeAsDouble += deltaTime;
            Time.frameCount++;
            UniRx.Observable.AdvanceTo(Time.timeAsDouble);
            UniRx.Observable.update.OnNext(Time.frameCount);
            Animator.Tick(deltaTime);
            DG.Tweening.Tween.Tick(deltaTime);
            UniRx.Observable.lateUpdate.OnNext(Time.frameCount);
            Object.DestroyDue();
            SceneManagement.SceneManager.LoadPending();
            Input.keysUp.Clear();
        }
    }

    /// <summary>
    /// FindObjectsOfTypeAll finds only components on GameObjects here; Unity also returns
    /// GameObjects themselves and assets such as materials and scriptable objects.
    /// </summary>
    public static class Resources
    {
        // Also the inactive ones, as in Unity.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            GameObject.all.SelectMany(g => g.GetComponents<T>()).ToArray();
    }
}
