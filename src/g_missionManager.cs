/*
 * Runs the mission editor screen. On start it builds one UI entry per preview tile under
 * terrainTileOptions, and each entry frames the camera on its tile and raises or lowers that
 * tile's seed count through a TileButtonResponder. The size, skybox and biome setters pass values
 * to the TerrainCreator and g_terrainManager children and refresh the labels. GenerateTerrain
 * gives the collected responders to the creator, builds the map, then moves the camera over the
 * whole terrain. camRoot is the anchor the camera was last attached to, and it is spun every
 * physics tick.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class g_missionManager : MonoBehaviour
{
    TerrainCreator tc;
    g_terrainManager tm;
    public TerrainTile[] terrainTiles;
    public TerrainTile activeTile;
    public Transform terrainTileOptions;
    public GameObject tilePrefabObj;
    public Transform contentList;
    public Text tilesCountText;
    public Text biomeText;
    public Transform enemyRootSpawn;
    public Transform camRoot;
    public Camera cam;
    public float camSpinRate = 10f;
    public List<TileButtonResponder> tbrs = new List<TileButtonResponder>();
    private void Awake()
    {
        tc = GetComponentInChildren<TerrainCreator>();
        // The search includes inactive children, so the terrain manager is found even while it is
        // disabled.
        tm = GetComponentInChildren<g_terrainManager>(true);

        ColorSchemeSwitcher css = GetComponentInChildren<ColorSchemeSwitcher>(true);
        css.schemeSource = enemyRootSpawn;

        //ui
        tilesCountText.text = ("tiles: " + (tc.tilescountX) + "x" + tc.tilescountZ + "z");
    }

    // Start is called before the first frame update
    void Start()
    {
        //get all tiles in children of terraintileoptions
        terrainTiles = terrainTileOptions.GetComponentsInChildren<TerrainTile>();

        for (int i = 0; i < terrainTiles.Length; i++)
        {
            int j = i;

            //UI
            GameObject newButton = GameObject.Instantiate(tilePrefabObj, contentList) as GameObject;

            // The tile is held in a loop-local variable so each button's delegate captures its own
            // tile and not the last one.
            TerrainTile currentterrainTile = terrainTiles[j];
            var buttons = newButton.GetComponentsInChildren<Button>();

            //camera around requested tile
            for (int o = 0; o < buttons.Length; o++)
            {
                // Every button in the entry, including the seed buttons, also frames the camera on
                // this tile.
                buttons[o].onClick.AddListener(delegate { SetCamOnTerrainTile(currentterrainTile); });
            }

            TileButtonResponder tbr = newButton.AddComponent<TileButtonResponder>();

            // The prefab must have at least three Button components in hierarchy order: index 1
            // adds a seed and index 2 removes one.
            buttons[1].onClick.AddListener(delegate { tbr.AddSeed(true); });
            buttons[2].onClick.AddListener(delegate { tbr.AddSeed(false); });

            tbr.Init(currentterrainTile);
            tbrs.Add(tbr);

            // Preview tiles start hidden; only the tile picked through a button is shown.
            terrainTiles[j].gameObject.SetActive(false);
        }
        // The template is destroyed only after every copy has been instantiated from it.
        Destroy(tilePrefabObj);
        SetSkybox(0);
        biomeText.text = tc.terrainTexturizer.TerrainTextures[tc.terrainTexturizer.selectedTextureInt].name;
    }
    public void SetTilesScaleZ(int scale)
    {
        tc.tilescountZ = scale;
        tilesCountText.text = ("tiles: " + (tc.tilescountX) + "x" + tc.tilescountZ + "z");
    }
    public void SetTilesScaleX(int scale)
    {
        tc.tilescountX = scale;
        tilesCountText.text = ("tiles: " + (tc.tilescountX) + "x" + tc.tilescountZ + "z");
    }
    public void SetSkybox(int i)
    {
        tm.SetSkybox(i);
    }
    public void SetBiome(int i)
    {
        tc.SetPaintEnviron(i);
        biomeText.text = tc.terrainTexturizer.TerrainTextures[tc.terrainTexturizer.selectedTextureInt].name;
    }
    public void GenerateTerrain()
    {
        // The responders carry the per-tile seed counts and are handed over before generation.
        tc.tbrs = tbrs;

        // activeTile must already be set, either in the inspector or by a tile button; it is
        // hidden so it does not overlap the generated map.
        activeTile.gameObject.SetActive(false);
        tc.GenerateEnviron();

        SetCamOnTerrainTotal();
    }
    private void FixedUpdate()
    {
        if (camRoot)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the anchor turns
            // camSpinRate degrees per second about its own up axis.
            camRoot.Rotate(Vector3.up * camSpinRate * Time.deltaTime);
        }
    }
    void SetCamOnTerrainTile(TerrainTile tile)
    {
        camRoot = tile.centerLoc ;
        // Parenting to the tile's camera anchor and zeroing the local pose gives the camera that
        // anchor's exact position and angle, so it orbits as the center spins.
        cam.transform.SetParent(tile.camLoc);
        //set cam to be in the right position for when the terrain change
        cam.transform.localPosition = cam.transform.localEulerAngles = Vector3.zero;
        
        if (activeTile)
            activeTile.gameObject.SetActive(false);
        activeTile = tile;
        activeTile.gameObject.SetActive(true);
    }
    void SetCamOnTerrainTotal()
    {
        // Each call creates two new anchor objects under the created terrain. Example: 4 tiles of
        // length 10 in x and 2 of length 10 in z give 40 by 20, so the center sits at local (20,
        // 15, 10), where the height is (40+20)/4.
        Transform totalTerrainCenterLoc = new GameObject("terrainCenterLoc").transform;
        totalTerrainCenterLoc.transform.SetParent(tc.CreatedTerrain);
        Vector3 relativePos = Vector3.zero;
        float totalLength = tc.tilescountX * tc.tileslengthX;
        float totalDepth = tc.tilescountZ * tc.tileslengthZ;
        relativePos.x = (totalLength / 2f);
        relativePos.z = (totalDepth / 2f);
        relativePos.y = (totalLength + totalDepth) / 4f;
        totalTerrainCenterLoc.localPosition = relativePos;

        Transform totalTerrainCamLoc = new GameObject("terrainCamLoc").transform;
        totalTerrainCamLoc.SetParent(totalTerrainCenterLoc);
        // In that example the camera anchor sits 15 units behind the center, pitched 60 degrees
        // down, so rotating the center orbits the camera around the map.
        Vector3 intentPos = Vector3.back * relativePos.y;
        totalTerrainCamLoc.localPosition = intentPos;
        totalTerrainCamLoc.localEulerAngles = (Vector3.right * 60f);

        camRoot = totalTerrainCenterLoc;
        cam.transform.SetParent(totalTerrainCamLoc);
        cam.transform.localPosition = cam.transform.localEulerAngles = Vector3.zero;
    }
}
/// <summary>
/// Holds one tile's seed count for an editor entry and mirrors it into the entry's count label.
/// </summary>
public class TileButtonResponder : MonoBehaviour
{
    public TerrainTile tile;
    public Text seededText;
    public int seededInt = 0;
    public void Init(TerrainTile t)
    {
        tile = t;
        // Relies on the order of the child Text components: index 1 shows the tile name and index
        // 3 shows the count.
        Text[] texts = gameObject.GetComponentsInChildren<Text>();
        texts[1].text = t.gameObject.name;
        seededText = texts[3];
        seededText.text = seededInt.ToString();
    }
    public void AddSeed(bool add)
    {
        if (add)
        {
            seededInt++;
            // A single-use tile is capped at one seed however often add is pressed.
            if (tile.singleUse)
                seededInt = 1;
        }
        else
        {
            seededInt--;
            if (seededInt < 0)
                seededInt = 0;
        }

        seededText.text = seededInt.ToString();

    }
}
