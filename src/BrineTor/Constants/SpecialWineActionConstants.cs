/*
 * String action states for special wine: thinking, presentable, and a haggle with its success and
 * fail outcomes.
 */
namespace BrineTor.Constants
{
	public static class SpecialWineActionConstants
	{
		public const string THINKING = "thinking";
		public const string PRESENTABLE = "presentable";
		public const string HAGGLE = "haggle";
		public const string HAGGLE_SUCCESS = "haggle_success";
		public const string HAGGLE_FAIL = "haggle_fail";
	}
}
