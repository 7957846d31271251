/*
 * Launches every rigidbody within 30 units along this object's forward direction as cargo. It then
 * moves itself forward each physics step and deactivates once its world z passes travelrange.
 */
using UnityEngine;
using System.Collections.Generic;

public class moveBomber : MonoBehaviour
{
    public float travelrange = 500;
    public g_GameManager gm;
    public float speed;
    public List<Rigidbody> cargo = new List<Rigidbody>();
    void Start()
    {
        // Every active collider found yields its parent rigidbody. The Contains check gives each
        // body its push only once, even when it has several colliders.
        Collider[] found = Physics.OverlapSphere(transform.position, 30);
        for (int i = 0; i < found.Length; i++)
        {
            if (found[i].gameObject.activeInHierarchy)
            {
                Rigidbody r;
                if((r= found[i].GetComponentInParent<Rigidbody>())!=null && !cargo.Contains(r))
                {
                    cargo.Add(r);
                    r.velocity += speed * transform.forward;
                }
            }
        }
        gm = GetComponentInParent<g_GameManager>();
        // The loop expects at least four spawn spots in the child g_spawnManager and four entries
        // in gm.playerControllers. It parents spot i under the transform of player i's co.
        for (int i = 0; i < 4; i++)
        {
            GetComponentInChildren<g_spawnManager>().spawnspots[i].SetParent(gm.playerControllers[i].co.transform);
        }
        
    }

    void FixedUpdate()
    {
        transform.Translate(Vector3.forward * speed * Time.deltaTime);
        if(transform.position.z>travelrange)
        {
            gameObject.SetActive(false);
        }
    }
}
