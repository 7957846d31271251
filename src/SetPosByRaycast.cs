/*
 * Casts a ray along this object's forward axis and moves its first child to the hit point, or to
 * the end of the ray when nothing is hit, recording the hit object. The cast runs once per physics
 * step or, with useLateUpdate, once per frame after every Update.
 */
using UnityEngine;

public class SetPosByRaycast : MonoBehaviour {
    public Transform t;
    public GameObject hitObject;
    public float range;
    RaycastHit rayhit;
    public bool useLateUpdate;
    /// <summary>
    /// The default value 1 selects only layer 0, the Default layer.
    /// </summary>
    public LayerMask layerMask = 1;
    public bool drawgizmo = true;

    void Awake() {
        // Awake needs at least one child, because GetChild(0) is the marker that gets moved.
        t = transform.GetChild(0).GetComponent<Transform>();
    }

    void FixedUpdate()    {
        if(!useLateUpdate) {
            CastRay();
        }
    }
    void LateUpdate()
    {
        if (useLateUpdate)
        {
            CastRay();
        }
    }
    void CastRay() {
        if (Physics.Raycast(transform.position, transform.forward, out rayhit, range, layerMask.value)) {            
            t.position = rayhit.point;
            DrawLine(Color.gray);
            hitObject = rayhit.collider.gameObject;
        }
        else {
            // With no hit, the marker sits at full range along forward and hitObject is cleared,
            // so readers never see a stale target.
            t.position = transform.position + transform.forward*range;
            DrawLine(Color.white);
            hitObject = null;
        }
    }
    void DrawLine(Color color) {
        Debug.DrawLine(transform.position,t.position, color);                    
    }
    void OnDrawGizmos() {
        if (drawgizmo && t != null) {
            DrawLine(Color.white);
        }
    }

}
