/*
 * Formats the value with the format string given as the parameter, using a space as the
 * digit-group separator.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

public class StringFormatValueConverter : MvxValueConverter
{
	public override object Convert (object value, Type targetType, object parameter, CultureInfo culture)
	{
		// Works on a copy of the current culture, so the global number format is left unchanged.
		var cultureClone = (CultureInfo)CultureInfo.CurrentCulture.Clone ();
		cultureClone.NumberFormat.NumberGroupSeparator = " ";
		
		// Example: parameter "{0:N0}" with 1234567 gives "1 234 567".
		return string.Format (cultureClone, (string)parameter, value);
	}
}
