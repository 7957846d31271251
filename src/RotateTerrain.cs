/*
 * Editor context-menu tool that rotates a terrain's heights, splat maps, trees and detail layers
 * ninety degrees in place. Each grid is read whole, copied into a new array with source [i, j]
 * moved to [(size − 1) − j, i], then written back. Grids are indexed [z, x] and tree positions are
 * normalised, so the same turn maps a tree's (x, z) to (z, 1 − x), and their heights are resampled
 * from the already rotated heightmap.
 */
using UnityEngine;

public class RotateTerrain : MonoBehaviour {

    public Terrain selectedTerrain;

    public RotateTerrain() {
    }

    [ContextMenu("Rotate Terrain 90 Deg")]
    public void rotate() {
        int i, j;

        TerrainData tData = selectedTerrain.terrainData;
        float[,] heightData = tData.GetHeights(0, 0, tData.heightmapWidth, tData.heightmapHeight);
        float[,] rotHeightData = new float[heightData.GetLength(0), heightData.GetLength(1)];
        for (j = 0; j < tData.heightmapHeight; j++) {
            for (i = 0; i < tData.heightmapWidth; i++) {
                // The index swap needs a square grid; for a 513 grid, [0, 0] moves to [512, 0].
                rotHeightData[(tData.heightmapHeight - 1) - j, i] = heightData[i, j];
            }
        }
        tData.SetHeights(0, 0, rotHeightData);

        selectedTerrain.Flush();

        float[,,] splatData = tData.GetAlphamaps(0, 0, tData.alphamapWidth, tData.alphamapHeight);
        float[,,] rotSplatData = new float[splatData.GetLength(0), splatData.GetLength(1), splatData.GetLength(2)];
        for (j = 0; j < tData.alphamapHeight; j++) {
            for (i = 0; i < tData.alphamapWidth; i++) {
                for (int k = 0; k < tData.splatPrototypes.Length; k++) {
                    rotSplatData[(tData.alphamapHeight -1) -j, i, k] = splatData[i, j, k];
                }
            }
        }
        tData.SetAlphamaps(0, 0, rotSplatData);

        Vector3 terrSize = tData.size;

        TreeInstance[] treeInstances = tData.treeInstances;
        for (i = 0; i < treeInstances.Length; i++) {
            // Example: a tree at x 0.2, z 0.7 moves to x 0.7, z 0.8.
            treeInstances[i].position = new Vector3(treeInstances[i].position.z, 0, 1 - treeInstances[i].position.x);
            // GetInterpolatedHeight gives a world height, so dividing by size.y returns the
            // normalised 0 to 1 value tree positions use.
            treeInstances[i].position.y = tData.GetInterpolatedHeight(treeInstances[i].position.x, treeInstances[i].position.z) / terrSize.y;
        }
        tData.treeInstances = treeInstances;

        // Counts detail prototypes; each detail layer is rotated on its own.
        int detailLayerCount = tData.detailPrototypes.Length;
        for (int k = 0; k < detailLayerCount; k++) {
            int[,] detailData = tData.GetDetailLayer(0, 0, tData.detailWidth, tData.detailHeight, k);
            int[,] rotDetailData = new int[detailData.GetLength(0), detailData.GetLength(1)];
            for (j = 0; j < tData.detailHeight; j++) {
                for (i = 0; i < tData.detailWidth; i++) {
                    rotDetailData[(tData.detailHeight - 1) - j, i] = detailData[i, j];
                }
            }
            tData.SetDetailLayer(0, 0, k, rotDetailData);
        }

    }
}
