// Stand-in for Unity UIElements (UI Toolkit): UIDocument, .uxml layouts and a text "renderer". Not the real thing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public class UIDocument : MonoBehaviour
    {
        public VisualTreeAsset visualTreeAsset;
        VisualElement root;

        public VisualElement rootVisualElement =>
            root ??= visualTreeAsset != null ? visualTreeAsset.CloneTree() : new VisualElement();
    }

    /// <summary>A .uxml layout: element local names become element types (any loaded VisualElement subclass,
    /// else VisualElement); attributes name, text, class and style="display: none" are applied.</summary>
    public class VisualTreeAsset : Object
    {
        XElement xml;

        internal override void OnAssetLoaded(string fullFilePath)
        {
            var uxml = System.IO.Path.ChangeExtension(fullFilePath, ".uxml");
            xml = XElement.Load(System.IO.File.Exists(uxml) ? uxml : fullFilePath);
        }

        /// <summary>
        /// Gives a plain VisualElement root, where Unity's CloneTree returns a TemplateContainer.
        /// </summary>
        public VisualElement CloneTree()
        {
            var root = new VisualElement();
            if (xml != null)
            {
                if (LocalName(xml) == "UXML") foreach (var x in xml.Elements()) Build(root, x);
                else Build(root, xml);
            }
            return root;
        }

        static string LocalName(XElement x) => x.Name.LocalName.Split('.').Last();

        static void Build(VisualElement parent, XElement x)
        {
            var local = LocalName(x);
            // Style and Template entries are dropped, so a layout's stylesheets and templates have
            // no effect, unlike Unity, which applies them.
            if (local is "Style" or "Template") return;
            var type = FindType(local);
            var e = type != null ? (VisualElement)Activator.CreateInstance(type) : new VisualElement();
            foreach (var a in x.Attributes())
            {
                var v = a.Value;
                switch (a.Name.LocalName)
                {
                    case "name": e.name = v; break;
                    case "text" when e is TextElement t: t.text = v; break;
                    case "value" when e is TextField f: f.value = v; break;
                    case "class":
                        foreach (var c in v.Split(' ', StringSplitOptions.RemoveEmptyEntries)) e.AddToClassList(c);
                        break;
                    case "style" when v.Replace(" ", "").Contains("display:none"): e.style.display = DisplayStyle.None; break;
                }
            }
            parent.Add(e);
            foreach (var c in x.Elements()) Build(e, c);
        }

        static readonly Dictionary<string, Type> types = new();
        static int assemblyCount;

        static Type FindType(string name)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .OrderBy(a => a == typeof(VisualElement).Assembly ? 0 : 1).ToArray();
            lock (types)
            {
                if (assemblies.Length != assemblyCount) { types.Clear(); assemblyCount = assemblies.Length; }
                if (types.TryGetValue(name, out var found)) return found;
                foreach (var asm in assemblies)
                {
                    Type[] all;
                    try { all = asm.GetTypes(); }
                    catch (System.Reflection.ReflectionTypeLoadException ex) { all = ex.Types; }
                    found = all.FirstOrDefault(t => t != null && t.Name == name && typeof(VisualElement).IsAssignableFrom(t)
                        && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
                    if (found != null) break;
                }
                return types[name] = found;
            }
        }
    }

    /// <summary>The renderer stand-in: the visible tree as text.</summary>
    public static class UIRenderer
    {
        /// <summary>One visible element a line (display None hides it and its subtree), indented two spaces
        /// a level: type name, #name if named, its classes (.name each), and the quoted text of text elements (value of text fields).</summary>
        public static string Dump(VisualElement root)
        {
            var sb = new StringBuilder();
            Write(sb, root, 0);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, VisualElement e, int depth)
        {
            if (e == null || e.style.display.value == DisplayStyle.None) return;
            sb.Append(' ', depth * 2).Append(e.GetType().Name);
            if (!string.IsNullOrEmpty(e.name)) sb.Append(" #").Append(e.name);
            foreach (var c in e.classes) sb.Append(" .").Append(c);
            if (e is TextElement t) sb.Append(" \"").Append(t.text).Append('"');
            if (e is TextField f) sb.Append(" [").Append(f.value).Append(']');
            sb.Append('\n');
            foreach (var c in e.children) Write(sb, c, depth + 1);
        }
    }
}
