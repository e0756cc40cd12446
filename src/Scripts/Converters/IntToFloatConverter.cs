/*
 * Widens an int to a float; ConvertBack rounds a float to the nearest int.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

public class IntToFloatConverter : MvxValueConverter
{
	public override object Convert (object value, Type targetType, object parameter, CultureInfo culture)
	{
		return (float)((int)value);
	}
	
	public override object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
	{
		// Math.Round rounds midpoints to even, so 2.5 gives 2 and 3.5 gives 4.
		return (int)Math.Round((float)value);
	}
}
