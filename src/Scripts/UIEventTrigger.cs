/// <summary>
/// The UI event on which a UI object's own sound plays.
/// </summary>
public enum UIEventTrigger
{
	/// <summary>
	/// Unity stores enum fields as numbers, so add new values after this one.
	/// </summary>
	OnClick,
}
