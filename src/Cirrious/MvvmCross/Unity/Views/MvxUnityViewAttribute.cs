using System;

namespace Cirrious.MvvmCross.Unity.Views
{
	/// <summary>
	/// The Resources path of the prefab a view is made from.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public class MvxUnityViewAttribute : Attribute
	{
		/// <summary>
		/// Path under Resources in the form Resources.Load takes, with no extension. UI views sit
		/// under Views/UI/.
		/// </summary>
		public MvxUnityViewAttribute(string url)
		{
			Url = url;
		}

		public string Url { get; private set; }
	}
}
