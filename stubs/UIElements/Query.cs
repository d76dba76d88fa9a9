// Stand-in for Unity UIElements (UI Toolkit): Q / Query over an element and its descendants. Not the real thing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public struct UQueryBuilder<T> where T : VisualElement
    {
        readonly VisualElement root;
        readonly string name;
        readonly string[] classes;

        internal UQueryBuilder(VisualElement root, string name, string[] classes)
        {
            this.root = root; this.name = name; this.classes = classes;
        }

        IEnumerable<T> Matches()
        {
            var (n, cs) = (name, classes);
            return Walk(root).OfType<T>().Where(e =>
                (n == null || e.name == n) && (cs == null || cs.All(c => c == null || e.ClassListContains(c))));
        }

        static IEnumerable<VisualElement> Walk(VisualElement e)
        {
            if (e == null) yield break;
            yield return e;
            foreach (var c in e.children.ToArray())
                foreach (var d in Walk(c)) yield return d;
        }

        public T First() => Matches().FirstOrDefault();
        public T AtIndex(int index) => index < 0 ? null : Matches().Skip(index).FirstOrDefault();
        public List<T> ToList() => Matches().ToList();
    }

    public static class UQueryExtensions
    {
        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
            => e.Query<T>(name, className).First();

        public static VisualElement Q(this VisualElement e, string name = null, params string[] classes)
            => new UQueryBuilder<VisualElement>(e, name, classes).First();

        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
            => new UQueryBuilder<T>(e, name, className == null ? null : new[] { className });
    }
}
