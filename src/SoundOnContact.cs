/*
 * Plays the clip of the attached MultiAudioSource at this object's position when any collider
 * enters its trigger.
 */
using UnityEngine;
using Assets.MultiAudioListener;

public class soundOnContact : MonoBehaviour {

    MultiAudioSource audiosource;

    void Awake()
    {
        audiosource = GetComponent<MultiAudioSource>();
    }

    void OnTriggerEnter(Collider other)
    {
        // PlayClipAtPoint plays the clip at full volume 1 from a new source at this point.
        AudioSource.PlayClipAtPoint(audiosource.AudioClip, transform.position, 1);
    }
    void OnTriggerExit(Collider other)
    {

    }
}
