// Stand-in of the Unity engine's objects (Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour) and of its frame loop (Player, host-facing). Written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 61
    }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Takes effect at once here, unlike Unity, which destroys at the end of the frame; no
        /// OnDisable or OnDestroy message is sent.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                go.transform.parent = null;
                Player.DestroyTree(go);
            }
            else if (obj is Component c && !c.destroyed)
            {
                // Unity refuses to destroy a Transform, but this stub removes it from the list
                // like any other component.
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        // No scene is ever unloaded here: nothing to keep.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Player.objects)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (type.IsInstanceOfType(c))
                        {
                            return c;
                        }
                    }
                }
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Player.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
        }

        // Copies the whole hierarchy; references into it point to the copies.
        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be passed here. Unity also accepts a component, copies its
            // object and returns the copied component. The copy keeps the original name, where
            // Unity appends (Clone).
            var map = new Dictionary<Object, Object>();
            GameObject copy = Player.CloneTree((GameObject)(Object)original, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    Player.CopyFields(from, (Component)pair.Value, map);
                }
            }
            if (copy.activeInHierarchy)
            {
                Player.Activate(copy);
            }
            return (T)(Object)copy;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool active = true;
        public string tag = "Untagged";
        public int layer;
        public HideFlags hideFlags;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Player.objects.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Deactivating sends no OnDisable here, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy)
            {
                Player.Activate(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy)
            {
                Player.Wake(c);
            }
            return c;
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            if (c is MonoBehaviour b)
            {
                Player.behaviours.Add(b);
            }
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>
        /// Unlike Unity's default, components on inactive children are included, and so
        /// GetComponentInChildren can return one of them.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            return transform.Tree().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !(t is null); t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        // Called on the copy after Instantiate has copied the fields.
        internal virtual void OnCloned()
        {
        }
    }

    public class Transform : Component
    {
        [NonSerialized] private Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        // Setting the parent keeps the local values (the host places objects after parenting).
        public Transform parent
        {
            get { return parentTransform; }
            // Unity's setter keeps the world position instead and changes the local values to
            // match.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Vector3 lossyScale
        {
            get { return parent is null ? localScale : Vector3.Scale(parent.lossyScale, localScale); }
        }

        public Quaternion rotation
        {
            get { return parent is null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 position
        {
            get { return parent is null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent is null ? value : parent.InverseTransformPoint(value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = Quaternion.Inverse(rotation) * (point - position);
            Vector3 s = lossyScale;
            return new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
        }

        // This transform and all below it, depth first.
        internal IEnumerable<Transform> Tree()
        {
            yield return this;
            foreach (Transform child in children.ToArray())
            {
                foreach (Transform t in child.Tree())
                {
                    yield return t;
                }
            }
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so setting it sends neither OnEnable nor OnDisable, which Unity's
        /// property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public void Invoke(string methodName, float time)
        {
            Player.invokes.Add(new Player.Pending { target = this, method = methodName, due = Time.time + time });
        }

        public void CancelInvoke(string methodName)
        {
            Player.invokes.RemoveAll(p => p.target == this && p.method == methodName);
        }
    }

    /// <summary>
    /// Host-facing: the engine's frame loop. Step runs one frame of 1/60 s; Reset empties the scene.
    /// </summary>
    public static class Player
    {
        public const float FrameTime = 1f / 60f;

        internal class Pending
        {
            public MonoBehaviour target;
            public string method;
            public float due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// No FixedUpdate message is ever sent. Physics runs once per frame with the frame time,
        /// where Unity steps it on its own fixed interval.
        /// </summary>
        public static void Step()
        {
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            Time.realtimeSinceStartup += FrameTime;
            Time.frameCount++;
            MonoBehaviour[] live = behaviours.ToArray();
            foreach (MonoBehaviour b in live)
            {
                if (Runs(b) && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            Physics.Simulate(FrameTime);
            foreach (MonoBehaviour b in live)
            {
                if (Runs(b) && b.started)
                {
                    Send(b, "Update");
                }
            }
            foreach (Pending p in invokes.Where(p => p.due <= Time.time).ToArray())
            {
                invokes.Remove(p);
                if (!p.target.destroyed)
                {
                    Send(p.target, p.method);
                }
            }
            foreach (MonoBehaviour b in live)
            {
                if (Runs(b) && b.started)
                {
                    Send(b, "LateUpdate");
                }
            }
            Input.EndFrame();
        }

        // Destroys every object and pending invoke, so a fresh scene can be built.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                DestroyTree(go);
            }
            invokes.Clear();
            Physics.contacts.Clear();
            Time.time = 0;
            Time.realtimeSinceStartup = 0;
            Time.frameCount = 0;
            Input.SetMouseButton(false);
            Input.EndFrame();
        }

        private static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
        }

        internal static void DestroyTree(GameObject root)
        {
            foreach (Transform t in root.transform.Tree())
            {
                t.gameObject.destroyed = true;
                objects.Remove(t.gameObject);
                foreach (Component c in t.gameObject.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour b)
                    {
                        behaviours.Remove(b);
                    }
                }
            }
        }

        // Awake (first time) and OnEnable for every component that has just become active.
        internal static void Activate(GameObject root)
        {
            foreach (Transform t in root.transform.Tree())
            {
                if (t.gameObject.activeInHierarchy)
                {
                    foreach (Component c in t.gameObject.components.ToArray())
                    {
                        Wake(c);
                    }
                }
            }
        }

        internal static void Wake(Component c)
        {
            if (c is MonoBehaviour b && !b.destroyed)
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
                if (b.enabled && b.gameObject.activeInHierarchy)
                {
                    Send(b, "OnEnable");
                }
            }
        }

        // Calls the named method on one behaviour, as Unity's messages do; errors are logged.
        internal static void Send(MonoBehaviour b, string name, params object[] args)
        {
            // This lookup needs the exact argument count, so a collision or trigger method
            // declared without its parameter is never called here, though Unity allows that.
            // Exceptions go to standard error, not to Unity's log.
            MethodInfo m = Find(b.GetType(), name, args.Length);
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine("Exception in " + b.GetType().Name + "." + name + ": " + e.InnerException);
            }
        }

        // Sends to every behaviour on the object.
        internal static void SendMessage(GameObject go, string name, object arg)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                Send(b, name, arg);
            }
        }

        private static MethodInfo Find(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            }
            methods[(type, name)] = found;
            return found;
        }

        internal static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name);
            copy.active = original.active;
            copy.tag = original.tag;
            copy.layer = original.layer;
            copy.hideFlags = original.hideFlags;
            map[original] = copy;
            Transform from = original.transform;
            Transform to = copy.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            foreach (Component c in original.components.Skip(1))
            {
                Component made = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(made);
                map[c] = made;
            }
            foreach (Transform child in from.children)
            {
                CloneTree(child.gameObject, map).transform.parent = to;
            }
            return copy;
        }

        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly)
                    {
                        continue;
                    }
                    object value = f.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out Object mapped))
                    {
                        value = mapped;
                    }
                    else if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
                    {
                        Array copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            if (copy.GetValue(i) is Object item && map.TryGetValue(item, out Object itemCopy))
                            {
                                copy.SetValue(itemCopy, i);
                            }
                        }
                        value = copy;
                    }
                    f.SetValue(to, value);
                }
            }
            to.OnCloned();
        }
    }
}
