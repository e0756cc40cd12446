using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

/// <summary>
/// Seconds (a number, or a number as text) as the time left: "1d 2h", "2h 5m", "5m 30s", "30s".
/// </summary>
public class TimerTextConverter : MvxValueConverter
{
	public override object Convert (object value, Type targetType, object parameter, CultureInfo culture)
	{
		// Negative seconds show as "0s". Example: 93784 s is 1 d 2 h 3 m 4 s and shows "1d 2h".
		// Lower units are dropped.
		var seconds = Math.Max (0, System.Convert.ToInt32 (value, CultureInfo.InvariantCulture));
		var time = TimeSpan.FromSeconds (seconds);

		if (time.Days > 0)
			return string.Format ("{0}d {1}h", time.Days, time.Hours);
		if (time.Hours > 0)
			return string.Format ("{0}h {1}m", time.Hours, time.Minutes);
		if (time.Minutes > 0)
			return string.Format ("{0}m {1}s", time.Minutes, time.Seconds);
		return string.Format ("{0}s", time.Seconds);
	}
}
