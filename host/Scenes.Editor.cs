/*
 * Builds the mission-editor scene, with every piece hung off g_missionManager fields. The canvas
 * holds the tile counter, the biome label and a content list with one TileEntry template. Four
 * preview tiles sit under TerrainTileOptions, and two enemy machines carry a shared plain scheme
 * plus three biome schemes. A TerrainCreator has four texture sets, a deactivated terrain manager
 * and two small terrains whose heights, splat weights and detail counts follow simple grids. The
 * local helpers Tile and Schema are defined and used within BuildEditor alone.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Scene `editor`: the mission editor with its tile previews, entry template, terrain creator and painted terrains.
public static partial class Scenes
{
    static partial void BuildEditor()
    {
        var canvas = Obj("Canvas");
        Add<Canvas>(canvas);
        var mm = Add<g_missionManager>(Obj("MissionManager"));
        // The editor camera starts 50 units up and 50 back.
        mm.cam = Add<Camera>(Obj("EditorCam", null, new Vector3(0, 50, -50)));
        mm.tilesCountText = ALabel("TilesText", canvas.transform);
        mm.biomeText = ALabel("BiomeText", canvas.transform);
        mm.contentList = Obj("ContentList", canvas.transform).transform;

        // Entry template: Buttons entry, Add, Remove; Texts label, name, seeds label, count.
        var entry = Obj("TileEntry", mm.contentList);
        // The entry root itself is the row's button; Add and Remove are separate child buttons.
        Add<Button>(entry);
        ALabel("Label", entry.transform, "Tile");
        ALabel("Name", entry.transform);
        Add<Button>(Obj("Add", entry.transform));
        Add<Button>(Obj("Remove", entry.transform));
        ALabel("SeedsLabel", entry.transform, "Seeds");
        ALabel("Count", entry.transform, "0");
        mm.tilePrefabObj = entry;

        // Preview tiles, 25 units a side; offsets in tiles.
        mm.terrainTileOptions = Obj("TerrainTileOptions", null, new Vector3(0, 0, -200)).transform;
        TerrainTile Tile(string name, bool singleUse, params int[] offsets)
        {
            var t = Add<TerrainTile>(Obj(name, mm.terrainTileOptions));
            t.singleUse = singleUse;
            // (12.5, 0, 12.5) is the middle of a 25-unit tile. camLoc sits 20 up and 20 back of
            // that point and is pitched 45 degrees down, so it looks at the middle.
            t.centerLoc = Obj("centerLoc", t.transform, new Vector3(12.5f, 0, 12.5f)).transform;
            t.camLoc = Obj("camLoc", t.centerLoc, new Vector3(0, 20, -20)).transform;
            t.camLoc.localEulerAngles = new Vector3(45, 0, 0);
            // Offsets are read as x,z pairs. Fortress's 1,0,0,1,1,1 adds tiles at (1,0), (0,1) and
            // (1,1), making a 2 by 2 block. An odd count would read past the end and throw.
            for (int i = 0; i < offsets.Length; i += 2) t.offsetTiles.Add(new OffsetTile { offsetX = offsets[i], offsetZ = offsets[i + 1] });
            return t;
        }
        // Plains starts as the active tile and is single-use free, as are Forest and Hills.
        mm.activeTile = Tile("Plains", false);
        Tile("Forest", false);
        Tile("Hills", false, 1, 0);
        Tile("Fortress", true, 1, 0, 0, 1, 1, 1);

        // Machines painted with the biome: base materials sorted by the context menu, schemes per biome below 3.
        mm.enemyRootSpawn = Obj("EnemyRootSpawn").transform;
        TriColorSchemas Schema(string name, Transform parent) =>
            MScheme(name, parent, Slots.Select(n => new Material { name = name + " " + n }).ToArray());
        var baseScheme = Schema("Plain", null);
        for (int i = 1; i <= 2; i++)
        {
            // The two enemies stand at x = 10 and x = 20 under EnemyRootSpawn.
            var cs = Add<ColorSchemes>(Obj("Enemy" + i, mm.enemyRootSpawn, new Vector3(i * 10, 0, 0)));
            cs.basescheme = baseScheme;
            cs.meshRoot = Obj("Body", cs.transform).transform;
            Material[] mats = { baseScheme.basecolor, baseScheme.trimcolor, baseScheme.jointcolor, baseScheme.armorcolor };
            // One renderer per slot, named after the slot and given the plain scheme's matching
            // material. They are all in place before GetMeshRenderers runs below.
            for (int s = 0; s < 4; s++) Add<MeshRenderer>(Obj(Slots[s], cs.meshRoot)).sharedMaterial = mats[s];
            // The three biome schemes are children of each enemy's ColorSchemes.
            foreach (string n in new[] { "Woodland", "Desert", "Arctic" }) Schema(n, cs.transform);
            cs.GetMeshRenderers();
        }

        var tcObj = Obj("TerrainCreator", mm.transform);
        var tc = Add<TerrainCreator>(tcObj);
        tc.prioritizeLargeTiles = true;
        var tt = Add<TerrainTexture>(tcObj);
        // Four texture sets, each with Grass, Rock and Sand at sizes 10, 15 and 20.
        tt.TerrainTextures = new[] { "Temperate", "Desert", "Arctic", "Volcanic" }.Select(n => new TerrainTexture.TextureAndSizeArray
        {
            name = n,
            array = new[] { "Grass", "Rock", "Sand" }.Select((s, i) => new TerrainTexture.TextureAndSize
                { texture = new Texture2D { name = n + " " + s }, size = 10 + i * 5 }).ToArray()
        }).ToArray();

        // Kept disabled, as the editor has no terrain cycling; the mission manager still reaches it.
        var tmObj = Obj("TerrainManager", tcObj.transform);
        Add<ColorSchemeSwitcher>(tmObj);
        var tm = Add<g_terrainManager>(tmObj);
        tm.skyboxes = new[] { "Day", "Dusk", "Night" }.Select(n => new Material { name = n }).ToArray();
        tm.skyboxText = ALabel("SkyboxText", canvas.transform);
        tmObj.SetActive(false);

        var terrains = Obj("Terrains");
        tc.CreatedTerrain = Obj("CreatedTerrain", terrains.transform).transform;
        foreach (string n in new[] { "TerrainA", "TerrainB" })
        {
            // TerrainA sits at x = -150 and TerrainB at x = 150.
            var t = Add<Terrain>(Obj(n, terrains.transform, new Vector3(n == "TerrainA" ? -150 : 150, 0, 0)));
            var d = t.terrainData = new TerrainData
            {
                name = n, size = new Vector3(100, 20, 100), heights = new float[5, 5], alphamaps = new float[4, 4, 3],
                detailLayers = new[] { new int[4, 4] }, detailPrototypes = new[] { new DetailPrototype() },
                splatPrototypes = new[] { new SplatPrototype(), new SplatPrototype(), new SplatPrototype() },
                treeInstances = new[] { new TreeInstance { position = new Vector3(0.2f, 0.592f, 0.7f) } }
            };
            for (int y = 0; y < 5; y++)
                for (int x = 0; x < 5; x++) d.heights[y, x] = (y * 5 + x) / 25f;
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 4; x++)
                {
                    // The two left columns are fully layer 0 and the two right columns layer 1;
                    // layer 2 stays zero everywhere.
                    d.alphamaps[y, x, x < 2 ? 0 : 1] = 1;
                    // Detail counts run 0 to 15 across the grid in row order.
                    d.detailLayers[0][y, x] = y * 4 + x;
                }
            // ??= keeps the first terrain, so TerrainTexture and RotateTerrain below both use
            // TerrainA.
            tt.terrain ??= t;
        }
        Add<RotateTerrain>(tt.terrain.gameObject).selectedTerrain = tt.terrain;
    }
}
