/*
 * Returns the length of a string value; a null, empty or non-string value gives 0.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

public class LengthValueConverter : MvxValueConverter
{
	public override object Convert (object value, Type targetType, object parameter, CultureInfo culture)
	{
		var pattern = value as string;

		if (string.IsNullOrEmpty (pattern)) {
			return 0;
		}
		
		return pattern.Length;
	}
}
