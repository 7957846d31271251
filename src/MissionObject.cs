/*
 * Registers itself with the game rules as a target to destroy or protect, and reports to the rules
 * whenever it is disabled.
 */
using UnityEngine;

public class MissionObject : MonoBehaviour {

    public enum MissionObjectType{
        destroy, protect
    }

    public MissionObjectType missionobjectType;

    void Start () {
    
    }

    public void InitAsDestruct(){
        missionobjectType = MissionObjectType.destroy;
        g_GameManager.gm.rules.destructObjects.Add(this);
    }

    public void InitAsProtect(){
        missionobjectType = MissionObjectType.protect;
        g_GameManager.gm.rules.protectObjects.Add(this);
    }

    /// <summary>
    /// Any disabling, destruction included, is reported as this object's destruction.
    /// </summary>
    public void OnDisable() {
        g_GameManager.gm.rules.OnMissionObjectDestruct(this);
    }
}
