// Stand-in for Unity's Transform, not the real thing: local values are stored, world values follow the parent chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        internal readonly List<Transform> children = new();
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;

        internal Transform() { }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        // Under no parent (or an identity chain) the world values read back exactly what was set.
        public Vector3 position
        {
            get => _parent == null ? lp : _parent.TransformPoint(lp);
            set => lp = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? lr : _parent.rotation * lr;
            set => lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Unity's lossyScale accounts for the parent's rotation and only approximates when that
        /// rotation skews the scale. This stub multiplies the scales axis by axis and ignores
        /// rotation, so the two match only when the chain keeps its axes aligned.
        /// </summary>
        public Vector3 lossyScale => _parent == null ? ls : Vector3.Scale(_parent.lossyScale, ls);

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Vector3 TransformPoint(Vector3 p)
        {
            if (ls.x != 1f || ls.y != 1f || ls.z != 1f) p = Vector3.Scale(ls, p);
            p = lr * p;
            if (lp.x != 0f || lp.y != 0f || lp.z != 0f) p += lp;
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (_parent != null) p = _parent.InverseTransformPoint(p);
            if (lp.x != 0f || lp.y != 0f || lp.z != 0f) p -= lp;
            p = Quaternion.Inverse(lr) * p;
            if (ls.x != 1f || ls.y != 1f || ls.z != 1f) p = new Vector3(Div(p.x, ls.x), Div(p.y, ls.y), Div(p.z, ls.z));
            return p;
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Vector3 InverseTransformVector(Vector3 v) => InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero);

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (!c.destroyed && c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            for (var t = p; t != null; t = t._parent) if (t == this) return;
            Vector3 wp = position, wscale = lossyScale;
            Quaternion wr = rotation;
            Detach();
            if (p != null) { _parent = p; p.children.Add(this); }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                if (p != null && p.lossyScale != Vector3.one || wscale != ls)
                    ls = p == null ? wscale : new Vector3(Div(wscale.x, p.lossyScale.x), Div(wscale.y, p.lossyScale.y), Div(wscale.z, p.lossyScale.z));
            }
            Engine.RefreshTree(gameObject);
        }

        internal void Detach()
        {
            _parent?.children.Remove(this);
            _parent = null;
        }

        internal void CopyLocal(Transform t) { lp = t.lp; lr = t.lr; ls = t.ls; }
    }
}
