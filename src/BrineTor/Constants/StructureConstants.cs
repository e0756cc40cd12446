/*
 * One string constant naming the treasure box structure type.
 */
namespace BrineTor.Constants
{
	public static class StructureConstants
	{
		public const string TREASURE_BOX = "treasure_box";
	}
}
