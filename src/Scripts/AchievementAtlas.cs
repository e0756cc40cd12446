/// <summary>
/// Holds two fixed string names, "empty" and "full", in static read-only fields.
/// </summary>
public class Achievement_Atlas
{
	public static readonly string Empty = "empty";
	public static readonly string Full = "full";
}
