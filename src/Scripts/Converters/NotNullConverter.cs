/*
 * Returns true when the bound value is not null.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

public class NotNullConverter : MvxValueConverter
{
	public override object Convert (object value, Type targetType, object parameter, CultureInfo culture)
	{
		return value != null;
	}
}
