/*
 * Unity component holding a tile group id and an ownership flag, shown in the editor as a yellow
 * wire outline.
 */
using UnityEngine;

namespace AlriLix{
	public class TileGroupController : MonoBehaviour {
		public int TileGroupId;
		public bool Owned;

		void OnDrawGizmos() {
			Gizmos.color = Color.yellow;
			// The zero height makes this a flat 10 by 10 wire square centred on the object.
			Gizmos.DrawWireCube(transform.position,new Vector3(10,0,10));
		}
	}
}
