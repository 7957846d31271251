// Stands in for UnityEngine.Transform, RectTransform and MissingReferenceException: hierarchy and local/world pose (Euler order Z, X, Y).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] Transform p;
        [NonSerialized] internal List<Transform> kids = new List<Transform>();
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        public Transform parent => p;
        public Transform root => p == null ? this : p.root;
        public Transform GetChild(int index) => kids[index];
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

        public void SetParent(Transform parent)
        {
            if (destroyed) throw new MissingReferenceException("The Transform of " + name + " has been destroyed but is still used.");
            Vector3 pos = position, s = lossyScale;
            Quaternion rot = rotation;
            Attach(parent);
            position = pos;
            rotation = rot;
            ls = parent == null ? s : new Vector3(s.x / parent.lossyScale.x, s.y / parent.lossyScale.y, s.z / parent.lossyScale.z);
            // A parent change sends only enable and disable messages; Unity also sends
            // OnTransformParentChanged, which this class never sends.
            gameObject.Refresh();
        }

        internal void Attach(Transform parent)
        {
            p?.kids.Remove(this);
            p = parent;
            p?.kids.Add(this);
        }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation
        {
            get => lr;
            set { float m = MathF.Sqrt(value.x * value.x + value.y * value.y + value.z * value.z + value.w * value.w); lr = new Quaternion(value.x / m, value.y / m, value.z / m, value.w / m); }
        }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 position { get => p == null ? lp : p.TransformPoint(lp); set => lp = p == null ? value : p.InverseTransformPoint(value); }
        public Quaternion rotation { get => p == null ? lr : p.rotation * lr; set => localRotation = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
        public Vector3 lossyScale => p == null ? ls : Vector3.Scale(p.lossyScale, ls);
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 right => rotation * Vector3.right;

        internal Vector3 TransformPoint(Vector3 v)
        {
            v = lp + lr * Vector3.Scale(ls, v);
            return p == null ? v : p.TransformPoint(v);
        }
        internal Vector3 InverseTransformPoint(Vector3 v)
        {
            v = Quaternion.Inverse(lr) * ((p == null ? v : p.InverseTransformPoint(v)) - lp);
            return new Vector3(v.x / ls.x, v.y / ls.y, v.z / ls.z);
        }
        public Vector3 TransformDirection(Vector3 v) => rotation * v;
        public Vector3 InverseTransformDirection(Vector3 v) => Quaternion.Inverse(rotation) * v;
        public Vector3 InverseTransformDirection(float x, float y, float z) => InverseTransformDirection(new Vector3(x, y, z));

        public void Rotate(Vector3 eulers) => localRotation = lr * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Translate(Vector3 v) => position += TransformDirection(v);
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition)
        {
            if (worldPosition != position) rotation = Quaternion.LookRotation(worldPosition - position);
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        internal Vector2 size;

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            // Only the stored size changes; Unity's version works out sizeDelta from the anchors
            // and the parent's rect.
            if (axis == Axis.Horizontal) this.size.x = size; else this.size.y = size;
        }
    }
}
