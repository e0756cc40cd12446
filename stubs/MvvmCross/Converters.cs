// Replaces MvvmCross v3 (not available for this build): Cirrious.CrossCore.Converters - value converters and the named-converter registry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Cirrious.CrossCore.IoC;
using Cirrious.CrossCore.Platform;

namespace Cirrious.CrossCore.Converters
{
	public static class MvxBindingConstant
	{
		public static readonly object DoNothing = new object();
		public static readonly object UnsetValue = new object();
	}

	public interface IMvxValueConverter
	{
		object Convert(object value, Type targetType, object parameter, CultureInfo culture);
		object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
	}

	public abstract class MvxValueConverter : IMvxValueConverter
	{
		public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return MvxBindingConstant.UnsetValue;
		}

		public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return MvxBindingConstant.UnsetValue;
		}
	}

	// A value that is not a TFrom (or a failing conversion) gives UnsetValue: the binding then sets the target's default.
	public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try { return Convert((TFrom)value, targetType, parameter, culture); }
			catch (Exception e) { return Failed(e); }
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try { return ConvertBack((TTo)value, targetType, parameter, culture); }
			catch (Exception e) { return Failed(e); }
		}

		protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		private object Failed(Exception e)
		{
			MvxTrace.Trace(MvxTraceLevel.Warning, "{0} failed: {1}", GetType().Name, e.Message);
			return MvxBindingConstant.UnsetValue;
		}
	}

	public abstract class MvxValueConverter<TFrom> : MvxValueConverter<TFrom, object>
	{
	}

	public interface IMvxValueConverterLookup
	{
		IMvxValueConverter Find(string converterName);
	}

	public interface IMvxValueConverterRegistry
	{
		void AddOrOverwrite(string name, IMvxValueConverter converter);
	}

	public class MvxValueConverterRegistry : IMvxValueConverterLookup, IMvxValueConverterRegistry
	{
		private readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>();

		public IMvxValueConverter Find(string converterName)
		{
			IMvxValueConverter converter;
			return converterName != null && _converters.TryGetValue(converterName, out converter) ? converter : null;
		}

		public void AddOrOverwrite(string name, IMvxValueConverter converter)
		{
			_converters[name] = converter;
		}
	}

	public static class MvxValueConverterRegistryExtensions
	{
		// Registers every creatable IMvxValueConverter of the assembly under its name less "ValueConverter"/"Converter" (NotConverter -> "Not").
		public static void Fill(this IMvxValueConverterRegistry registry, Assembly assembly)
		{
			foreach (var type in assembly.CreatableTypes().Where(t => typeof(IMvxValueConverter).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
			{
				var name = type.Name;
				foreach (var suffix in new[] { "ValueConverter", "Converter" })
					if (name.EndsWith(suffix, StringComparison.Ordinal) && name.Length > suffix.Length)
					{
						name = name.Substring(0, name.Length - suffix.Length);
						break;
					}
				registry.AddOrOverwrite(name, (IMvxValueConverter)Activator.CreateInstance(type));
			}
		}
	}
}
