/*
 * Activity ids for statistics reports; land is the only value.
 */
namespace BrineTor.Services
{
    public enum StatisticsActivityActivityId
    {
        land,
    }
}
