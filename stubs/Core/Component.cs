// Stands in for UnityEngine.Component, Behaviour, MonoBehaviour and Coroutine: lookups, enabling, coroutines, invokes.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken, live, started;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        internal virtual bool on => true;

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.GetComponent<T>() is T c) return c;
            return default;
        }

        internal void Refresh()
        {
            if (EngineLoop.building || destroyed) return;
            if (!awoken && go.activeInHierarchy) { awoken = true; EngineLoop.Send(this, "Awake", null); }
            bool now = on && go.activeInHierarchy;
            if (now != live) { live = now; EngineLoop.Send(this, now ? "OnEnable" : "OnDisable", null); }
        }
    }

    public class Behaviour : Component
    {
        bool e = true;
        public bool enabled { get => e; set { e = value; Refresh(); } }
        internal override bool on => e;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // As in Unity, the first step runs at once. The loop resumes the coroutine after
            // Update from the next frame on. The returned Coroutine handle carries nothing.
            if (EngineLoop.Step(routine)) EngineLoop.routines.Add((this, routine, EngineLoop.frame));
            return new Coroutine();
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            EngineLoop.invokes.Add(new EngineLoop.Invoke { owner = this, method = methodName, next = Time.time + time, rate = repeatRate });

        public static void print(object message) => Console.WriteLine(message);
    }

    public sealed class Coroutine { }
}
