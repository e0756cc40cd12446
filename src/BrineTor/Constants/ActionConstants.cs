/*
 * Seventeen string constants naming action states such as idle, build, repair and adventure. As
 * const fields, their values are compiled into each caller, so a changed value only reaches
 * callers that are rebuilt.
 */
namespace BrineTor.Constants
{
	public static class ActionConstants
	{
		public const string IDLE = "idle";
		public const string STARTED = "started";
		public const string WAIT = "wait";
		public const string EMPTY = "empty";
		public const string LEAVE = "leave";
		public const string ORDER = "order";
		public const string SERVE = "serve";
		public const string SEARCH = "search";
		public const string REPAIR = "repair";
		public const string REMOVE = "remove";
		public const string PREBUILD = "prebuild";
		public const string LOCKED = "locked";
		public const string EVENT = "event";
		public const string COOLDOWN = "cooldown";
		public const string BUILD = "build";
		public const string BROKEN = "broken";
		public const string ADVENTURE = "adventure";
	}
}
