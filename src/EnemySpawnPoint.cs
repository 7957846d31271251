/*
 * When spawnpoint is false, adds every direct child to spawnOptions on Awake; otherwise the list
 * keeps only what was assigned to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemySpawnPoint : MonoBehaviour {

    public bool spawnpoint = true;

    public List<GameObject> spawnOptions = new List<GameObject>();

    private void Awake() {
        if (!spawnpoint) {
            foreach (Transform t in transform) {
                spawnOptions.Add(t.gameObject);
            }
        }
    }

    private void Start() {
    }
}
