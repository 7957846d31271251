/*
 * Plain data: OffsetTile holds integer X/Z offsets; TerrainTile holds a single-use flag, two
 * transforms and offsets.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class OffsetTile
{
    public int offsetX;
    public int offsetZ;
}

public class TerrainTile : MonoBehaviour {
    public bool singleUse;
    public Transform centerLoc;
    public Transform camLoc;
    public List<OffsetTile> offsetTiles = new List<OffsetTile>();
}
