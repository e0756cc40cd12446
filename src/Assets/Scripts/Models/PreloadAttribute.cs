using System;

namespace BrineTor.Models
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PreloadAttribute : Attribute
    {
        public PreloadAttribute()
        {
        }
    }
}
