using System;

namespace BrineTor.Models
{
    /// <summary>
    /// Marker attribute for fields only. It carries no data of its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ResetCacheAttribute : Attribute
    {
        public ResetCacheAttribute()
        {
        }
    }
}
