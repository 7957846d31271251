/*
 * Hands out spawn transforms from either the outskirts set or the center set, which the C key
 * toggles. Indices come from a pool, so no index repeats until all of them have been used.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class g_spawnManager : MonoBehaviour
{
    public List<int> availableInts = new List<int>();

    public bool easyspawnin;
    public Text centerspawnText;
    public Transform[] spawnspots, easyspawnspots;

    public void Setup()
    {
        ShuffleInts();
        centerspawnText.text = easyspawnin ? "Spawn in Center" : "Spawn in Outskirts";
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.C))
        {
            ToggleEasySpawn();
        }   
    }

    void ToggleEasySpawn()
    {
        easyspawnin = !easyspawnin;
        centerspawnText.text = easyspawnin ? "Spawn in Center" : "Spawn in Outskirts";
    }

    Transform ReturnRandomSpawnSpot()
    {
        // Both sets draw from the same pool, which is sized by spawnspots, so easyspawnspots needs
        // at least as many entries.
        return spawnspots[RandomInt()];
    }
    Transform ReturnEasySpawnSpot()
    {
        return easyspawnspots[RandomInt()];
    }
    public Transform GetRandomSpawnSpot()
    {
        if(easyspawnin)
            return ReturnEasySpawnSpot();
        else
        return ReturnRandomSpawnSpot();
    }

    void ShuffleInts()
    {
        // Appends indices 0 to n-1 in order without clearing the pool; the random choice happens
        // in RandomInt.
        for (int i = 0; i < spawnspots.Length; i++)
        {
            availableInts.Add(i);
        }
    }
    int RandomInt()
    {
        // Draws without replacement: with 3 spots, three calls return 0, 1 and 2 in some order,
        // and then the pool refills.
        if (availableInts.Count == 0)
        {
            ShuffleInts();
        }

        int ret = availableInts[Random.Range(0, availableInts.Count)];
        availableInts.Remove(ret);

        return ret;
    }
}
