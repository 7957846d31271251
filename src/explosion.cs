/*
 * Pressing Space plays the attached sound and particle effect together. Both fields must be
 * assigned.
 */
using UnityEngine;
using Assets.MultiAudioListener;

public class Explosion : MonoBehaviour {

	public MultiAudioSource AudioSource = null;
	public ParticleSystem Particles = null;

	// Use this for initialization
	private void Start () {
	}
	
	// Update is called once per frame
	private void Update () {
		if(Input.GetKeyDown(KeyCode.Space))
		{
			AudioSource.Play();
			Particles.Play();
		}
	}
}
