/*
 * Tracks grid cells with two Rotorz tile systems: one records which cells are occupied, and the
 * other holds a brush per cell whose name maps to a tile type. Only layer 0 has an occupied
 * matrix, so other layers read as occupied and ignore writes. CanOccupy tests cells against a
 * bitmask of allowed tile types, and the tile type display is hidden whenever the component is
 * enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rotorz.Tile;

namespace EvdaFen.Simulation
{
	public class BasicGridSystem : GridSystem 
	{
		public TileSystem OccupiedMatrix;
		public List<Brush> OccupiedBrushes;

		public TileSystem TileTypeMatrix;
		public List<string> TileTypeNames;

		bool _showTileType = false;

		/// <summary>
		/// Returns OccupiedMatrix for layer 0 only; any other layer gets null, which IsOccupied
		/// treats as blocked and SetOccupied ignores.
		/// </summary>
		public virtual TileSystem GetOccupiedMatrix(int layer)
		{
			if (layer != 0)
			{
				return null;
			}
			else
			{
				return OccupiedMatrix;
			}
		}

		public bool ShowTileType
		{
			get { return _showTileType; }
			set
			{
				if (_showTileType == value)
				{
					return;
				}

				_showTileType = value;
				SetShowTileType(value);
			}
		}

		protected virtual void SetShowTileType(bool value)
		{
			if (TileTypeMatrix != null)
			{
				TileTypeMatrix.gameObject.SetActive(value);
			}
		}

		/// <summary>
		/// A missing layer or an out-of-bounds cell counts as occupied, so nothing can be placed
		/// off the grid; an in-bounds cell is occupied when its tile exists and is not empty.
		/// </summary>
		public override bool IsOccupied(int x, int z, int layer)
		{
			TileSystem matrix = GetOccupiedMatrix(layer);
			if (matrix == null)
			{
				return true;
			}

			if (!matrix.InBounds(x, z))
			{
				return true;
			}

			TileData tile = matrix.GetTile(x, z);
			return tile != null && !tile.Empty;
		}

		public override void SetOccupied(int x, int z, int layer, bool isOccupied, int occupiedType)
		{
			TileSystem matrix = GetOccupiedMatrix(layer);
			if (matrix == null)
			{
				return;
			}

			if (!matrix.InBounds(x, z))
			{
				return;
			}

			// With no brush for occupiedType, a plain TileData is written that stores the type in
			// tilesetIndex and is marked empty when not occupied.
			if (OccupiedBrushes == null || occupiedType >= OccupiedBrushes.Count || OccupiedBrushes[occupiedType] == null)
			{
				matrix.SetTile(x, z, new TileData() { Empty = !isOccupied, tilesetIndex = occupiedType });
			}
			else
			{
				if (isOccupied)
				{
					OccupiedBrushes[occupiedType].Paint(matrix, x, z);
				}
				else
				{
					matrix.EraseTile(x, z);
				}
			}
		}

		public virtual bool CanOccupy(Vector3 position, Vector3 scale, int tileTypeMask)
		{
			IEnumerable<int[]> cells = BreakUpObstacle(position, scale);

			foreach (int[] cell in cells)
			{
				if (!CanOccupy(cell[0], cell[1], tileTypeMask))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// A cell with no type (-1) accepts any mask; otherwise its type's bit must be set, e.g.
		/// type 3 gives 8, and mask 10 (binary 1010) allows it.
		/// </summary>
		public virtual bool CanOccupy (int x, int z, int tileTypeMask)
		{
			int tileType = GetTileType(x, z);
			if (tileType == -1)
			{
				return true;
			}

			int result = 1 << tileType;
			return (result & tileTypeMask) == result;
		}

		protected override void SetShowOccupied(bool value, List<int> occupiedLayersToShow)
		{
			// Walks layers 0 to 15 and toggles only those that have a matrix.
			for (int i = 0; i < 16; ++i)
			{
				TileSystem system = GetOccupiedMatrix(i);
				if (system != null)
				{
					system.gameObject.SetActive(value && occupiedLayersToShow.Contains(i));
				}
			}
		}

		public override void BeginOccupiedBulkEdit()
		{
			if (OccupiedMatrix == null)
			{
				return;
			}

			// These guards stop begin and end calls from nesting or running unbalanced on the tile
			// system.
			if (OccupiedMatrix.BulkEditMode)
			{
				return;
			}

			OccupiedMatrix.BeginBulkEdit();
		}

		public override void EndOccupiedBulkEdit()
		{
			if (OccupiedMatrix == null)
			{
				return;
			}

			if (!OccupiedMatrix.BulkEditMode)
			{
				return;
			}

			OccupiedMatrix.EndBulkEdit();
		}

		public virtual int GetTileType(int x, int z)
		{
			if (TileTypeMatrix == null)
			{
				return -1;
			}

			if (!TileTypeMatrix.InBounds(x, z))
			{
				return -1;
			}

			TileData tile = TileTypeMatrix.GetTile(x, z);
			if (tile == null)
			{
				return -1;
			}

			if (tile.brush == null)
			{
				return -1;
			}

			// The type comes from the name of the brush painted in the cell.
			return TileTypeMask.NameToTileType(tile.brush.name);
		}

		public virtual void SetTileType(int x, int z, int tileType)
		{

		}

		/// <summary>
		/// Null when the shared GridSystem instance is some other subclass.
		/// </summary>
		public static BasicGridSystem Instance
		{
			get { return GridSystem.Instance as BasicGridSystem; }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// toggle off showing tile types!
			SetShowTileType(false);
		}
	}
}
