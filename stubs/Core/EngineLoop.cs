// Stands in for the Unity player loop: scene loading, frame order, message dispatch by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using XboxCtrlrInput;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal class Invoke { public MonoBehaviour owner; public string method; public float next, rate; }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(Object o, float at)> dying = new List<(Object, float)>();
        internal static List<(MonoBehaviour owner, IEnumerator e, int from)> routines = new List<(MonoBehaviour, IEnumerator, int)>();
        internal static int frame;
        internal static List<Invoke> invokes = new List<Invoke>();
        internal static List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static bool building;
        internal static string active, pending;
        internal static AsyncOperation loading;
        internal static event Action AfterUpdate;
        static float accumulator;
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        public static void RegisterScene(string name, Action build) => scenes.Add((name, build));

        public static void LoadScene(string name)
        {
            // twice: objects spawned by OnDisable/OnDestroy while unloading go too
            for (int i = 0; i < 2; i++) foreach (var g in Roots().Where(g => !g.kept).ToList()) Kill(g);
            active = name;
            building = true;
            scenes.Find(s => s.name == name).build();
            building = false;
            foreach (var g in Roots().ToList()) g.Refresh();
        }

        public static void Frame()
        {
            // Every frame lasts a fixed 0.02 seconds of unscaled time; in Unity, deltaTime follows
            // the real time each frame took.
            Time.unscaledDeltaTime = 0.02f;
            Time.deltaTime = 0.02f * Time.timeScale;
            Time.time += Time.deltaTime;
            frame++;
            Starts();
            for (accumulator += Time.deltaTime; accumulator > Time.fixedDeltaTime - 1e-5f; accumulator -= Time.fixedDeltaTime)
            {
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = 0.02f * Time.timeScale;
            Starts();
            Each("Update");
            // The value a coroutine yields is never read, so every yield waits exactly one frame;
            // Unity honours WaitForSeconds and the other yield instructions.
            foreach (var r in routines.ToList())
                if (r.from == frame) continue;
                else if (!r.owner || !r.owner.gameObject.activeInHierarchy || !Step(r.e)) routines.Remove(r);
            foreach (var i in invokes.ToList())
                if (!i.owner) invokes.Remove(i);
                else if (i.owner.gameObject.activeInHierarchy && Time.time >= i.next) { i.next += i.rate; Send(i.owner, i.method, null); }
            AfterUpdate?.Invoke();
            Each("LateUpdate");
            foreach (var c in All<Camera>().ToList())
                if (c.live) foreach (var m in c.gameObject.components.OfType<MonoBehaviour>().ToList()) if (m.live) Send(m, "OnPreRender", null);
            // OnGUI runs once per frame here; Unity calls it once per GUI event, which is at least
            // twice a frame.
            foreach (var b in All<Behaviour>().ToList()) if (b.live) Send(b, "OnGUI", null);
            for (int i = 0; i < dying.Count; i++)
                if (dying[i].at <= Time.time) { var o = dying[i].o; dying.RemoveAt(i--); Kill(o); }
            objects.RemoveAll(g => g.destroyed);
            if (pending != null) { var n = pending; pending = null; LoadScene(n); }
            loading?.Step();
            Input.EndFrame();
            XCI.EndFrame();
            GUI.EndFrame();
        }

        static void Starts()
        {
            foreach (var b in All<Behaviour>().ToList())
                if (b.live && !b.started) { b.started = true; Send(b, "Start", null); }
        }

        static void Each(string message)
        {
            foreach (var b in All<Behaviour>().ToList()) if (b.live && b.started) Send(b, message, null);
        }

        internal static bool Step(IEnumerator e)
        {
            try { return e.MoveNext(); }
            catch (Exception x) { Console.WriteLine(x); return false; }
        }

        public static IEnumerable<T> All<T>() where T : Component =>
            objects.ToList().Where(g => !g.destroyed).SelectMany(g => g.components.OfType<T>());

        public static IEnumerable<GameObject> Roots() => objects.Where(g => !g.destroyed && g.transform.parent == null);

        internal static void Send(Component c, string message, object arg)
        {
            var key = (c.GetType(), message, arg != null);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = key.Item1; m == null && t != typeof(Component); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == (arg == null ? 0 : 1));
                methods[key] = m;
            }
            try { m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, arg == null ? null : new[] { arg }, null); }
            catch (Exception x) { Console.WriteLine(x); }
        }

        static void Kill(Object o)
        {
            if (!o) return;
            if (o is Component k)
            {
                if (k.live) { k.live = false; Send(k, "OnDisable", null); }
                if (k.awoken) Send(k, "OnDestroy", null);
                k.gameObject.components.Remove(k);
                k.destroyed = true;
                return;
            }
            if (!(o is GameObject g)) { o.destroyed = true; return; }
            var all = g.GetComponentsInChildren<Component>(true);
            foreach (var c in all) if (c.live) { c.live = false; Send(c, "OnDisable", null); }
            foreach (var c in all) if (c.awoken) Send(c, "OnDestroy", null);
            g.transform.Attach(null);
            foreach (var c in all) c.destroyed = c.gameObject.destroyed = true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// The fixed step is always 0.02 seconds and has no setter; Unity's Time.fixedDeltaTime can
        /// be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float timeScale { get; set; } = 1;
        public static float unscaledDeltaTime { get; internal set; }
        internal static float time;
    }
}
