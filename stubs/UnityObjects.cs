// Stand-in for Unity's object model (UnityEngine): objects, the hierarchy of transforms, components,
// active state, the Awake/Update/LateUpdate lifecycle, Instantiate and Destroy, and the lookups the mod
// calls. Engine is the stand-in-only part through which the host steps frames and unloads a world.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None }
    public enum PrimitiveType { Sphere, Cube }

    public class Object
    {
        private string _name = "";
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other && this == other;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>A copy of this object; a GameObject copies its whole tree.</summary>
        internal virtual Object Copy() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original) where T : Object
        {
            // A component is copied alone by a shallow member copy, still pointing at the original
            // GameObject and absent from its components; Unity clones the whole GameObject and
            // returns the copy's matching component.
            if (original is GameObject go) return (T)(Object)Spawn(go, null, null, null, false);
            return (T)original.Copy();
        }
        public static GameObject Instantiate(GameObject original, Transform parent, bool instantiateInWorldSpace)
            => Spawn(original, parent, null, null, instantiateInWorldSpace);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
            => Spawn(original, null, position, rotation, false);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
            => Spawn(original, parent, position, rotation, false);

        private static GameObject Spawn(GameObject original, Transform parent, Vector3? position, Quaternion? rotation, bool stays)
        {
            // The copy keeps the original's name; Unity appends (Clone) to it.
            var clone = (GameObject)original.Copy();
            if (parent != null) clone.transform.SetParent(parent, stays, awake: false);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            Engine.AwakeTree(clone);
            return clone;
        }

        /// <summary>
        /// Destruction happens at once here; Unity's Destroy waits until after the current Update
        /// loop.
        /// </summary>
        public static void Destroy(Object obj) => DestroyImmediate(obj);

        /// <summary>
        /// No OnDisable or OnDestroy is sent, unlike Unity, and a Transform reaching the last
        /// branch is just flagged destroyed, where Unity refuses and logs an error.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                go.transform.Detach();
                go.MarkDestroyed();
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        /// <summary>The root of this object stays when the host unloads a world.</summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            // Unity honours this only for root objects and warns otherwise; the stub keeps the
            // tree of the root above any object passed.
            if (go != null) go.transform.root.gameObject.persistent = true;
        }

        /// <summary>Live components of active scene objects.</summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode mode) where T : Object
            => Engine.Live.Where(g => g.scene.IsValid() && g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset, persistent;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.Live.Add(this);
        }

        public Transform transform { get; }
        public int layer { get; set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public SceneManagement.Scene scene => new SceneManagement.Scene(!destroyed && !transform.root.gameObject.isAsset);

        /// <summary>
        /// Activation runs only Awake; Unity also sends OnEnable on activation and OnDisable on
        /// deactivation, neither of which the stub calls.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value) Engine.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.AwakeOne(mb);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
            => transform.Tree().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
        /// <summary>
        /// Inactive objects are searched too; Unity's GetComponentInParent without includeInactive
        /// skips components on inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = type == PrimitiveType.Sphere ? Mesh.Sphere : Mesh.Cube;
            go.AddComponent<MeshRenderer>().sharedMaterial = Material.Default;
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else go.AddComponent<BoxCollider>();
            return go;
        }

        internal void MarkDestroyed()
        {
            foreach (Transform t in transform.Tree().ToList())
            {
                t.gameObject.destroyed = true;
                foreach (Component c in t.gameObject.components) c.destroyed = true;
                Engine.Live.Remove(t.gameObject);
            }
        }

        /// <summary>Copies the tree: names, layers, active flags, local transforms and each component's fields.</summary>
        internal override Object Copy()
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CopyTree(map);
            // Every instance field is carried over, private unserialized ones included, while
            // Unity copies only serialized fields; here references into the copied tree are
            // remapped, arrays and generic lists get new shells, and other references such as
            // dictionaries stay shared.
            foreach (Component c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(c);
                        if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                        else if (v is Array a) f.SetValue(c, a.Clone());
                        else if (v is IList list && f.FieldType.IsGenericType) f.SetValue(c, Activator.CreateInstance(v.GetType(), list));
                    }
            return clone;
        }

        private GameObject CopyTree(Dictionary<Object, Object> map)
        {
            var go = new GameObject(name) { layer = layer, activeSelf = activeSelf };
            map[this] = go;
            map[transform] = go.transform;
            go.transform.localPosition = transform.localPosition;
            go.transform.localRotation = transform.localRotation;
            go.transform.localScale = transform.localScale;
            foreach (Component c in components.Where(c => !(c is Transform)))
            {
                var copy = (Component)c.Copy();
                if (copy is MonoBehaviour mb) mb.awoken = false;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in transform.children)
                child.gameObject.CopyTree(map).transform.SetParent(go.transform, false, awake: false);
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform parent { get; private set; }
        public Transform root => parent == null ? this : parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parent == null ? inParent : parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = Quaternion.Inverse(localRotation) * ((parent == null ? p : parent.InverseTransformPoint(p)) - localPosition);
            return new Vector3(d.x / localScale.x, d.y / localScale.y, d.z / localScale.z);
        }

        /// <summary>
        /// Only a direct child with exactly this name is found; Unity's Transform.Find also follows
        /// a slash-separated path.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public void SetParent(Transform p, bool worldPositionStays = true) => SetParent(p, worldPositionStays, awake: true);

        internal void SetParent(Transform p, bool worldPositionStays, bool awake)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Detach();
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            if (awake) Engine.AwakeTree(gameObject);
        }

        internal void Detach()
        {
            parent?.children.Remove(this);
            parent = null;
        }

        internal IEnumerable<Transform> Tree() => new[] { this }.Concat(children.ToList().SelectMany(c => c.Tree()));
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// FindObjectsOfTypeAll sees only components of live GameObjects, so GameObject, Mesh, Material
    /// and other non-component types come back empty, unlike Unity.
    /// </summary>
    public static class Resources
    {
        /// <summary>Every live object of the type, prefab assets and inactive objects included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
            => Engine.Live.SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    /// <summary>Stand-in only: the host's hand on the engine loop.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> Live = new List<GameObject>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>A prefab asset: outside the scene, never awake or updated.</summary>
        public static GameObject CreateAsset(GameObject go)
        {
            go.isAsset = true;
            return go;
        }

        /// <summary>One frame of dt seconds: Update on every behaviour of every active scene object, then LateUpdate.</summary>
        public static void Step(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            // Unlike Unity, no Start runs before a behaviour's first Update, and there is no
            // FixedUpdate or coroutine step.
            Call("Update");
            Call("LateUpdate");
        }

        /// <summary>Destroys every scene and asset object that was not kept with DontDestroyOnLoad.</summary>
        public static void UnloadScene()
        {
            foreach (GameObject go in Live.Where(g => g.transform.parent == null && !g.persistent).ToList())
                Object.Destroy(go);
        }

        private static void Call(string method)
        {
            MonoBehaviour[] all = Object.FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None);
            foreach (MonoBehaviour mb in all)
                if (!mb.destroyed && mb.enabled && mb.awoken && mb.gameObject.activeInHierarchy) Find(mb.GetType(), method)?.Invoke(mb, null);
        }

        internal static void AwakeTree(GameObject root)
        {
            if (!root.scene.IsValid() || !root.activeInHierarchy) return;
            foreach (Transform t in root.transform.Tree().Where(t => t.gameObject.activeInHierarchy))
                foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                    AwakeOne(mb);
        }

        internal static void AwakeOne(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed || !mb.gameObject.scene.IsValid() || !mb.gameObject.activeInHierarchy) return;
            mb.awoken = true;
            Find(mb.GetType(), "Awake")?.Invoke(mb, null);
        }

        private static MethodInfo Find(Type type, string method)
        {
            if (Methods.TryGetValue((type, method), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return Methods[(type, method)] = m;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly bool _valid;
        internal Scene(bool valid) { _valid = valid; }
        public bool IsValid() => _valid;
    }
}
