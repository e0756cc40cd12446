/*
 * Contract for scheduling local notifications some seconds ahead, and for cancelling them.
 */
namespace EvdaFen.Services.ScheduledNotification
{
	public interface IScheduledNotificationService
	{
		void ScheduleNotification(int secondsFromNow, string text, string action);

		void CancelNotifications();
	}
}
