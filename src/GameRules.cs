/*
 * Base game-rule component whose virtual hooks have empty bodies here; g_GameManager finds it
 * among its children, assigns gm in Awake and calls Setup in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameRules : MonoBehaviour {

    public g_GameManager gm;

    public List<MissionObject> destructObjects = new List<MissionObject>();
    public List<MissionObject> protectObjects = new List<MissionObject>();

    public virtual void Setup()
    {
        
    }

    public virtual void Respawn(Transform t)
    {
        
    }

    public virtual void OnMissionObjectDestruct(MissionObject mo)
    {
        
    }
}
