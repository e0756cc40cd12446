// Stand-in for Rotorz Tile System (not available for this build): a grid of tile data of the size set on the component (no tile objects are painted).
using System.Collections.Generic;
using UnityEngine;

namespace Rotorz.Tile
{
    public class TileSystem : MonoBehaviour
    {
        public int RowCount, ColumnCount;
        readonly Dictionary<long, TileData> tiles = new Dictionary<long, TileData>();

        public bool BulkEditMode { get; private set; }

        public void BeginBulkEdit() { BulkEditMode = true; }
        public void EndBulkEdit() { BulkEditMode = false; }

        public bool InBounds(int row, int column) { return row >= 0 && row < RowCount && column >= 0 && column < ColumnCount; }

        public TileData GetTile(int row, int column)
        {
            return InBounds(row, column) && tiles.TryGetValue(Key(row, column), out var tile) ? tile : null;
        }

        public TileData SetTile(int row, int column, TileData tile)
        {
            if (InBounds(row, column)) tiles[Key(row, column)] = tile;
            return tile;
        }

        public void EraseTile(int row, int column) { tiles.Remove(Key(row, column)); }

        static long Key(int row, int column) { return ((long)row << 32) | (uint)column; }
    }

    public class TileData
    {
        public bool Empty;
        public int tilesetIndex;
        public Brush brush;
        public GameObject gameObject;

        public bool HasGameObject { get { return gameObject != null; } }
    }

    public class Brush : Object
    {
        public TileData Paint(TileSystem system, int row, int column) { return system.SetTile(row, column, new TileData { brush = this }); }
    }
}
