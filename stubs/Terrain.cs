// Stands in for UnityEngine's legacy terrain API: Terrain, TerrainData, TreeInstance, SplatPrototype, DetailPrototype.
using System;

namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        public TerrainData terrainData;

        /// <summary>
        /// Does nothing in this stub; Unity's Flush makes pending terrain changes take effect.
        /// </summary>
        public void Flush() { }
    }

    public struct TreeInstance
    {
        public Vector3 position;

        public override string ToString() => position.ToString();
    }

    public class SplatPrototype
    {
        public Texture2D texture;
        public Vector2 tileSize = new Vector2(15, 15);

        public override string ToString() => texture ? texture.name : "null";
    }

    public class DetailPrototype { }

    public class TerrainData : Object
    {
        public Vector3 size;
        public float[,] heights = new float[0, 0];
        public float[,,] alphamaps = new float[0, 0, 0];
        public int[][,] detailLayers = new int[0][,];
        public SplatPrototype[] splatPrototypes = new SplatPrototype[0];
        public DetailPrototype[] detailPrototypes = new DetailPrototype[0];
        public TreeInstance[] treeInstances = new TreeInstance[0];

        public int heightmapWidth => heights.GetLength(1);
        public int heightmapHeight => heights.GetLength(0);
        public int alphamapWidth => alphamaps.GetLength(1);
        public int alphamapHeight => alphamaps.GetLength(0);
        public int detailWidth => detailLayers[0].GetLength(1);
        public int detailHeight => detailLayers[0].GetLength(0);

        // Grids are indexed [y, x] like Unity's.
        static T[,] Get<T>(T[,] grid, int x, int y, int width, int height)
        {
            T[,] part = new T[height, width];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++) part[j, i] = grid[y + j, x + i];
            return part;
        }

        static void Set<T>(T[,] grid, int x, int y, T[,] part)
        {
            for (int j = 0; j < part.GetLength(0); j++)
                for (int i = 0; i < part.GetLength(1); i++) grid[y + j, x + i] = part[j, i];
        }

        public float[,] GetHeights(int xBase, int yBase, int width, int height) => Get(heights, xBase, yBase, width, height);
        public void SetHeights(int xBase, int yBase, float[,] values) => Set(heights, xBase, yBase, values);
        public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer) => Get(detailLayers[layer], xBase, yBase, width, height);
        public void SetDetailLayer(int xBase, int yBase, int layer, int[,] details) => Set(detailLayers[layer], xBase, yBase, details);

        // x and y are normalised (0 to 1) across the heightmap; the result is in world units.
        public float GetInterpolatedHeight(float x, float y)
        {
            float fx = Mathf.Clamp01(x) * (heightmapWidth - 1), fy = Mathf.Clamp01(y) * (heightmapHeight - 1);
            int i = Math.Min((int)fx, heightmapWidth - 2), j = Math.Min((int)fy, heightmapHeight - 2);
            float tx = fx - i, ty = fy - j;
            float low = heights[j, i] + (heights[j, i + 1] - heights[j, i]) * tx;
            float high = heights[j + 1, i] + (heights[j + 1, i + 1] - heights[j + 1, i]) * tx;
            return (low + (high - low) * ty) * size.y;
        }

        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            float[,,] part = new float[height, width, alphamaps.GetLength(2)];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int k = 0; k < part.GetLength(2); k++) part[j, i, k] = alphamaps[y + j, x + i, k];
            return part;
        }

        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            for (int j = 0; j < map.GetLength(0); j++)
                for (int i = 0; i < map.GetLength(1); i++)
                    for (int k = 0; k < map.GetLength(2); k++) alphamaps[y + j, x + i, k] = map[j, i, k];
        }
    }
}
