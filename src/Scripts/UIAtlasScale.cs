/// <summary>
/// The resolution of the UI atlases: standard or HD.
/// </summary>
public enum UIAtlasScale
{
	Sd,
	Hd,
}
