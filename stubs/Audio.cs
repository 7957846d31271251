// Stands in for the MultiAudioListener asset and UnityEngine's AudioClip and AudioSource (state and a log line, no sound).
using UnityEngine;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) =>
            Debug.Log("audio: " + clip.name + " at " + position);
    }
}

namespace Assets.MultiAudioListener
{
    public class MultiAudioSource : MonoBehaviour
    {
        public AudioClip AudioClip;
        public bool Loop;
        [field: System.NonSerialized] public bool IsPlaying { get; private set; }
        public void Play() => IsPlaying = true;
        public void Stop() => IsPlaying = false;
    }

    public class MainMultiAudioListener : MonoBehaviour { }
}
