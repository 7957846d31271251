/*
 * Free-for-all rules: each player's faction is set to its own ddName so no two players are allied,
 * and each respawn uses the next spawn manager spot.
 */
using UnityEngine;

public class r_FreeForAll : GameRules
{

    public override void Setup()
    {
        //set factions
        for (int i = 0; i < gm.playerControllers.Length; i++)
        {
            gm.playerControllers[i].faction = gm.playerControllers[i].ddName;
        }

        gm.SwitchLPC(g_CountOfPlayers.playerCounter.playerCount);
    }

    private void Update()
    {
        
    }


    public override void Respawn(Transform t)
    {
        // With no spawn manager, the transform is set to its own pose and stays where it is.
        var spawnpos = g_GameManager.gm.spawnmanager ? g_GameManager.gm.spawnmanager.GetRandomSpawnSpot() : t;

        t.position = spawnpos.position;
        t.rotation = spawnpos.rotation;
    }


}
