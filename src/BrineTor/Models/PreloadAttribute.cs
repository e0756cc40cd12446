using System;

namespace BrineTor.Models
{
    /// <summary>
    /// Marker only, with no data. The compiler allows it only on methods and properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class PreloadAttribute : Attribute
    {
        public PreloadAttribute()
        {
        }
    }
}
