using System;

namespace EvdaFen
{
	/// <summary>
	/// Where customer-service e-mails of a skin go.
	/// </summary>
	[Serializable]
	public class EmailInfo
	{
		/// <summary>
		/// Filled in per skin through the serialized ApplicationDetails.EmailInfo.
		/// </summary>
		public string Address;
		public string Subject;
	}
}
