// Stands in for UnityEngine.GameObject: components, active state and the messages it triggers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool kept;
        bool active = true;
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { go = this });
            EngineLoop.objects.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            Refresh();
        }

        public T AddComponent<T>() where T : Component
        {
            // Attributes such as RequireComponent are not read here, so no companion components
            // are added; Unity adds them.
            var c = (T)Activator.CreateInstance(typeof(T), true);
            c.go = this;
            if (c is Transform t) SetTransform(t);
            else components.Add(c);
            c.Refresh();
            return c;
        }

        internal void SetTransform(Transform t)
        {
            var o = transform;
            t.go = this;
            t.localPosition = o.localPosition;
            t.localRotation = o.localRotation;
            t.localScale = o.localScale;
            t.Attach(o.parent);
            foreach (var k in o.kids.ToList()) k.Attach(t);
            o.Attach(null);
            components[0] = t;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            Collect(r, includeInactive);
            return r.ToArray();
        }

        void Collect<T>(List<T> r, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            r.AddRange(components.OfType<T>());
            foreach (var k in transform.kids) k.gameObject.Collect(r, includeInactive);
        }

        internal void Refresh()
        {
            foreach (var c in components.ToArray()) c.Refresh();
            foreach (var k in transform.kids.ToArray()) k.gameObject.Refresh();
        }

        internal void Broadcast(string message, object arg)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToArray()) EngineLoop.Send(c, message, arg);
        }
    }
}
