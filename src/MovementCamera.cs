/*
 * Drives an object with four set keys. It turns at 30 degrees per second and moves at 10 units per
 * second along its own forward axis.
 */
using UnityEngine;
using Assets.MultiAudioListener;

public class MovementCamera : MonoBehaviour {
    public KeyCode Left;
    public KeyCode Right;
    public KeyCode Forward;
    public KeyCode Backward;

    void Update()
    {
        // Opposite keys held together cancel out, because each key applies its own change.
        if (Input.GetKey(Left))
        {
            transform.Rotate(0, -30 * Time.deltaTime, 0);
        }
        if (Input.GetKey(Right))
        {
            transform.Rotate(0, 30 * Time.deltaTime, 0);
        }
        if (Input.GetKey(Forward))
        {
            transform.Translate(0, 0, 10 * Time.deltaTime);
        }
        if (Input.GetKey(Backward))
        {
            transform.Translate(0, 0, -10 * Time.deltaTime);
        }
    }
}
