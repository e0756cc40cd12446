/// <summary>
/// Holds a single fixed string name, "none", in a static read-only field.
/// </summary>
public class Item_Atlas
{
	public static readonly string None = "none";
}
