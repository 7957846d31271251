/*
 * Moves this object up and down along its local y between 0 and height, pausing delay seconds at
 * each end before reversing.
 */
using UnityEngine;

public class Elevator : MonoBehaviour {

    public float ascendSpeed = 6;
    public float descendSpeed = 3;

    public float height = 10;

    public float delay = 3;

    public bool goingUp;

    public bool delaying = false;
    public float currDelay = 0;

    private Vector3 nextpos;

    private void FixedUpdate() {

        nextpos = transform.localPosition;

        if (goingUp) {
            // Reaching an end flips direction and starts the pause; position is not clamped, so it
            // can pass the end by up to one step.
            if (nextpos.y >= height) {
                goingUp = false;
                delaying = true;
                currDelay = delay;
            }
        }else {
            if (nextpos.y <= 0) {
                goingUp = true;
                delaying = true;
                currDelay = delay;
            }
        }

        if (delaying) {
            currDelay -= Time.deltaTime;
            if (currDelay <= 0) {
                delaying = false;
            }
        }else {
            // Example: ascendSpeed 6 over a 0.02 step rises 0.12, while descendSpeed 3 falls 0.06.
            transform.Translate(new Vector3(0, (goingUp?ascendSpeed:descendSpeed) * Time.deltaTime * (goingUp?1:-1)));
        }

    }
}
