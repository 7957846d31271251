/*
 * Marks mission targets and sets turret limits. Awake sets each turret's clampedSubrot to -45.
 * Start adds a MissionObject to each listed object's d_Materiel child and initialises it as
 * destruct or protect.
 */
using Assets.MultiAudioListener;
using UnityEngine;

public class MissionObjectsArray : MonoBehaviour {
    public GameObject[] destructObjects;
    public GameObject[] protectObjects;
    public c_Turret[] turrets;

	private void Start()
	{
        for (int i = 0; i < destructObjects.Length; i++) {
            // Passing true also searches inactive children.
            MissionObject mo = destructObjects[i].GetComponentInChildren<d_Materiel>(true).gameObject.AddComponent<MissionObject>();
            mo.InitAsDestruct();
        }
        for (int i = 0; i < protectObjects.Length; i++) {
            MissionObject mo = protectObjects[i].GetComponentInChildren<d_Materiel>(true).gameObject.AddComponent<MissionObject>();
            mo.InitAsProtect();
        }
	}

    void Awake() {
        for (int i = 0; i < turrets.Length; i++) {
			turrets[i].clampedSubrot = -45f;
        }
    }
}
