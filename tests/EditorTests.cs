/*
 * Integration tests for the terrain editor scene. They click tile entry buttons, send commands to
 * the mission manager through the Mm prefix, generate terrain, and check built tiles, labels,
 * camera placement, paint and rotated terrain data. Entries are found by their preview tile name,
 * and their buttons are clicked by invoking onClick directly. Built reads the tiles under the
 * single TerrainCreator's created terrain, and Size yields the two lines that set the map size so
 * they can precede further commands.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EditorTests : TestHost
{
    const string Mm = "send MissionManager g_missionManager ";

    /// <summary>
    /// Single throws unless exactly one entry has a preview tile of that name.
    /// </summary>
    static TileButtonResponder Entry(string tile) => EngineLoop.All<TileButtonResponder>().Single(r => r.tile.name == tile);

    // Presses an entry's button (0 frame, 1 add, 2 remove) as the player clicks it.
    static void Press(string tile, int button, int times = 1)
    {
        // Buttons come back in hierarchy order, so the index depends on the entry's child layout.
        // Invoking onClick runs the listeners without any pointer event.
        for (int i = 0; i < times; i++) Entry(tile).GetComponentsInChildren<Button>()[button].onClick.Invoke();
    }

    static TerrainTile[] Built() => EngineLoop.All<TerrainCreator>().Single().CreatedTerrain.GetComponentsInChildren<TerrainTile>();

    static string Size(int x, int z) => $"{Mm}SetTilesScaleX {x}\n{Mm}SetTilesScaleZ {z}\n";

    // J39: entries per preview tile, framing, labels, seeding and generation with the camera spinning over the map.
    [Fact]
    public void EditorFramesSeedsAndGenerates()
    {
        string o = Load("editor", "run 1");
        Assert.DoesNotContain("Exception", o);
        Assert.Contains("Canvas/TilesText: tiles: 10x10z", o);
        Assert.Contains("Canvas/BiomeText: Temperate", o);
        Assert.Contains("Canvas/SkyboxText: Day", o);
        // The second Text under each entry is its label.
        Assert.Equal(new[] { "Plains", "Forest", "Hills", "Fortress" }, EngineLoop.All<TileButtonResponder>().Select(r => r.GetComponentsInChildren<Text>()[1].text));
        Camera cam = EngineLoop.All<g_missionManager>().Single().cam;

        // Adds one Plains seed, sets a 2x2 map, and picks skybox 2 and biome 1, which the labels
        // show as Night and Desert.
        o = Run("click TileEntry(Clone)/Add\n" + Size(2, 2) + Mm + "SetSkybox 2\n" + Mm + "SetBiome 1");
        TerrainTile plains = Entry("Plains").tile;
        Assert.True(plains.gameObject.activeSelf);
        Assert.Equal(plains.camLoc, cam.transform.parent);
        Assert.Contains("TileEntry(Clone)/Count: 1", o);
        Assert.Contains("Canvas/TilesText: tiles: 2x2z", o);
        Assert.Contains("Canvas/SkyboxText: Night", o);
        Assert.Equal("Night", RenderSettings.skybox.name);
        Assert.Contains("Canvas/BiomeText: Desert", o);

        Run(Mm + "GenerateTerrain\nrun 10");
        // A 2x2 map seeded only with Plains is filled with four Plains tiles. Generation hides the
        // preview tile and moves the camera to terrainCamLoc.
        Assert.Equal(4, Built().Count(t => t.name == "Plains(Clone)"));
        Assert.False(plains.gameObject.activeSelf);
        Assert.Equal("terrainCamLoc", cam.transform.parent.name);
        Assert.Equal(new Vector3(25, 25, 25), cam.transform.parent.parent.localPosition);
        // After 10 frames the rig over the map has turned about 2 degrees, which shows it is
        // spinning.
        Assert.InRange(cam.transform.parent.parent.localEulerAngles.y, 1.5f, 2.5f);

        // The quoted path with [2] selects the second entry, Forest, whose preview camera location
        // takes the camera.
        Run("click \"TileEntry(Clone)[2]\"");
        Assert.Equal(Entry("Forest").tile.camLoc, cam.transform.parent);
    }

    [Fact]
    public void SeedCountsStayBetweenZeroAndSingleUseCap()
    {
        Load("editor", "run 1");
        // Three adds on Fortress stop at 1, its single-use cap. Two adds and three removes on
        // Hills stop at 0 rather than going to -1.
        Press("Fortress", 1, 3);
        Press("Hills", 1, 2);
        Press("Hills", 2, 3);
        Assert.Equal(1, Entry("Fortress").seededInt);
        Assert.Equal("0", Entry("Hills").seededText.text);
    }

    [Fact]
    public void LargeTilesGoFirstAndNeverCrossTheMapEdge()
    {
        for (int seed = 0; seed < 6; seed++)
        {
            Load("editor", "run 1\n" + Size(3, 1));
            Random.InitState(seed);
            Press("Hills", 1);
            Press("Forest", 1);
            Press("Fortress", 1);
            Run(Mm + "GenerateTerrain\nrun 1");
            var built = Built();
            // On a 3x1 map with one seed each, every seed from 0 to 5 yields one Forest and one
            // Hills tile and no Fortress, and the Hills tile stays below x 50.
            Assert.Equal(new[] { "Forest(Clone)", "Hills(Clone)" }, built.Select(t => t.name).OrderBy(n => n));
            Assert.True(built.Single(t => t.name == "Hills(Clone)").transform.position.x < 50);
        }
    }

    // J40: R builds the map anew (large tiles first or not); switching or setting the paint repaints terrains and, for the first three, machines.
    [Fact]
    public void CreatorRegeneratesAndRepaints()
    {
        Load("editor", "run 1\n" + Size(2, 2));
        Press("Forest", 1);
        Run(Mm + "GenerateTerrain\nrun 1");
        var first = Built();
        EngineLoop.All<TerrainCreator>().Single().prioritizeLargeTiles = false;
        Run("tap R\nrun 1");
        // Unity's overloaded == reports destroyed objects as null, so this shows R destroyed every
        // earlier tile before building four new ones.
        Assert.All(first, t => Assert.True(t == null));
        Assert.Equal(4, Built().Length);

        Run("send TerrainCreator TerrainCreator SwitchPaintEnviron");
        SplatPrototype[] splats = EngineLoop.All<Terrain>().First().terrainData.splatPrototypes;
        Assert.Equal("Desert Rock", splats[1].texture.name);
        Assert.Equal(new Vector2(15, 15), splats[1].tileSize);
        Assert.All(EngineLoop.All<ColorSchemes>(), c => Assert.Equal("Desert Trim", c.trimcolor[0].sharedMaterial.name));
        // Paint 3 reaches the terrains as Volcanic, but the machines keep Desert, since only the
        // first three paints recolour machines.
        Run("send TerrainCreator TerrainCreator SetPaintEnviron 3");
        Assert.Equal("Volcanic Grass", EngineLoop.All<Terrain>().Last().terrainData.splatPrototypes[0].texture.name);
        Assert.Equal("Desert Base", EngineLoop.All<ColorSchemes>().First().basecolor[0].sharedMaterial.name);
    }

    // J41: Space held moves alpha layer 1 into 2 and back on release; the context menu turns the terrain a quarter.
    [Fact]
    public void SpaceSwapsLayersAndRotateTurnsTerrain()
    {
        Load("editor", "run 1");
        TerrainData d = EngineLoop.All<RotateTerrain>().Single().selectedTerrain.terrainData;
        Run("key Space\nrun 1");
        Assert.Equal(0f, d.alphamaps[1, 3, 1]);
        // While Space is held, the weight at this sample moves from alpha layer 1 to layer 2.
        // Releasing Space moves it back.
        Assert.Equal(1f, d.alphamaps[1, 3, 2]);
        Run("up Space\nrun 1");
        Assert.Equal(1f, d.alphamaps[1, 3, 1]);
        Assert.Equal(0f, d.alphamaps[1, 3, 2]);

        // Clones are taken before rotating, so every comparison below reads values from before the
        // turn.
        var (h, a, det) = ((float[,])d.heights.Clone(), (float[,,])d.alphamaps.Clone(), (int[,])d.detailLayers[0].Clone());
        const string rotate = "menu TerrainA RotateTerrain Rotate Terrain 90 Deg\n";
        Run(rotate);
        // Both height pairs fit cell [r, c] moving to [4 − c, r], a quarter turn of a five-row
        // heightmap. The alpha and detail pairs fit the same turn on four-row grids.
        Assert.Equal(h[0, 0], d.heights[4, 0]);
        Assert.Equal(h[1, 3], d.heights[1, 1]);
        Assert.Equal(a[1, 3, 1], d.alphamaps[0, 1, 1]);
        Assert.Equal(det[0, 3], d.detailLayers[0][0, 0]);
        Vector3 tree = d.treeInstances[0].position;
        Assert.Equal(0.7f, tree.x, 4);
        Assert.Equal(0.8f, tree.z, 4);
        Assert.Equal(0.592f, tree.y, 4);
        Run(rotate + rotate + rotate);
        // Four quarter turns must give back every height, alpha weight and detail count exactly.
        Assert.Equal(h, d.heights);
        Assert.Equal(a, d.alphamaps);
        Assert.Equal(det, d.detailLayers[0]);
    }
}
