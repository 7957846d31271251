/*
 * Builds a random tiled terrain on a tilescountX by tilescountZ grid and switches its paint
 * scheme. GenerateEnviron, also run by pressing R, clears CreatedTerrain, rebuilds the grid of
 * TerrainLoc cells row by row, and fills a weighted tile pool from the tbrs responders. It then
 * places tiles at random. A multi-cell tile claims every cell its offsetTiles cover by pointing
 * those cells' terrainTile at one instance. When no pooled tile is left, the remaining open cells
 * get random single tiles. Paint switching passes the chosen texture index on to
 * ColorSchemeSwitcher.
 */
using System.Collections.Generic;
using UnityEngine;

public class TerrainCreator : MonoBehaviour {

	[HideInInspector] public TerrainTexture terrainTexturizer;
	ColorSchemeSwitcher schemeSwitcher;

	public List<TerrainLocsList> terrainLocsList;
	public List<TerrainLoc> openLocs;
	public Transform terrainTiles;
	public List<TerrainTile> terrainTilesList;
	public List<TerrainTile> multiTilesList;
	public List<TerrainTile> singleTilesList;
	public Transform CreatedTerrain;

	public int tilescountX = 10;
	public int tilescountZ = 10;
	
	public float tileslengthX = 25;
	public float tileslengthZ = 25;
	public bool prioritizeLargeTiles;

	public bool advance;
	public List<TerrainLoc> locOptions;

	void Awake() {
		terrainTexturizer = GetComponentInChildren<TerrainTexture>();
		schemeSwitcher = GetComponentInChildren<ColorSchemeSwitcher>(true);
	}
	void OnEnable() {
	}

	public void GenerateEnviron() {
		// Destroy is deferred to the end of the frame, so the old tiles still exist while the new
		// ones are being placed.
		foreach(Transform t in CreatedTerrain) {
			Destroy(t.gameObject);
		}
		ListTerrainLocs();
		ListTerrainTiles();
		IterateLocsAndPlaceTerrains();
	}

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.R)) {
			GenerateEnviron();
		}
	}

	void ListTerrainLocs() { //list seperated by row
		openLocs = new List<TerrainLoc>();
		int i = 0;
		terrainLocsList = new List<TerrainLocsList>();
		for (int z = 0; z < tilescountZ; z++) {
			TerrainLocsList tll = new TerrainLocsList();
			tll.name = "Row" + z;
			terrainLocsList.Add(tll);
			for (int x = 0; x < tilescountX; x++) {
				TerrainLoc loc = new TerrainLoc();
				loc.x = x;
				loc.z = z;
				// num counts from 1 in row-major order, so on a 10-wide grid the cell z=1, x=0 is
				// Tile11.
				i++;
				loc.num = i;
				// Example: with tileslengthX 25, cell x=3 sits at world x 75. position.y stays 0
				// because only x and z are set.
				loc.position.x = x * tileslengthX;
				loc.position.z = z * tileslengthZ;
				loc.name = "Tile" + loc.num + ": z" + loc.z + ", x" + loc.x;
				tll.list.Add(loc);
				openLocs.Add(loc);
			}
		}
	}

	public List<TileButtonResponder> tbrs = new List<TileButtonResponder>();
	void ListTerrainTiles() {
		terrainTilesList = new List<TerrainTile>();
		//Populate this list with the seeded variety of tiles
		for (int i = 0; i < tbrs.Count; i++) {
			// Each responder's tile is added seededInt times, so a tile seeded 3 is three times as
			// likely to be drawn as one seeded 1. The copies are the same reference.
			for (int j = 0; j < tbrs[i].seededInt; j++) {
				terrainTilesList.Add(tbrs[i].tile);
			}
		}
		multiTilesList = new List<TerrainTile>();
		singleTilesList = new List<TerrainTile>();
		// With this flag off, every tile, single-cell ones included, goes into multiTilesList and
		// singleTilesList stays empty, so FillRemainingSingleLocs places nothing.
		if (prioritizeLargeTiles) {
			foreach (TerrainTile tt in terrainTilesList) {
				if (tt.offsetTiles.Count > 0) {
					multiTilesList.Add(tt);
				} else {
					singleTilesList.Add(tt);
				}
			}
		} else {
			multiTilesList.AddRange(terrainTilesList);
		}

	}

	void FillWithSingleTile() {
		foreach(TerrainLocsList tll in terrainLocsList) {
			foreach(TerrainLoc tl in tll.list) {
				TerrainTile tiletile = Instantiate(singleTilesList[0], tl.position, Quaternion.identity, CreatedTerrain).GetComponent<TerrainTile>();
				tiletile.gameObject.SetActive(true);
				Destroy(tiletile.centerLoc.gameObject);
			}
		}
	}

	void IterateLocsAndPlaceTerrains() {
		//for each loc
		for (int iter = 0; iter < tilescountX * tilescountZ + terrainTilesList.Count; iter++) { //finite loops
			if (openLocs.Count == 0) { //if no locs remain, exit loop
				break;
			}
			if (multiTilesList.Count == 0) { //if no offset tiles remain, then just stamp down a unit tile
				FillRemainingSingleLocs();
				break;
			}
			// Duplicated entries make heavily seeded tiles more likely to be drawn.
			TerrainTile tt = multiTilesList[Random.Range(0,multiTilesList.Count)];
			locOptions = new List<TerrainLoc>();
			for (int i = 0; i < openLocs.Count; i++) {
				if (CheckIfTerrainCanFitToLoc(tt,openLocs[i])) {
					locOptions.Add(openLocs[i]);
				}
			}
			if (locOptions.Count == 0) {//if no options are left, delete from tilesList
				// Remove drops only the first matching entry, so a tile seeded several times is
				// discarded one copy per failed pass.
				multiTilesList.Remove(tt);
			} else {
				TerrainLoc tl = locOptions[Random.Range(0,locOptions.Count)];
				FillLocsWithTile(tt, tl);
				// singleUse tiles leave the pool after one placement; the other copies of a seeded
				// tile remain.
				if (tt.singleUse) {
					multiTilesList.Remove(tt);
				}
			}
		}
	}
	void FillRemainingSingleLocs() {
		for(int i = 0; i < openLocs.Count; i++) {
			if (singleTilesList.Count == 0) {return;}
			TerrainLoc loc = openLocs[i];
			TerrainTile tile = Instantiate(singleTilesList[Random.Range(0, singleTilesList.Count)], CreatedTerrain);
			tile.transform.position = loc.position;
			loc.terrainTile = tile;
			Destroy(tile.centerLoc.gameObject);
			tile.gameObject.SetActive(true);
		}
		openLocs.Clear();
	}
	bool CheckIfTerrainCanFitToLoc(TerrainTile tile, TerrainLoc loc) {
		bool ableToFit = true;
		int txloc = loc.x;
		int tzloc = loc.z;
		for (int i = 0; i < tile.offsetTiles.Count; i++) {
			int tx = txloc + tile.offsetTiles[i].offsetX;
			int tz = tzloc + tile.offsetTiles[i].offsetZ;
			// An offset past the last row or column rejects the tile outright. An occupied covered
			// cell also makes it unfit, though the loop finishes first. The base cell is not
			// checked here because callers only pass cells from openLocs.
			if (tz + 1 > terrainLocsList.Count|| tx + 1 > terrainLocsList[tz].list.Count) {
				return false;
			}
			TerrainLoc tl = terrainLocsList[tz].list[tx];
			if (tl.terrainTile != null) {
				ableToFit = false;
			}
		}
		return ableToFit;
	}

	void FillLocsWithTile(TerrainTile tile, TerrainLoc loc) {
		tile = Instantiate(tile, CreatedTerrain);
		tile.transform.position = loc.position;
		//THIS IS THE USABLE TILE, THE OTHERS ARE MERELY COUNTERS
		loc.terrainTile = tile;
		openLocs.Remove(loc);
		int txloc = loc.x;
		int tzloc = loc.z;
		for (int i = 0; i < tile.offsetTiles.Count; i++) {
			int tx = txloc + tile.offsetTiles[i].offsetX;
			int tz = tzloc + tile.offsetTiles[i].offsetZ;
			//OFFSET ACTUAL LOC
			TerrainLoc otherloc = terrainLocsList[tz].list[tx];
			// Covered cells point at the same instance and leave openLocs, so later fit checks and
			// the single-tile fill skip them.
			otherloc.terrainTile = tile;
			openLocs.Remove(otherloc);
		}
		Destroy(tile.centerLoc.gameObject);
		tile.gameObject.SetActive(true);
	}
	public void SwitchPaintEnviron() {
		terrainTexturizer.SwitchTerrainPaint();
		SchemeSwitch();
	}
	public void SetPaintEnviron(int i) {
		terrainTexturizer.SetTerrainPaint(i);
		SchemeSwitch();
	}
	void SchemeSwitch() {
		schemeSwitcher.Init();
		// Only texture indices 0 to 2 set machine colours; higher indices only call Init.
		if (terrainTexturizer.selectedTextureInt < 3) {
			schemeSwitcher.SetMachineColors(terrainTexturizer.selectedTextureInt);
		}
	}
}
/// <summary>
/// One grid cell holding its x, z index, world position, 1-based number and covering tile. The tile
/// stays null while the cell is open.
/// </summary>
[System.Serializable]
public class TerrainLoc {
	public string name;
	public int x;
	public int z;
	public Vector3 position;
	public int num;
	public TerrainTile terrainTile;
}
[System.Serializable]
public class TerrainLocsList {
	public string name;
	public List<TerrainLoc> list = new List<TerrainLoc>();
}
