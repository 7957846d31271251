/*
 * Each physics step, places the moveTarget of every aiB_Move found beneath it at Awake onto
 * terget's position.
 */
using UnityEngine;
using System.Collections.Generic;

public class NanjouReika : MonoBehaviour {

    public Transform terget;
    public List<aiB_Move> movers = new List<aiB_Move>();

	void Awake () {
        movers.AddRange(GetComponentsInChildren<aiB_Move>());
	}
	
	void FixedUpdate () {
        for (int i = 0; i < movers.Count; i++)
        {
            movers[i].moveTarget.position = terget.position;
        }

	}
}
