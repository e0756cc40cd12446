/*
 * Converts between enum values and their names. The parameter must be the enum Type in both
 * directions, and the targetType argument is not used.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;
public class StringToEnumConverter : MvxValueConverter
{
	public override object Convert (object value, Type targetType, object parameter, CultureInfo culture)
	{
		// The "g" format gives the member name when one is defined, e.g. Red, otherwise the
		// number.
		var valueString = Enum.Format((Type)parameter, value, "g");
		return valueString;
	}

	public override object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
	{
		// Enum.Parse is case-sensitive here and throws when the text matches no member.
		var valueEnum = Enum.Parse((Type)parameter, (string)value);
		return valueEnum;
	}
}
