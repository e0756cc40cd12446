namespace EvdaFen
{
	/// <summary>
	/// The skins (branded builds) of the application; each indexes AppDelegate's ApplicationDetailsSettings.
	/// </summary>
	public enum ApplicationSkin
	{
		/// <summary>
		/// Value 0, and so also CurrentSkin's value until it is set.
		/// </summary>
		Default,
	}
}
