/*
 * Component with no fields or behaviour beyond an empty constructor.
 */
using UnityEngine;

public class DestroyOnRagdoll : MonoBehaviour {

    public DestroyOnRagdoll() {
    }
}
