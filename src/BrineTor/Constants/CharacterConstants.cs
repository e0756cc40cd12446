/*
 * String names for four character types: worker, guest, unique guest and pet.
 */
namespace BrineTor.Constants
{
	public static class CharacterConstants
	{
		public const string WORKER = "worker";
		public const string GUEST = "guest";
		public const string UNIQUE_GUEST = "unique_guest";
		public const string PET = "pet";
	}
}
