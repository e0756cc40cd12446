/*
 * Fixed string values for analytics, grouped as source, item and action; buying a character uses
 * the same string as source and action.
 */
namespace BrineTor.Services
{
    public static class AnalyticsConstants
    {
        public static class Source
        {
            public const string BuyCharacter = "buy_character";
        }

        public static class Item
        {
            public const string Character = "character";
        }

        public static class Action
        {
            public const string BuyCharacter = "buy_character";
        }
    }
}
