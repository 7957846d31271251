/*
 * Reparents the object under parent, in Awake when atStart is false and in Start otherwise. It can
 * also zero the object's local position and rotation.
 */
using UnityEngine;

public class SetParentTransform : MonoBehaviour
{

    public Transform parent;
    public bool resetTransform;
    public bool atStart = true;

    private void Awake()
    {
        if (!atStart)
        {
            ParentSet();
        }
    }

    void Start()
    {
        if (atStart)
        {
            ParentSet();
        }
    }

    void ParentSet()
    {
        transform.SetParent(parent);
        if (resetTransform)
        {
            // Zeroing after SetParent places the object exactly on the new parent's pivot, facing
            // the same way as the parent.
            transform.localEulerAngles = Vector3.zero;
            transform.localPosition = Vector3.zero;
        }
    }
}
