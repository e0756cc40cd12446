namespace EvdaFen.Loader
{
	/// <summary>
	/// Where prefabs are loaded from.
	/// </summary>
	public enum LoadPrefabFrom
	{
		Resources,
	}
}
