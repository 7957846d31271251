/*
 * Mission rules: all players share one faction, and the objective text shows for textTimer
 * seconds. Each destroyed mission object is removed from the protect and destruct lists. The
 * status text reports failure once no protect objects remain, or success once no destruct objects
 * remain. There are no respawns.
 */
using UnityEngine;
using UnityEngine.UI;

public class r_Mission : GameRules
{
    public float currtime;
    public string missionObjective = "Do the Thing!";
    public Text gamestatusText;
    public float textTimer = 3f;
    public bool useprotect;
    public bool usedestruct = true;
    public GameObject aftermissionoptionsObject;

    private bool isApplicationQuitting = false;

    private void OnEnable()
    {
        
    }

    public override void OnMissionObjectDestruct(MissionObject mo)
    {
        if (protectObjects.Contains(mo))
        {
            protectObjects.Remove(mo);
        }

        if (destructObjects.Contains(mo))
        {
            destructObjects.Remove(mo);
        }
        
        // Unity calls OnApplicationQuit before it destroys scene objects, so objects torn down on
        // exit still leave the lists but post no result.
        if (isApplicationQuitting)
        {
            return;
        }

        if (gamestatusText == null || aftermissionoptionsObject == null)
        {
            Debug.Log("no gamestatustext or aftermissionoptions text");
        }
        else if (useprotect && protectObjects.Count <= 0)
        {
            // Failure is checked before success, so if both lists empty in the same call the
            // mission reports failure.
            gamestatusText.text = ("Mission Failed");
            gamestatusText.gameObject.SetActive(true);
            aftermissionoptionsObject.SetActive(true);
        }
        else if (usedestruct && destructObjects.Count <= 0)
        {
            gamestatusText.text = ("Mission Complete");
            gamestatusText.gameObject.SetActive(true);
            aftermissionoptionsObject.SetActive(true);
        }
    }

    public override void Respawn(Transform t)
    {
        //no respawns
    }

    public override void Setup()
    {
        //set factions
        for (int i = 0; i < gm.playerControllers.Length; i++)
        {
            gm.playerControllers[i].faction = "Anf Squad";
        }

        gm.SwitchLPC(g_CountOfPlayers.playerCounter.playerCount);

        //ui
        gamestatusText.text = missionObjective;
        gamestatusText.gameObject.SetActive(true);

        currtime = textTimer;
    }
    private void FixedUpdate()
    {
        if (currtime > 0)
        {
            // Once currtime crosses zero it is never reset, so the objective text is hidden
            // exactly once.
            currtime -= Time.deltaTime;

            if (currtime <= 0)
            {
                gamestatusText.gameObject.SetActive(false);
            }
        }
    }

    private void OnApplicationQuit()
    {
        isApplicationQuitting = true;
    }
}
