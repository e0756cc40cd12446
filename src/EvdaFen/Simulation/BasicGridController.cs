/*
 * Grid placement rules for one object and a bitmask of allowed tile types. BasicGridController
 * asks its BasicGridSystem whether its footprint hits occupied cells or disallowed terrain, and
 * TileTypeMask maps between tile-type indices, names and raw masks.
 */
using UnityEngine;
using RAIN.Core;
using Rotorz.Tile;

namespace EvdaFen.Simulation
{
	public class BasicGridController : GridController 
	{
		/// <summary>
		/// Bitmask where bit n set allows tile type n; zero allows only cells with no known tile
		/// type.
		/// </summary>
		[HideInInspector]
		public int TileTypes = 0;

		public BasicGridSystem GridSystem
		{
			// Yields null when the assigned system is not a BasicGridSystem.
			get { return bcm as BasicGridSystem; }
			set { bcm = value; }
		}

		public override bool CheckIntersect ()
		{
			bool occupiedIntersect = GridSystem.IsOccupied(Position, Scale, GridLayer);
			// CanOccupy over an area is true if any covered cell is allowed, so this flags only
			// footprints with no allowed cell.
			bool tileTypeIntersect = !GridSystem.CanOccupy(Position, Scale, TileTypes);
			IsIntersect =  occupiedIntersect || tileTypeIntersect;

			return IsIntersect;
		}
	}

	public struct TileTypeMask
	{
		int _mask;

		public int value
		{
			get { return _mask; }
			set { _mask = value; }
		}

		public static string TileTypeToName(int tileType)
		{
			return BasicGridSystem.Instance.TileTypeNames[tileType];
		}

		public static int NameToTileType(string name)
		{
			// Yields -1 for a name not in the list.
			return BasicGridSystem.Instance.TileTypeNames.IndexOf(name);
		}

		public static implicit operator int (TileTypeMask mask)
		{
			return mask._mask;
		}

		public static implicit operator TileTypeMask (int intVal)
		{
			TileTypeMask mask;
			mask._mask = intVal;
			return mask;
		}
	}
}
