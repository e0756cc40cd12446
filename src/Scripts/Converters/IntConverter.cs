/*
 * Turns an int into text and parses text back, both in the current UI culture rather than the
 * culture argument.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding;

public class IntConverter : MvxValueConverter
{
	public override object Convert (object value, Type targetType, object parameter, CultureInfo culture)
	{
		// The value must be a boxed int.
		return ((int)value).ToString (CultureInfo.CurrentUICulture);
	}
	
	public override object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
	{
		var stringValue = (string)value;
		// int.Parse throws on non-numeric text or on text outside the int range.
		return int.Parse (stringValue, CultureInfo.CurrentUICulture);
	}
}
