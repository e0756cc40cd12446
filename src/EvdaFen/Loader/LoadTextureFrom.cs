namespace EvdaFen.Loader
{
	/// <summary>
	/// Where textures are loaded from.
	/// </summary>
	public enum LoadTextureFrom
	{
		Resources,
	}
}
