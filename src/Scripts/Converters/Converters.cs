/// <summary>
/// The value converters views use by instance, in bindings and as helpers.
/// </summary>
public static class Converters
{
	/// <summary>
	/// Each converter has one shared instance, so bindings and view code reuse the same object.
	/// </summary>
	public static readonly StringFormatValueConverter StringFormat = new StringFormatValueConverter ();
	/// <summary>
	/// For example, 3,900 seconds is 1 hour 5 minutes, so TimerText gives "1h 5m".
	/// </summary>
	public static readonly TimerTextConverter TimerText = new TimerTextConverter ();
	/// <summary>
	/// LabelColor sets the label's colour and returns it; "3/5" turns red.
	/// </summary>
	public static readonly LabelColorConverter LabelColor = new LabelColorConverter ();
	public static readonly EqualToConverter EqualTo = new EqualToConverter ();
	public static readonly NotEqualToConverter NotEqualTo = new NotEqualToConverter ();
	public static readonly GreaterThanConverter GreaterThan = new GreaterThanConverter ();
	public static readonly NotNullConverter NotNull = new NotNullConverter ();
	public static readonly NotConverter Not = new NotConverter ();
}
