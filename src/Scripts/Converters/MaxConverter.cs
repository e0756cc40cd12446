using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

/// <summary>
/// Returns the larger of a (numeric) value and the parameter.
/// </summary>
public class MaxConverter : MvxValueConverter<IComparable, object>
{
    protected override object Convert(IComparable value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null value returns the parameter unconverted. On a tie the parameter wins, converted
        // to the value's type, for example 5 and 5.
        return value == null ? parameter : (value.CompareTo(parameter) <= 0 ? System.Convert.ChangeType(parameter, value.GetType()) : value);
    }
}
