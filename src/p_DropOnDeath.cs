/*
 * Spawns pickup prefabs from boons near this object: boons[0] through DropOnDeath, boons[1] on
 * disable when drophealth is set, or a rolled set of one to three pickups. OnDisable spawns
 * nothing during application quit.
 */
using UnityEngine;

public class p_DropOnDeath : MonoBehaviour
{
    public GameObject[] boons;
    public bool logBoonRolls;
    public bool drophealth;
    private bool Quitted;
    private float spread = 1;

    private void RollForBoon()
    {
        string st = "";

        int roll1 = roll();

        // roll returns 1 to 5, so this check always passes. A roll of 1 to 3 gives boons[0] and 4
        // to 5 gives boons[1]. A second pickup follows 3 times in 5, and after that a third
        // follows 2 times in 5.
        if (roll1 <= 5)
        {
            GameObject spawnedboon;

            if (roll1 <= 3)
            {
                spawnedboon = spawnboon(0);
            }
            else
            {
                spawnedboon = spawnboon(1);
            }

            st += " " + spawnedboon;

            if (roll() <= 3)
            {
                st += ", " + spawnboon();

                if (roll() <= 2)
                {
                    st += ", " + spawnboon();
                }
            }
        }

        st = st.Replace("(Clone)", "");
        // Removes Unity's clone and type suffixes so only prefab names are logged.
        st = st.Replace("(UnityEngine.GameObject)", "");
        
        if (logBoonRolls)
            Debug.LogError(st);
    }
    private int roll()
    {
        return UnityEngine.Random.Range(1, 6);
    }

    private Vector3 randomloc()
    {
        return transform.position + new Vector3(UnityEngine.Random.Range(-spread, spread), 0, UnityEngine.Random.Range(-spread, spread));
    }

    private GameObject spawnboon(int i)
    {
        var mod = transform.eulerAngles;
        // The yaw becomes the current yaw times a random integer below 360, so a yaw of 0 stays 0.
        mod.y *= UnityEngine.Random.Range(0, 360);
        return Instantiate(boons[i], randomloc(), Quaternion.Euler(mod));
    }
    private GameObject spawnboon()
    {
        // When fuelusemod is 0, the last entry is left out of random picks.
        int bound = g_GameManager.gm.fuelusemod == 0 ? boons.Length - 1 : boons.Length;

        int rando = UnityEngine.Random.Range(0, bound);
        return spawnboon(rando);
    }

    public void DropOnDeath()
    {
        spawnboon(0);
    }

    public void OnDisable()
    {
        if (!Quitted)
            if (drophealth)
            {
                // Zeroing the rotation first gives the spawned pickup zero yaw.
                transform.eulerAngles = Vector3.zero;
                spawnboon(1);
            }
    }

    void OnApplicationQuit()
    {
        Quitted = true;
    }

}
