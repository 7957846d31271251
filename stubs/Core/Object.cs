// Stands in for UnityEngine.Object: fake null, deferred Destroy, Instantiate with serialized-field copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string n;
        [NonSerialized] internal bool destroyed;

        public string name
        {
            get => this is Component c ? c.gameObject.n : n;
            set { if (this is Component c) c.gameObject.n = value; else n = value; }
        }

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? (object)a == b : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => this == o as Object;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object o) => Destroy(o, 0);
        public static void Destroy(Object o, float t) => EngineLoop.dying.Add((o, Time.time + t));
        /// <summary>
        /// Marks the topmost ancestor as kept, so calling this on a child keeps its whole
        /// hierarchy; Unity only accepts root objects and logs a warning for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) => Root(o).transform.root.gameObject.kept = true;

        public static T Instantiate<T>(T original) where T : Object
        {
            var t = Root(original).transform;
            return Place(original, null, t.position, t.rotation);
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var t = Root(original).transform;
            return Place(original, parent, t.localPosition, t.localRotation, true);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Place(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Place(original, parent, position, rotation);

        static GameObject Root(Object o) => (o as Component)?.gameObject ?? (GameObject)o;

        static T Place<T>(T original, Transform parent, Vector3 pos, Quaternion rot, bool local = false) where T : Object
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var g = Clone(Root(original), map);
            foreach (var e in map) Copy(e.Key, e.Value, e.Key.GetType(), map);
            g.n += "(Clone)";
            var t = g.transform;
            t.Attach(parent);
            if (local) { t.localPosition = pos; t.localRotation = rot; }
            else { t.position = pos; t.rotation = rot; }
            g.Refresh();
            return (T)map[original];
        }

        static GameObject Clone(GameObject o, Dictionary<Object, Object> map)
        {
            var g = new GameObject();
            if (o.transform is RectTransform) g.SetTransform(new RectTransform());
            map[o] = g;
            map[o.transform] = g.transform;
            foreach (var c in o.components)
                if (!(c is Transform))
                {
                    var k = (Component)Activator.CreateInstance(c.GetType(), true);
                    k.go = g;
                    g.components.Add(k);
                    map[c] = k;
                }
            foreach (var k in o.transform.kids) Clone(k.gameObject, map).transform.Attach(g.transform);
            return g;
        }

        static readonly Assembly stubs = typeof(Object).Assembly;

        static void Copy(object from, object to, Type t, Dictionary<Object, Object> map)
        {
            for (; t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && (t.Assembly == stubs || !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serial(f.FieldType)))
                        f.SetValue(to, Value(f.GetValue(from), map));
        }

        /// <summary>
        /// Arrays of arrays and lists of lists pass this test, so Instantiate copies them; Unity's
        /// serializer does not handle such nested collections.
        /// </summary>
        static bool Serial(Type t) =>
            t.IsArray ? Serial(t.GetElementType()) :
            t.IsGenericType ? t.GetGenericTypeDefinition() == typeof(List<>) && Serial(t.GetGenericArguments()[0]) :
            t.IsPrimitive || t.IsEnum || t == typeof(string) || t.Assembly == stubs || t.IsSubclassOf(typeof(Object)) ||
            t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute));

        static object Value(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
            if (v is Array a)
            {
                var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Value(a.GetValue(i), map), i);
                return r;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var r = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) r.Add(Value(e, map));
                return r;
            }
            var t = v?.GetType();
            if (t == null || t.IsPrimitive || t.IsEnum || v is string || v is Delegate || t.Assembly == typeof(object).Assembly || t.IsValueType && t.Assembly == stubs) return v;
            var n = t.IsValueType ? v : Activator.CreateInstance(t, true);
            Copy(v, n, t, map);
            return n;
        }
    }
}
