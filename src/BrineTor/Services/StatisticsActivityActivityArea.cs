/*
 * Activity areas for statistics reports; unlock is the only value.
 */
namespace BrineTor.Services
{
    public enum StatisticsActivityActivityArea
    {
        unlock,
    }
}
