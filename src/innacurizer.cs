/*
 * Adds aim wobble by replacing this object's local rotation and position with random offsets
 * around zero, at most once every movefreq seconds.
 */
using UnityEngine;

public class innacurizer : MonoBehaviour {
	public float vertacc, horiacc, movehori, movevert, movetimer;
	public float movefreq = 0.2f;
	void FixedUpdate() {
		movetimer -= Time.deltaTime;
		// The values hold between redraws. For example, with movefreq 0.2 and a 0.02 s step, the
		// values are redrawn about every tenth step.
		if (movetimer <=0) {
			movetimer = movefreq;
		}
		else {
			return;
		}

		transform.localEulerAngles =   Vector3.zero + Vector3.right * random(horiacc) +  Vector3.up * random(vertacc);
		transform.localPosition = Vector3.zero + Vector3.right * random(movehori) + Vector3.up *random(movevert);
	}
	/// <summary>
	/// Returns a uniform float between -input and input, so a range of 0 gives no wobble on that
	/// axis.
	/// </summary>
	float random(float input) {
		return Random.Range(-input, input);
	}
}
