/*
 * Paints splat textures onto every Terrain under the parent of the TerrainCreator's created
 * terrain, using one selectable set of texture and tile-size pairs. Awake finds the TerrainCreator
 * and paints at once. SwitchTerrainPaint and SetTerrainPaint change the selected set and then
 * repaint every terrain. Separately, Update moves alphamap weight between layers 1 and 2 on the
 * single assigned terrain while Space is held.
 */
using UnityEngine;

#region Terrain Paint Script
public class TerrainTexture : MonoBehaviour {

    #region Variables
    //Array of Terrians to use when using the paint tool.
    public Terrain[] terrainArray;
    //Selected texture in a paint array.
    public int selectedTextureInt;
    [System.Serializable]
    public class TextureAndSize
    {
        public Texture2D texture;
        public int size;
    }

    // Set up array from Editor to hold Texture Names + Arrays
    [System.Serializable]
    public class TextureAndSizeArray
    {
        public string name;
        public TextureAndSize[] array;
    }

    // Create a Terrain Texture with our first visable array. Others are accessible by switching.
    public TextureAndSizeArray[] TerrainTextures;

    TerrainCreator tc;
    TerrainData terrainData;
    #endregion
    #region Unity Has to Have Methods
    void SwitchTerrainTextures()
    {

    }

    // Method To Get Gameobject with the Terrian Paint Tool.
    public void Awake()
    {
        // GetComponentInParent also checks this object; PaintTerrains dereferences tc, so a
        // TerrainCreator must sit on this object or an ancestor.
        this.tc = this.GetComponentInParent<TerrainCreator>();
        this.PaintTerrains();
    }
    #endregion

    public void PaintTerrains()
    {
        // Passing true includes inactive terrains, and the array is rebuilt on every paint.
        this.terrainArray = this.tc.CreatedTerrain.parent.GetComponentsInChildren<Terrain>(true);

        for (int i = 0; i < this.terrainArray.Length; i++)
        {
            this.SetTerrainSplatMap(this.terrainArray[i], this.TerrainTextures[this.selectedTextureInt].array);
        }
    }

    public void SwitchTerrainPaint()
    {
        this.selectedTextureInt += 1;
        // Wraps around: with three sets, index 2 steps to 3, which exceeds 2, so it resets to 0.
        if (this.selectedTextureInt > this.TerrainTextures.Length-1)
        {
            this.selectedTextureInt = 0;
        }

        PaintTerrains();
    }
    public void SetTerrainPaint(int i)
    {
        // The index is stored as given and then used directly by PaintTerrains to pick from
        // TerrainTextures.
        this.selectedTextureInt = i;

        PaintTerrains();
    }

    void SetTerrainSplatMap(Terrain terrain, TextureAndSize[] texturesAndSize)
    {
        TerrainData terrainData = terrain.terrainData;
        // The prototype count is taken from the terrain, so the chosen set needs at least that
        // many entries; any extra entries are ignored.
        SplatPrototype[] tempData = new SplatPrototype[terrainData.splatPrototypes.Length];

        for (int i = 0; i < terrainData.splatPrototypes.Length; i++)
        {
            tempData[i] = new SplatPrototype();
            tempData[i].texture = texturesAndSize[i].texture;
            // Tiles are square, so a size of 20 gives a 20 by 20 tile.
            tempData[i].tileSize = new Vector2(texturesAndSize[i].size, texturesAndSize[i].size);
        }

        terrainData.splatPrototypes = tempData;
    }
    public Terrain terrain;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            UpdateTerrainTexture(this.terrain, 1, 2);
        }

        if (Input.GetKeyUp(KeyCode.Space))
        {
            UpdateTerrainTexture(this.terrain, 2, 1);
        }
    }

    private static void UpdateTerrainTexture(Terrain terrain, int textureNumberFrom, int textureNumberTo)
    {
        TerrainData terrainData = terrain.terrainData;
        // The array covers the whole alphamap, and its third index is the splat layer.
        float[,,] alphas = terrainData.GetAlphamaps(0, 0, terrainData.alphamapWidth, terrainData.alphamapHeight);

        for (int x = 0; x < terrainData.alphamapWidth; x++)
        {
            for (int y = 0; y < terrainData.alphamapHeight; y++)
            {
                // The target layer keeps the larger weight and the source is zeroed, so from 0.7
                // and to 0.2 become 0 and 0.7.
                alphas[x, y, textureNumberTo] = Mathf.Max(alphas[x, y, textureNumberFrom], alphas[x, y, textureNumberTo]);
                alphas[x, y, textureNumberFrom] = 0;
            }
        }

        terrainData.SetAlphamaps(0, 0, alphas);
    }
}
#endregion
