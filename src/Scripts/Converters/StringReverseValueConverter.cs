/*
 * Returns a string value with its characters in reverse order; a null, empty or non-string value
 * gives an empty string.
 */
using System;
using System.Globalization;
using System.Linq;
using Cirrious.CrossCore.Converters;

public class StringReverseValueConverter : MvxValueConverter
{
	public override object Convert (object value, Type targetType, object parameter, CultureInfo culture)
	{
		var pattern = value as string;
		
		if (string.IsNullOrEmpty (pattern)) {
			return string.Empty;
		}
		
		// Reverses one UTF-16 char at a time, e.g. "abc" becomes "cba".
		return new string (pattern.ToCharArray ().Reverse ().ToArray ());
	}
}
