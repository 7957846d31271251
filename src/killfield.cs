/*
 * Instantly kills a player when any collider under that player's root enters this trigger.
 */
using UnityEngine;

public class killField : MonoBehaviour {
    private p_playerController pc;
    void OnTriggerEnter(Collider other)    {
        if ((pc = other.transform.root.GetComponent<p_playerController>()) != null)
        {
            pc.materiel.InstaKill();
        }
               
    }
}
