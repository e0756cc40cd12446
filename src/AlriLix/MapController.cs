/*
 * An empty Unity component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace AlriLix{
	public class MapController : MonoBehaviour {
	}
}
