using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;
using UnityEngine;

/// <summary>
/// Colours a label showing "have/need": red while have is less than need, white otherwise. Gives the colour set.
/// </summary>
public class LabelColorConverter : MvxValueConverter
{
	public override object Convert (object value, Type targetType, object parameter, CultureInfo culture)
	{
		// Takes the label itself, not its text. Any other value gives null.
		var label = value as UILabel;
		if (label == null)
			return null;

		var parts = label.text.Split ('/');
		int have, need;
		// Anything but two whole numbers around one slash is white, such as "3/x" or "1/2/3".
		// Example: "3/5" is red and "5/5" is white.
		if (parts.Length == 2 && int.TryParse (parts [0], out have) && int.TryParse (parts [1], out need) && have < need)
			SetRedColor (label);
		else
			SetWhiteColor (label);
		return label.color;
	}

	public void SetRedColor (UILabel label)
	{
		label.color = Color.red;
	}

	public void SetWhiteColor (UILabel label)
	{
		label.color = Color.white;
	}
}
