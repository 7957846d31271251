/*
 * Registers the first instance as the static spawnmanager and logs an error for any later one.
 * Awake also collects every Slider under sliderRoot, and SpawnEnemies has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;
public class g_EnemySpawnManager : MonoBehaviour {

    public static g_EnemySpawnManager spawnmanager;
    public Transform sliderRoot;
    public Slider[] sliders;

    void Awake()
    {
        if (g_EnemySpawnManager.spawnmanager == null)
        {
            g_EnemySpawnManager.spawnmanager = this;
        }
        else
        {
            Debug.LogError("duplicate spawn managers");
        }

        sliders = sliderRoot.GetComponentsInChildren<Slider>();
    }

    public void SpawnEnemies()
    {
    }
}
