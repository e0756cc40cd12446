/*
 * Holds a plain id, key and value, and raises no change notifications.
 */
namespace BrineTor.Models
{
    public class UserKeyValueObject
    {
        public int UserKeyValueId { get; set; }
        public string Key{ get; set;}
        public string Value{ get; set;}
    }
}
