/*
 * Spins the object each frame by rotation, in degrees per second about its local axes.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {

    public Vector3 rotation = new Vector3 (15f, 30f, 45f);
	
	void Update () {
        transform.Rotate(rotation * Time.deltaTime);
    }
}
