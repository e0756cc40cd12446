/*
 * Actions the game defines by name; leave is the only value.
 */
namespace BrineTor.Models
{
	public enum DefinedAction
	{
		leave,
	}
}
