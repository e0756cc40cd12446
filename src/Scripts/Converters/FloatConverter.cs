/*
 * Turns a float into text and parses text back, both in the current UI culture, so the decimal
 * separator follows that culture.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.Bindings.Target;

public class FloatConverter : MvxValueConverter
{
	public override object Convert (object value, Type targetType, object parameter, CultureInfo culture)
	{
		// The value must be a boxed float; the culture argument passed in is not used.
		return ((float)value).ToString (CultureInfo.CurrentUICulture);
	}
	
	public override object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
	{
		var stringValue = (string)value;
		// float.Parse throws a FormatException when the text is not a number in that culture.
		return float.Parse (stringValue, CultureInfo.CurrentUICulture);
	}
}
