/*
 * Characters the game refers to by name: Donna and Grandpa.
 */
namespace BrineTor.Models
{
	public enum DefinedCharacter
	{
		Donna,
		Grandpa,
	}
}
