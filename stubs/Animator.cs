// Stands in for UnityEngine.Animator: keeps parameters; the scene lists the animation events its missing clips would send.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // An animation event of the missing clip: function is sent to this object time seconds (at speed 1)
        // after parameter takes value (a trigger's value is true).
        public class ClipEvent
        {
            public string parameter;
            public object value;
            public float time;
            public string function;
        }

        public float speed = 1;
        public List<ClipEvent> clipEvents = new List<ClipEvent>();
        [System.NonSerialized] Dictionary<string, object> parameters = new Dictionary<string, object>();

        class Pending
        {
            public Animator animator;
            public ClipEvent clipEvent;
            public float elapsed;
        }

        static readonly List<Pending> pending = new List<Pending>();

        static Animator() => EngineLoop.AfterUpdate += Play;

        static void Play()
        {
            foreach (Pending p in pending.ToArray())
            {
                if (p.animator == null) pending.Remove(p);
                else if (p.animator.enabled && p.animator.gameObject.activeInHierarchy)
                {
                    p.elapsed += Time.deltaTime * p.animator.speed;
                    if (p.elapsed < p.clipEvent.time) continue;
                    pending.Remove(p);
                    p.animator.gameObject.Broadcast(p.clipEvent.function, null);
                }
            }
        }

        public void AddClipEvent(string parameter, object value, float time, string function) =>
            clipEvents.Add(new ClipEvent { parameter = parameter, value = value, time = time, function = function });

        /// <summary>
        /// Any parameter name is accepted and stored here, whereas Unity's Animator logs a warning
        /// for a name its controller does not define.
        /// </summary>
        void Set(string name, object value)
        {
            if (value.Equals(parameters.GetValueOrDefault(name) ?? (value is bool ? false : 0f))) return;
            parameters[name] = value;
            pending.RemoveAll(p => p.animator == this && p.clipEvent.parameter == name);
            foreach (ClipEvent e in clipEvents)
                if (e.parameter == name && value.Equals(e.value)) pending.Add(new Pending { animator = this, clipEvent = e });
        }

        public void SetBool(string name, bool value) => Set(name, value);
        public void SetFloat(string name, float value) => Set(name, value);
        public void SetTrigger(string name)
        {
            parameters.Remove(name);
            Set(name, true);
        }
        public bool GetBool(string name) => parameters.GetValueOrDefault(name) is true;
        public float GetFloat(string name) => parameters.GetValueOrDefault(name) is float f ? f : 0;
    }
}
