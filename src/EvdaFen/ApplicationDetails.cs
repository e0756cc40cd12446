using System;
using System.Collections.Generic;

namespace EvdaFen
{
	/// <summary>
	/// Versions and settings of the application, one per skin, and the registry of them.
	/// </summary>
	[Serializable]
	public class ApplicationDetails
	{
		private static readonly Dictionary<ApplicationSkin, ApplicationDetails> _Details = new Dictionary<ApplicationSkin, ApplicationDetails>();

		/// <summary>
		/// Public fields of a [Serializable] class, so Unity serializes them and they can be set in
		/// the inspector.
		/// </summary>
		public string ApplicationVersion;
		public string BuildVersion;
		public EmailInfo EmailInfo;

		#region Registry

		public static ApplicationSkin CurrentSkin { get; set; }

		public static ApplicationDetails CurrentDetails
		{
			get
			{
				ApplicationDetails details;
				// A skin with no details gives null rather than throwing.
				_Details.TryGetValue(CurrentSkin, out details);
				return details;
			}
		}

		public static bool Has(ApplicationSkin skin)
		{
			return _Details.ContainsKey(skin);
		}

		public static void Add(ApplicationSkin skin, ApplicationDetails details)
		{
			// Dictionary.Add throws for a skin already added, so check with Has first.
			_Details.Add(skin, details);
		}

		#endregion

		/// <summary>
		/// "1.2.3" as [1, 2, 3]; missing or unreadable parts are 0, so null or "" gives [0, 0, 0].
		/// </summary>
		public static IList<int> GetApplicationVersion(string version)
		{
			var result = new int[3];
			if (!string.IsNullOrEmpty(version))
			{
				var parts = version.Split('.');
				for (int i = 0; i < result.Length && i < parts.Length; i++)
				{
					int.TryParse(parts[i], out result[i]);
				}
			}
			return result;
		}
	}
}
