/*
 * Returns true when the value compares equal to the parameter; a null value matches only a null
 * parameter.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

public class EqualToConverter : MvxValueConverter<IComparable, bool>
{
    protected override bool Convert(IComparable value, Type targetType, object parameter, CultureInfo culture)
    {
        // The parameter goes to CompareTo unchanged, so it must share the value's type, e.g. an
        // int value needs an int parameter, not "5".
        return value == null ? parameter == null : value.CompareTo(parameter) == 0;
    }
}
