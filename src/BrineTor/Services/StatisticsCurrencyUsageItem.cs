/*
 * Currency-usage items for statistics reports; land is the only value.
 */
namespace BrineTor.Services
{
    public enum StatisticsCurrencyUsageItem
    {
        land,
    }
}
