using EvdaFen.IO;

namespace EvdaFen.CustomerService
{
	/// <summary>
	/// Contact with the player: feedback e-mail, help pages, and whether the player has paid (kept in the preferences).
	/// This machine has no mail account and no network: e-mails and pages go to the log.
	/// </summary>
	public class CustomerService
	{
		private const string HasUserPayKey = "customer_service_has_user_pay";

		private static CustomerService _Instance;

		public static CustomerService Instance
		{
			get { return _Instance ?? (_Instance = new CustomerService()); }
		}

		#region Payment

		public bool HasUserPay()
		{
			return Preferences.Instance.GetInt(HasUserPayKey) == 1;
		}

		public void SetHasUserPay()
		{
			Preferences.Instance.SetInt(HasUserPayKey, 1);
			Preferences.Instance.Save();
		}

		#endregion

		#region Contact

		public bool IsEmailAvailable()
		{
			return false;
		}

		public void SendFeedbackIssueEmail(ApplicationDetails details, string deviceId, EmailInfo emailInfo, string attachmentPath)
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "No mail account on this machine: feedback e-mail to {0} not sent (version {1}, device {2}, attachment {3})",
				emailInfo == null ? null : emailInfo.Address, details.ApplicationVersion, deviceId, attachmentPath);
		}

		public void ShowHelpWebPage(string page, string query)
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "No network on this machine: help page {0} {1} not shown", page, query);
		}

		#endregion
	}
}
