/*
 * Destroys its GameObject destructTimer seconds after each time the component is enabled.
 */
using UnityEngine;

public class DestructTimer : MonoBehaviour {
    public float destructTimer = 5f;

    private void OnEnable()
    {
        Destroy(gameObject, destructTimer);
    }
}
