/*
 * States of a scrolling background: idle, moving left, moving right.
 */
namespace BrineTor.Models
{
	public enum ScrollBackgroundMovementType
	{
		Idle,
		Left,
		Right,
	}
}
