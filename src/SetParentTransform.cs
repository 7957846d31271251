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
            Transform trans = transform;
            Vector3 zero = Vector3.zero;
            transform.localEulerAngles = zero;
            trans.localPosition = zero;
        }
    }
}
