/// <summary>
/// Features switched per build. This is a release build: no cheats.
/// </summary>
public class FeatureSwitch
{
	private static FeatureSwitch _CurrentSettings;

	/// <summary>
	/// Defaults to false, and nothing in this class sets it.
	/// </summary>
	public bool AllowCheat;

	public static FeatureSwitch CurrentSettings
	{
		get { return _CurrentSettings ?? (_CurrentSettings = new FeatureSwitch()); }
	}
}
