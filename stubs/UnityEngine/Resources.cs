// Stand-in for Unity's Resources, not the real thing: loads the "Resources" folder beside the assembly;
// other assets are blank objects named after their file. A prefab is a small XML file:
//   <GameObject name="Root" active="true" position="x y z" rotation="euler x y z" scale="x y z" layer="0">
//     <SomeComponent field="value"/>   (any other element adds the component of that type name)
//     <GameObject name="Child"> ... </GameObject>
//   </GameObject>
// A component's attributes set its fields (or FormerlySerializedAs names, or settable properties): numbers, bools,
// enums by member name, vectors as "x y z", strings; a reference is a '/'-path of object names from the prefab root
// ('.' is the root), giving that object or its component of the field's type; arrays and lists are space-separated;
// "res:PATH" loads another resource. A field left out keeps its default.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new();
        static readonly Dictionary<(string, Type), Object> assets = new();
        static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance;
            var full = Path.Combine(Folder, path);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (!prefabs.TryGetValue(path, out var go))
                {
                    if (!File.Exists(full + ".prefab")) return null;
                    prefabs[path] = go = PrefabLoader.Load(full + ".prefab");
                }
                return type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            if (assets.TryGetValue((path, type), out var asset)) return asset;
            var dir = Path.GetDirectoryName(full);
            var file = Directory.Exists(dir)
                ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").Where(f => !f.EndsWith(".prefab") && !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault()
                : null;
            if (file == null || type.IsAbstract) return null;
            // Any file with this name becomes a new instance of the requested type, whatever its
            // extension, where Unity returns null when the asset is not of that type. Each
            // requested type caches its own object for the same path. When several files match,
            // the first by sorted path wins.
            asset = (Object)Activator.CreateInstance(type, true);
            asset.name = Path.GetFileName(full);
            asset.OnAssetLoaded(file);
            return assets[(path, type)] = asset;
        }
    }

    static class PrefabLoader
    {
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;
        static readonly Dictionary<string, Type> componentTypes = new();

        internal static GameObject Load(string file)
        {
            var xml = XElement.Load(file);
            if (xml.Name.LocalName != "GameObject") throw new InvalidDataException(file + ": the root element must be a GameObject");
            var settings = new List<(Component, XElement)>();
            Engine.assetDepth++;
            try
            {
                var root = Build(xml, null, settings);
                foreach (var (c, e) in settings)
                    foreach (var a in e.Attributes())
                    {
                        try { Set(c, a.Name.LocalName, a.Value, root); }
                        catch (Exception ex) { throw new InvalidDataException($"{file}: <{e.Name.LocalName} {a.Name.LocalName}=\"{a.Value}\">: {ex.Message}", ex); }
                    }
                return root;
            }
            finally { Engine.assetDepth--; }
        }

        static GameObject Build(XElement e, Transform parent, List<(Component, XElement)> settings)
        {
            var go = new GameObject((string)e.Attribute("name") ?? "GameObject");
            var t = go.transform;
            if (parent != null) t.SetParent(parent, false);
            if (e.Attribute("position") is XAttribute p) t.localPosition = (Vector3)Parse(p.Value, typeof(Vector3), null);
            if (e.Attribute("rotation") is XAttribute r) t.localRotation = Quaternion.Euler((Vector3)Parse(r.Value, typeof(Vector3), null));
            if (e.Attribute("scale") is XAttribute s) t.localScale = (Vector3)Parse(s.Value, typeof(Vector3), null);
            if (e.Attribute("active") is XAttribute act) go._activeSelf = bool.Parse(act.Value);
            if (e.Attribute("layer") is XAttribute l) go.layer = int.Parse(l.Value, inv);
            foreach (var child in e.Elements())
            {
                if (child.Name.LocalName == "GameObject") { Build(child, t, settings); continue; }
                var type = ComponentType(child.Name.LocalName);
                var c = type == typeof(Transform) ? t : go.AddComponent(type);
                settings.Add((c, child));
            }
            return go;
        }

        static Type ComponentType(string name)
        {
            lock (componentTypes)
            {
                if (componentTypes.TryGetValue(name, out var t)) return t;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(x => x != null).ToArray(); }
                    t = types.FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract);
                    if (t != null) return componentTypes[name] = t;
                }
                throw new InvalidDataException("no component type named " + name);
            }
        }

        // a field (public or private, also of base classes, or by its FormerlySerializedAs name), else a settable property
        static void Set(Component c, string name, string value, GameObject root)
        {
            // Any field is written, private ones without SerializeField included, and then
            // settable properties. Unity deserializes only public or SerializeField fields and
            // never properties.
            for (var t = c.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var f = t.GetField(name, all) ?? t.GetFields(all).FirstOrDefault(x => x.GetCustomAttributes<FormerlySerializedAsAttribute>().Any(a => a.oldName == name));
                if (f != null) { f.SetValue(c, Parse(value, f.FieldType, root)); return; }
                var p = t.GetProperty(name, all);
                if (p != null && p.CanWrite) { p.SetValue(c, Parse(value, p.PropertyType, root)); return; }
            }
            throw new MissingFieldException(c.GetType().Name + " has no field " + name);
        }

        static object Parse(string s, Type t, GameObject root)
        {
            if (t == typeof(string)) return s;
            if (t.IsEnum) return Enum.Parse(t, string.Join(",", s.Split(new[] { ' ', '|', ',' }, StringSplitOptions.RemoveEmptyEntries)), true);
            if (t == typeof(bool)) return bool.Parse(s);
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(s.Trim(), t, inv);
            if (t == typeof(LayerMask)) return (LayerMask)int.Parse(s, inv);
            var parts = s.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float F(int i) => i < parts.Length ? float.Parse(parts[i], inv) : 0f;
            if (t == typeof(Vector3)) return new Vector3(F(0), F(1), F(2));
            if (t == typeof(Vector2)) return new Vector2(F(0), F(1));
            if (t == typeof(Vector4)) return new Vector4(F(0), F(1), F(2), F(3));
            if (t == typeof(Quaternion)) return Quaternion.Euler(F(0), F(1), F(2));
            if (t == typeof(Color)) return new Color(F(0), F(1), F(2), parts.Length > 3 ? F(3) : 1f);
            if (t.IsArray)
            {
                var a = Array.CreateInstance(t.GetElementType(), parts.Length);
                for (int i = 0; i < parts.Length; i++) a.SetValue(Parse(parts[i], t.GetElementType(), root), i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in parts) l.Add(Parse(x, t.GetGenericArguments()[0], root));
                return l;
            }
            if (typeof(Object).IsAssignableFrom(t) || t.IsInterface)
            {
                if (s.Length == 0) return null;
                if (s.StartsWith("res:")) return Resources.Load(s.Substring(4), t) ?? throw new FileNotFoundException("no resource " + s);
                var go = s == "." ? root : root.transform.Find(s.StartsWith("./") ? s.Substring(2) : s)?.gameObject;
                if (go == null) throw new InvalidDataException("no object at path " + s);
                if (t.IsAssignableFrom(typeof(GameObject))) return go;
                return go.GetComponent(t) ?? throw new InvalidDataException($"{s} has no {t.Name}");
            }
            throw new NotSupportedException("cannot read a " + t.Name);
        }
    }
}
