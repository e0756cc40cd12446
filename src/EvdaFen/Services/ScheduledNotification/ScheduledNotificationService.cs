using System;
using EvdaFen.IO;

namespace EvdaFen.Services.ScheduledNotification
{
	/// <summary>
	/// Keeps the scheduled local notifications in the preferences, one line each: due time, action, text.
	/// No device on this machine shows them.
	/// </summary>
	public class ScheduledNotificationService : IScheduledNotificationService
	{
		public const string PreferencesKey = "scheduled_notifications";

		private readonly Preferences _Preferences;

		public ScheduledNotificationService(Preferences preferences)
		{
			_Preferences = preferences;
		}

		public void ScheduleNotification(int secondsFromNow, string text, string action)
		{
			var due = DateTime.Now.AddSeconds(secondsFromNow);
			var line = string.Format("{0:o}\t{1}\t{2}", due, action, text);
			var scheduled = _Preferences.GetString(PreferencesKey);
			_Preferences.SetString(PreferencesKey, string.IsNullOrEmpty(scheduled) ? line : scheduled + "\n" + line);
			_Preferences.Save();
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Scheduled for {0} (no device shows it): {1}", due, text);
		}

		public void CancelNotifications()
		{
			_Preferences.DeleteKey(PreferencesKey);
			_Preferences.Save();
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Notifications cancelled");
		}
	}
}
