/*
 * Currency-usage servers for statistics reports; unlock is the only value.
 */
namespace BrineTor.Services
{
    public enum StatisticsCurrencyUsageServer
    {
        unlock,
    }
}
