// Stand-in for Unity's engine (objects, game objects, components), not the real thing: written for PipeGame's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int id = Interlocked.Increment(ref lastId);
        string _name;
        internal bool destroyed, pendingDestroy;

        public string name
        {
            get => this is Component c ? c.gameObject?._name : _name;
            set { if (this is Component c) c.gameObject._name = value; else _name = value; }
        }

        public int GetInstanceID() => id;
        public override string ToString() => $"{name} ({GetType().FullName})";
        /// <summary>
        /// Equals is pure reference equality, so a destroyed object's Equals(null) is false here.
        /// In Unity, Equals uses the same destroyed-is-null comparison as ==.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => id;

        /// <summary>Called by Resources.Load for a non-prefab asset with the file it was found in.</summary>
        internal virtual void OnAssetLoaded(string fullFilePath) { }

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.pendingDestroy) return;
            obj.pendingDestroy = true;
            Engine.destroyQueue.Add(obj);
        }

        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, true, null, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, default);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, false, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => FindFirstObjectByType<T>();
        public static T FindFirstObjectByType<T>() where T : Object { foreach (var o in Live(typeof(T), false)) return (T)o; return null; }
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var list = new List<T>();
            foreach (var o in Live(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }

        // live scene objects only (prefab assets are never in these lists)
        static IEnumerable<Object> Live(Type t, bool includeInactive)
        {
            if (t.IsAssignableFrom(typeof(GameObject)))
                foreach (var g in Engine.objects.ToArray())
                    if (!g.destroyed && (includeInactive || g.activeInHierarchy)) yield return g;
            if (t == typeof(GameObject)) yield break;
            foreach (var c in Engine.components.ToArray())
                if (!c.destroyed && t.IsInstanceOfType(c) && (includeInactive || c.gameObject.activeInHierarchy)) yield return c;
        }

        // ---- Instantiate: deep copy of the hierarchy, references inside it pointed at the copies ----

        static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // A non-scene Object is copied with MemberwiseClone, which is shallow. Arrays,
                // Lists and serializable class instances held in its fields stay shared between
                // original and copy. Unity's Instantiate gives the copy its own serialized data.
                var copy = (Object)original.MemberwiseClone();
                copy.id = Interlocked.Increment(ref lastId);
                copy._name = original._name + "(Clone)";
                return copy;
            }
            Engine.BeginDefer();
            try
            {
                var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                var pairs = new List<(Component, Component)>();
                var root = CloneTree(src, null, map, pairs);
                foreach (var (a, b) in pairs) CopyFields(a, b, map);
                root.name = src.name + "(Clone)";
                var t = root.transform;
                if (parent != null) t.SetParent(parent, false);
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation; }
                else if (parent == null || worldPositionStays)
                {
                    if (src.transform.parent != null || parent != null) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
                }
                return original is GameObject ? root : map[original];
            }
            finally { Engine.EndDefer(); }
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { layer = src.layer };
            go._activeSelf = src._activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyLocal(src.transform);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var c in src.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                var n = go.AddComponentInternal(c.GetType(), false);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var child in src.transform.children.ToArray())
                if (!child.destroyed) CloneTree(child.gameObject, go.transform, map, pairs);
            return go;
        }

        static void CopyFields(object a, object b, Dictionary<Object, Object> map, int depth = 0)
        {
            if (a is Behaviour ba) ((Behaviour)b)._enabled = ba._enabled;
            foreach (var f in SerializedFields(a.GetType()))
                if (CopyValue(f.GetValue(a), f.FieldType, map, depth, out var v)) f.SetValue(b, v);
        }

        static bool CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = null;
            switch (v)
            {
                case null:
                    // A null field of a [Serializable] class type stays null in the copy, because
                    // EmptyCollection only makes arrays and Lists. Unity's serializer gives such a
                    // field a new default instance.
                    result = EmptyCollection(declared);
                    return !declared.IsInterface;
                case Object o:
                    result = map.TryGetValue(o, out var m) ? m : o;
                    return true;
                case string or ValueType:
                    result = v;
                    return true;
                case Array arr:
                    var elem = arr.GetType().GetElementType();
                    var na = Array.CreateInstance(elem, arr.Length);
                    for (int i = 0; i < arr.Length; i++) if (CopyValue(arr.GetValue(i), elem, map, depth, out var e)) na.SetValue(e, i);
                    result = na;
                    return true;
                case IList list when IsList(v.GetType()):
                    var targ = v.GetType().GetGenericArguments()[0];
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in list) nl.Add(CopyValue(x, targ, map, depth, out var e) ? e : null);
                    result = nl;
                    return true;
            }
            if (declared.IsInterface || depth > 10 || !IsPlainSerializable(v.GetType())) return false;
            result = NewInstance(v.GetType());
            CopyFields(v, result, map, depth + 1);
            return true;
        }

        internal static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static bool IsPlainSerializable(Type t) => t.IsClass && t.IsDefined(typeof(SerializableAttribute), false)
            && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);

        /// <summary>
        /// Interface-typed fields count as serialized here, unlike Unity, which skips them without
        /// [SerializeReference]. CopyValue copies an Object, string, value, array or List held in
        /// such a field. It leaves null and other values unset.
        /// </summary>
        static bool IsSerializable(Type t) =>
            !t.IsPointer && !t.IsFunctionPointer && (t.IsValueType || t == typeof(string) || t.IsInterface || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType()))
            || (IsList(t) && IsSerializable(t.GetGenericArguments()[0])) || IsPlainSerializable(t));

        static object EmptyCollection(Type t) =>
            t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : IsList(t) ? Activator.CreateInstance(t) : null;

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new();

        /// <summary>Fields Unity would serialize: public or [SerializeField], not static/readonly/const/[NonSerialized].</summary>
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var list)) return list;
                list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(f.FieldType))
                            list.Add(f);
                return fieldCache[type] = list;
            }
        }

        /// <summary>Serialized array and List fields are never null, as in Unity.</summary>
        internal static void FillEmptyCollections(object o)
        {
            foreach (var f in SerializedFields(o.GetType()))
                if (f.GetValue(o) == null && EmptyCollection(f.FieldType) is object e) f.SetValue(o, e);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool _activeSelf = true;
        internal readonly bool isAsset;
        public int layer;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            isAsset = Engine.assetDepth > 0;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (!isAsset) { Engine.objects.Add(this); Engine.components.Add(transform); }
        }

        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent is not Transform p || p.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Engine.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponentInternal(typeof(T), true);
        public Component AddComponent(Type componentType) => AddComponentInternal(componentType, true);

        internal Component AddComponentInternal(Type type, bool addRequired)
        {
            if (addRequired)
                foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var req in new[] { r.m_Type0, r.m_Type1 })
                        if (req != null && GetComponent(req) == null) AddComponentInternal(req, true);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            FillEmptyCollections(c);
            components.Add(c);
            if (!isAsset) { Engine.components.Add(c); Engine.Refresh(c); }
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t && !c.destroyed) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); Collect(l, false, false); return l.ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Collect(l, true, includeInactive); return l.Count > 0 ? l[0] : default; }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Collect(l, true, includeInactive); return l.ToArray(); }
        /// <summary>
        /// Objects that are not active in the hierarchy are searched too. Unity's
        /// GetComponentInParent skips inactive GameObjects unless includeInactive is passed as
        /// true.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<T>() is T found) return found;
            return default;
        }

        internal void Collect<T>(List<T> into, bool children, bool includeInactive)
        {
            // the queried object is always searched; below it, objects not active in the hierarchy are skipped
            foreach (var c in components) if (c is T t && !c.destroyed) into.Add(t);
            if (children)
                foreach (var child in transform.children)
                    if (!child.destroyed && (includeInactive || child.gameObject.activeInHierarchy)) child.gameObject.Collect(into, true, includeInactive);
        }
    }

    public class Component : Object
    {
        internal bool awoken, enabledState, started, pending;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal bool isScene => !gameObject.isAsset;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; Engine.Refresh(this); }
        }
    }

    public class MonoBehaviour : Behaviour { }
}
