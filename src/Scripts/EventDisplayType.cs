/// <summary>
/// How an event is shown: normally, greyed out or disabled.
/// </summary>
public enum EventDisplayType
{
	Normal,
	Grey,
	Disable,
}
