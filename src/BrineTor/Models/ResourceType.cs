/*
 * Kinds of resource; coin is the only value declared.
 */
namespace BrineTor.Models
{
	public enum ResourceType
	{
		coin,
	}
}
