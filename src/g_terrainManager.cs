/*
 * Cycles preset terrain objects with Tab+T and skybox materials with Tab+S. Exactly one terrain
 * stays active, and the name labels and machine colors are updated to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class g_terrainManager : MonoBehaviour
{
    ColorSchemeSwitcher schemeSwitcher;

    int setterrain = 0;
    public GameObject[] terrains;
    public Text terrainText;

    int setskybox = 0;
    public Material[] skyboxes;
    public Text skyboxText;

    private void Awake()
    {
        schemeSwitcher = GetComponent<ColorSchemeSwitcher>();
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKey(KeyCode.Tab))
        {
            if(Input.GetKeyDown(KeyCode.T))
            {
                ChangeTerrain();
            }
            if (Input.GetKeyDown(KeyCode.S))
            {
                ChangeSkybox();
            }
        }
    }

    void ChangeTerrain()
    {
        terrains[setterrain].SetActive(false);
        setterrain++;
        // Wraps after the last entry: with three terrains, index 2 advances to 0.
        if (setterrain > terrains.Length-1)
        {
            setterrain = 0;
        }
        terrains[setterrain].SetActive(true);
        terrainText.text = terrains[setterrain].name;
        // Terrain 0 has no color scheme of its own and keeps the previous colors; terrain n uses
        // scheme n-1.
        if(setterrain>0)
        schemeSwitcher.SetMachineColors(setterrain-1);
    }

    public void ChangeSkybox()
    {
        setskybox++;
        if (setskybox > skyboxes.Length - 1)
        {
            setskybox = 0;
        }
        RenderSettings.skybox = skyboxes[setskybox];
        skyboxText.text = skyboxes[setskybox].name;
    }
    public void SetSkybox(int i)
    {
        // Stores the index so a later ChangeSkybox continues from here; i must be a valid index
        // into skyboxes.
        setskybox = i;
        RenderSettings.skybox = skyboxes[setskybox];
        skyboxText.text = skyboxes[setskybox].name;
    }


}
